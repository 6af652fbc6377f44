/*
 * Puts the object's collision and fade sprites in place from its data, and receives hit-point
 * updates. At zero or below, it only logs the destruction.
 */
using Unity.Netcode;
using UnityEngine;

public class InteractableVisual : MonoBehaviour
{
    [Header("Config")]
    public GameObject CollisionPart;
    public GameObject FadePart;

    private ObjectSO objectData;

    public void Initialize(ObjectSO data)
    {
        objectData = data;
        CollisionPart.GetComponent<SpriteRenderer>().sprite = data.worldCollisionSprite;
        FadePart.GetComponent<SpriteRenderer>().sprite = data.worldSprite;
    }

    public void UpdateVisual(int currentHp, int maxHp)
    {
        // The float cast avoids integer division. For example, 3 of 4 hit points gives 0.75
        // instead of 0.
        float t = (float)currentHp / maxHp;

        if (t <= 0f)
        {
            Debug.Log($"{objectData.name} destroyed!");
            return;
        }
    }
}
