/*
 * Holds tunable numbers for an entity as an asset: move speed, stamina, health, and the
 * interaction and collect ranges.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Player", menuName = "Entities/Player")]
public class EntityCore : ScriptableObject
{
    public float moveSpeed = 6f;
    public float stamina = 100f;
    public float maxHealth = 100f;
    public float interactionRange = 2f;
    public float collectRange = 3f;
}
