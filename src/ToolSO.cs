/*
 * Extends items with a tool type, a tier compared against object levels, the animator trigger to
 * fire on use, and durability and efficiency values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Tool", menuName = "WorldObject/Item/Tool")]
public class ToolSO : ItemSO
{
    [Header("Tool Properties")]
    public ToolType toolType;
    public ObjectSO.InteractionLevel level;

    [Header("Visual & Audio")]
    public string useTriggerName;
    public AudioClip useSound;


    // Tool-specific properties
    public int durability = 100;
    /// <summary>
    /// The amount subtracted from the target's hit points on each accepted hit.
    /// </summary>
    public float efficiency = 1f;

    public enum ToolType
    {
        Pickaxe,
        Axe,
        Shovel,
        Hoe,
        Hammer
    }
}
