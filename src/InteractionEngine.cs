/*
 * Each frame, picks the grid tile next to this object in the direction of the mouse, at most one
 * tile away on each axis. It draws that tile's outline as a debug box and exposes the direction
 * and any collider on that tile.
 */
using UnityEngine;

public class InteractionEngine: MonoBehaviour
{
    float tileSize = Setting.tileSize;
    public LayerMask interactableMask;
    private Vector3 dir;
    private Transform entity;
    private Vector3 snappedTilePos;

    void Awake()
    {
        entity = transform;
    }

    void LateUpdate()
    {
        SnapToMouseTile();
        DebugDrawBox(Color.green, 0.1f);
    }

    void SnapToMouseTile()
    {
        if (entity == null) return;
        
        Vector3 mouseScreenPos = Input.mousePosition;
        // Screen-to-world conversion needs a depth, and the camera-to-object z distance puts the
        // mouse point on this object's plane.
        mouseScreenPos.z = Mathf.Abs(Camera.main.transform.position.z - transform.position.z);

        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(mouseScreenPos);
        dir = mouseWorldPos - entity.position;

        // Clamp direction to one tile in X or Y
        dir.x = Mathf.Clamp(dir.x, -tileSize, tileSize);
        dir.y = Mathf.Clamp(dir.y, -tileSize, tileSize);

        // Take the entity relative position add a direction then snap it into grid tile
        float snappedX = Mathf.Floor((entity.position.x + dir.x) / tileSize) * tileSize;
        float snappedY = Mathf.Floor((entity.position.y + dir.y) / tileSize) * tileSize;
        snappedTilePos = new Vector3(snappedX, snappedY, entity.position.z);
    }

    void DebugDrawBox(Color color, float duration = 0f)
    {
        Vector2 boxSize = new Vector2(tileSize, tileSize);
        // snappedTilePos is the tile's lower-left corner, so half a tile is added to reach its
        // center.
        Vector2 center = snappedTilePos + new Vector3(tileSize * 0.5f, tileSize * 0.5f);

        Vector2 half = boxSize * 0.5f;
        Vector2 p1 = center + new Vector2(-half.x, half.y);
        Vector2 p2 = center + new Vector2(half.x, half.y);
        Vector2 p3 = center + new Vector2(half.x, -half.y);
        Vector2 p4 = center + new Vector2(-half.x, -half.y);

        Debug.DrawLine(p1, p2, color, duration);
        Debug.DrawLine(p2, p3, color, duration);
        Debug.DrawLine(p3, p4, color, duration);
        Debug.DrawLine(p4, p1, color, duration);
    }

    public Vector3 GetDirection()
    {
        return dir;
    }

    /// <summary>
    /// Uses the tile from the last LateUpdate and returns null when no collider on interactableMask
    /// overlaps it.
    /// </summary>
    public Collider2D GetInteractable()
    {
        return Physics2D.OverlapBox(snappedTilePos + new Vector3(tileSize * 0.5f, tileSize * 0.5f), new Vector2(tileSize, tileSize), 0f, interactableMask);
    }
}
