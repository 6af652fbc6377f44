/*
 * Defines a crafting recipe asset, made of ingredient items with quantities, an output item and
 * amount, and timing and station settings, and checks whether an item-count dictionary covers
 * every ingredient.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Craft", menuName = "WorldObject/Craft")]
public class CraftSO : ScriptableObject
{
    [System.Serializable]
    public class Ingredient
    {
        public ItemSO item;
        public int quantity = 1;
    }

    [Header("Recipe Inputs")]
    public List<Ingredient> ingredients = new List<Ingredient>();

    [Header("Recipe Output")]
    public ItemSO outputItem;
    public int outputQuantity = 1;

    [Header("Crafting Settings")]
    public float craftTime;
    public bool requiresStation;
    public string stationType;

    [Header("Optional")]
    public Sprite recipeIcon;
    public string description;

    public bool CanCraft(Dictionary<ItemSO, int> inventory)
    {
        foreach (var ingredient in ingredients)
        {
            // A missing key or a count below the needed quantity fails at once, and an empty
            // ingredient list passes. Two entries for the same item are each checked on their own,
            // not summed.
            if (!inventory.ContainsKey(ingredient.item) || inventory[ingredient.item] < ingredient.quantity)
                return false;
        }
        return true;
    }
}
