/*
 * Gives a networked world object hit points that only the server changes. An interact call is
 * matched against the object's allowed tool types and tier, and a match subtracts the tool's
 * efficiency from the hit points. At zero or below, the object spawns each listed drop near itself
 * and then despawns. Hit points start from the object data in Start, and the optional visual is
 * told of every change.
 */
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(NetworkObject))]
public class InteractableObject : NetworkBehaviour, IInteractable
{
    [Header("Config")]
    public ObjectSO objectData;
    public GameObject CollisionPart;
    public GameObject WorldDroppedItemPrefab;

    [Header("Visuals")]
    [SerializeField] private InteractableVisual visual;

    /// <summary>
    /// A plain field rather than a network variable, so only the server's copy is reduced by hits.
    /// </summary>
    private float currentHp;

    private void Start()
    {
        currentHp = objectData.maxHitPoints;
        if (visual != null)
        {
            visual.Initialize(objectData);
        }

    }

    public void Interact(PlayerInteract player, string toolCode)
    {
        if (!IsServer) return;
        if (string.IsNullOrEmpty(toolCode)) return;

        var tool = WorldObjectDB.Instance?.GetToolObjectByCode(toolCode);
        if (tool == null) return;

        foreach (var requiredTool in objectData.possibleInteractions)
        {
            // The tool tier must equal the object's level exactly, not just reach it. For example,
            // an Iron axe on a Stone-level object is ignored.
            if (requiredTool == tool.toolType && objectData.level == tool.level)
            {
                Debug.Log($"Chopping with {toolCode}");
                ApplyDamage(tool.efficiency);
                return;
            }
        }
    }

    private void DropLoot()
    {
        if (!IsServer) return;


        if (objectData != null && currentHp <= 0f)
        {
            foreach (var dropItem in objectData.dropItems)
            {
                // Each drop is passed by its objectID string, and the server looks it up again
                // when the pickup is spawned.
                DropItemServerRpc(dropItem.item.objectID, dropItem.amount, transform.position);
            }
        }

        NetworkObject.Despawn();
        
    }
    private void ApplyDamage(float amount)
    {
        currentHp -= amount;
        if (visual != null)
        {
            // Rounds up for display, so 0.4 remaining hit points are shown as 1.
            visual.UpdateVisual(Mathf.CeilToInt(currentHp), objectData.maxHitPoints);
        }

        if (currentHp <= 0)
        {
            DropLoot();
        }
    }

    [ServerRpc]
    public void DropItemServerRpc(string itemCode, int quantity, Vector3 position)
    {
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        // Scatters each drop up to 0.9 units on both axes so stacked drops don't overlap exactly.
        // z is then forced to 0 to keep the drop on the 2D plane.
        Vector2 offset = new Vector2(
            Random.Range(-0.9f, 0.9f),
            Random.Range(-0.9f, 0.9f)
        );

        Vector3 dropPosition = position + new Vector3(offset.x, offset.y, 0f);
        dropPosition.z = 0f;

        GameObject dropped = Instantiate(WorldDroppedItemPrefab, dropPosition, Quaternion.identity);
        var droppedItem = dropped.GetComponent<WorldDroppedItem>();
        dropped.GetComponent<NetworkObject>().Spawn();

        // Values are set after Spawn, and the pickup's OnValueChanged handler refreshes its sprite
        // when the code arrives.
        droppedItem.Setup(itemCode, quantity);
    }
}
