/*
 * Adds an item category and a stack limit on top of the shared world-object identity and visuals.
 */
using UnityEngine;

public class ItemSO : WorldObjectSO
{
    [Header("Item Properties")]
    public ItemCategory category;
    public int maxStack = 1;

    public enum ItemCategory
    {
        Material,
        Consumable,
        Tool,
        Weapon,
        Food,
        Seed,
        Armor,
        QuestItem
    }

}
