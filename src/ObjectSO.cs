/*
 * Describes a harvestable world object asset: the tool types that can act on it and at what tier,
 * the items it drops, its effects and sounds, and its hit points.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewObject", menuName = "WorldObject/Object")]
public class ObjectSO : WorldObjectSO
{
    
    [Header("Interaction Settings")]
    public ToolSO.ToolType[] possibleInteractions;
    public bool respawnable;
    public InteractionLevel level;


    [Header("Drops")]
    public List<DropItem> dropItems;
    public Vector2Int[] dropRanges;

    [Header("Visual Feedback")]
    public GameObject hitEffectPrefab;
    public GameObject destroyEffectPrefab;
    public AudioClip interactSound;
    public AudioClip destroySound;

    [Header("Object Settings")]
    public bool destructible = true;
    /// <summary>
    /// Used as the starting hit points, and each accepted hit subtracts the tool's efficiency from
    /// it. With 3 and efficiency 1, the third hit destroys the object.
    /// </summary>
    public int maxHitPoints = 1;
    public float respawnTime = 60f;

    [System.Serializable]
    public class DropItem
    {
        public ItemSO item;
        public int amount;
    }

    public enum InteractionLevel
    {
        Stone,      // Lowest tier
        Iron,       // Mid tier  
        Gold,       // High tier
        Diamond     // Highest tier
    }

}
