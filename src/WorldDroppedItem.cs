/*
 * A networked pickup on the ground that holds an item code and a quantity in network variables.
 * The server fills these through Setup. Every instance resolves the code to a sprite on spawn and
 * again whenever the code changes. When a collider carrying a PlayerInventory touches the pickup
 * on the server, the item goes to that player's owner by ClientRpc and the pickup despawns.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class WorldDroppedItem : NetworkBehaviour
{
    /// <summary>
    /// The code is held as a fixed-capacity string so it can be replicated, and it is converted
    /// back with ToString when read.
    /// </summary>
    public NetworkVariable<FixedString128Bytes> ItemCode = new();
    public NetworkVariable<int> Quantity = new();

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        }
    }

    public void Setup(string itemCode, int quantity)
    {
        ItemCode.Value = itemCode;
        Quantity.Value = quantity;
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();

        // The subscription covers values that arrive after spawn, such as the Setup call that
        // follows Spawn. The direct call covers values already present.
        ItemCode.OnValueChanged += (oldVal, newVal) => UpdateSprite(newVal.ToString());
        UpdateSprite(ItemCode.Value.ToString());
    }

    private void UpdateSprite(string code)
    {
        var worldObject = WorldObjectDB.Instance?.GetWorldObjectByCode(code);
        if (worldObject != null && worldObject.worldSprite != null)
        {
            spriteRenderer.sprite = worldObject.worldSprite;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The IsSpawned check stops a second overlapping collider from delivering the item again
        // once despawn has begun.
        if (!IsServer || !NetworkObject.IsSpawned) return;

        NetworkObject netObj = collision.GetComponent<NetworkObject>();
        if (netObj == null) return;

        var inventory = netObj.GetComponent<PlayerInventory>();
        if (inventory == null) return;

        inventory.AddItemClientRpc(
            ItemCode.Value.ToString(),
            Quantity.Value,
            netObj.OwnerClientId
        );

        NetworkObject.Despawn();
    }
}
