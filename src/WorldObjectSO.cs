/*
 * Base for all world object assets: an ID string that is sent as the lookup code in network calls,
 * a display name and description, sprites, and a rarity.
 */
using UnityEngine;

public abstract class WorldObjectSO : ScriptableObject
{
    [Header("Identity")]
    public string objectID;
    public string objectName;
    public string description;

    [Header("Visuals")]
    public Sprite worldSprite;
    public Sprite worldCollisionSprite;
    public Sprite inventoryIcon;


    [Header("Optional Info")]
    public Rarity rarity;

    public enum Rarity
    {
        Common,
        Uncommon,
        Rare,
        Epic,
        Legendary
    }

}
