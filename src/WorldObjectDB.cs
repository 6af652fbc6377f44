/*
 * Scene-wide lookup from objectID to WorldObjectSO, built once in Awake from allObjects and
 * reached through the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldObjectDB : MonoBehaviour
{
    public static WorldObjectDB Instance { get; private set; }

    [Header("World objects")]
    public WorldObjectSO[] allObjects;

    private Dictionary<string, WorldObjectSO> objectsByCode;

    private void Awake()
    {
        // A second instance destroys its own GameObject, so the first one stays.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        objectsByCode = new Dictionary<string, WorldObjectSO>();
        foreach (var obj in allObjects)
        {
            if (obj != null && !string.IsNullOrEmpty(obj.objectID))
            {
                // Null entries and empty IDs are skipped, and a repeated ID keeps the later entry.
                objectsByCode[obj.objectID] = obj;
            }
        }
    }

    public WorldObjectSO GetWorldObjectByCode(string code)
    {
        // Returns null for an unknown code.
        objectsByCode.TryGetValue(code, out var obj);
        return obj;
    }

    /// <summary>
    /// Null when the code is unknown or the object is not a ToolSO.
    /// </summary>
    public ToolSO GetToolObjectByCode(string toolCode) => objectsByCode.TryGetValue(toolCode, out var obj) ? obj as ToolSO : null;
}
