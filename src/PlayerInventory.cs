/*
 * Gives the owning player a local inventory UI and keeps it in step with items dropped into the
 * world. On spawn the owner instantiates the inventory prefab, finds its InventoryManager and
 * hands it this component, while other clients return early and get no UI. A drop goes from client
 * to server through DropItemServerRpc, which spawns a world item and then tells only the sender to
 * remove from its inventory, and items are added through AddItemClientRpc. Each frame the owner
 * checks the toggle key to show or hide the storage panel.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(PlayerController))]
public class PlayerInventory : NetworkBehaviour
{
    [Header("Prefabs & Components")]
    public GameObject InventoryPrefab;
    public GameObject ItemPrefab;
    private GameObject inventoryCanvasInstance;
    GameObject inventoryMainUI;

    public InventoryManager InventoryManager { get; set; }
    private bool isInventoryOpen = false;

    private PlayerSetting playerSetting;

    private void Update()
    {
        if (!IsOwner) return;

        ToggleInventory();
    }

    public override void OnNetworkSpawn()
    {
        if (!IsOwner)
        {
            return;
        }

        if (InventoryPrefab != null)
        {
            inventoryCanvasInstance = Instantiate(InventoryPrefab, transform);
            InventoryManager = inventoryCanvasInstance.GetComponentInChildren<InventoryManager>();

            if (InventoryManager == null)
            {
                Debug.LogError("InventoryManager not found in instantiated UI prefab!");
                return;
            }
        }
        // Null-conditional because no manager exists when InventoryPrefab is unset, and in that
        // case ToggleInventory returns early on the null panel.
        inventoryMainUI = InventoryManager?.StoragePrefab;

        if (InventoryManager != null)
        {
            InventoryManager.SetPlayerInventory(this);
        }

        // Loaded here because ToggleInventory reads its key binding from these settings, and
        // non-owners return before this point and never call ToggleInventory.
        playerSetting = GetComponent<PlayerSetting>();
        playerSetting.Load();
    }

    [ClientRpc]
    public void AddItemClientRpc(string itemCode, int quantity, ulong targetClientId, ClientRpcParams clientRpcParams = default)
    {

        var networkManager = NetworkManager;
        if (networkManager == null || !networkManager.IsListening)
            return;

        // The RPC may reach several clients, so each one compares its own id with targetClientId,
        // and only the match looks up the item by code and adds it.
        if ((networkManager.IsClient || networkManager.IsHost) && NetworkManager.LocalClientId == targetClientId)
        {
            var item = WorldObjectDB.Instance?.GetWorldObjectByCode(itemCode) as ItemSO;
            if (item != null)
            {
                InventoryManager?.Add(item, quantity);
            }
        }
    }

    [ServerRpc]
    public void DropItemServerRpc(string itemCode, int quantity, Vector3 position, ServerRpcParams rpcParams = default)
    {
        var networkManager = NetworkManager;
        if (networkManager == null || !networkManager.IsListening)
            return;

        if (networkManager.IsServer || networkManager.IsHost)
        {
            ulong serverRpcSender = rpcParams.Receive.SenderClientId;

            // Scatters the drop within a circle of radius 1.9 around the requested point and
            // flattens z. For example, position (3,4,2) with offset (1,-0.5) gives (4,3.5,0).
            Vector2 randomOffset = Random.insideUnitCircle * 1.9f;
            Vector3 dropPosition = position + new Vector3(randomOffset.x, randomOffset.y, 0);
            dropPosition.z = 0;
            GameObject itemObj = Instantiate(ItemPrefab, dropPosition, Quaternion.identity);

            WorldDroppedItem dropped = itemObj.GetComponent<WorldDroppedItem>();

            // The object is spawned on the network before Setup gives it the item code and
            // quantity.
            itemObj.GetComponent<NetworkObject>().Spawn();
            dropped.Setup(itemCode, quantity);

            // Send feedback only to the client who requested the drop
            ClientRpcParams clientParams = new()
            {
                Send = new ClientRpcSendParams
                {
                    TargetClientIds = new[] { serverRpcSender }
                }
            };

            RemoveItemClientRpc(clientParams); // Only runs on owner client
        }
    }

    [ClientRpc]
    private void RemoveItemClientRpc(ClientRpcParams clientRpcParams = default)
    {
        var networkManager = NetworkManager;
        if (networkManager == null || !networkManager.IsListening)
            return;

        if (networkManager.IsClient || networkManager.IsHost)
        {
            InventoryManager?.Remove();
        }
    }

    private void ToggleInventory()
    {
        if (Input.GetKeyDown(playerSetting.ToggleInventory))
        {
            if (inventoryMainUI == null) return;

            isInventoryOpen = !isInventoryOpen;
            if (isInventoryOpen)
            {
                // The panel is moved between two fixed positions rather than being activated or
                // deactivated.
                inventoryMainUI.transform.position = Setting.showInventoryPosition;
            }
            else
            {
                inventoryMainUI.transform.position = Setting.hideInventoryPosition;
            }


            // Stop player movement and animation
            PlayerMovement pm = GetComponent<PlayerMovement>();
            if (pm != null)
            {
                // Zeroes the walk blend before PlayerMovement is disabled, because a disabled
                // component's Update no longer refreshes the animators.
                pm.StopAnimation();
                pm.enabled = !isInventoryOpen;
            }

            PlayerInteract interact = GetComponent<PlayerInteract>();
            if (interact != null)
            {
                interact.enabled = !isInventoryOpen;
            }
        }

    }
}
