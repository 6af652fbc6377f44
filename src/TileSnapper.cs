/*
 * Snaps x and y to the nearest tileSize multiple each frame, editor included; with tileSize 1, 2.6
 * becomes 3.
 */
using UnityEngine;

[ExecuteAlways]
public class TileSnapper : MonoBehaviour
{
    public float tileSize = Setting.tileSize;

  void LateUpdate()
    {

        Vector3 pos = transform.position;
        pos.x = Mathf.Round(pos.x / tileSize) * tileSize;
        pos.y = Mathf.Round(pos.y / tileSize) * tileSize;
        transform.position = pos;
    }   
}
