/*
 * Turns the owning player's interact key press into a server request. The client reads the target
 * collider and facing direction from its interaction engine, takes the selected inventory item,
 * and sends them by ServerRpc. The server resolves the item as a tool, fires the use-tool triggers
 * through the NetworkAnimators, broadcasts the direction, locks the owner's movement, passes the
 * hit to the target's IInteractable, and unlocks movement after a fixed 0.6 second wait. Lock and
 * unlock go to every client, and each client acts only if it is the one addressed.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

[RequireComponent(typeof(PlayerController))]
public class PlayerInteract : NetworkBehaviour
{
    [Header("Interaction")]
    public LayerMask interactableMask;

    private PlayerController playerController;
    private PlayerInventory playerInventory;
    private InteractionEngine interactionZone;
    private PlayerMovement playerMovement;

    private NetworkAnimator networkAnimatorTopPart;
    private NetworkAnimator networkAnimatorBottomPart;
    private NetworkAnimator networkAnimatorTool;
    private PlayerSetting playerSetting;



    private void Awake()
    {
        playerController = GetComponent<PlayerController>();
        playerInventory = GetComponent<PlayerInventory>();
        interactionZone = GetComponent<InteractionEngine>();
        playerMovement = GetComponent<PlayerMovement>();

        // Each of the three body parts must carry a NetworkAnimator, since the server fires
        // triggers through them.
        networkAnimatorTopPart = playerController.topPart.GetComponent<NetworkAnimator>();
        networkAnimatorBottomPart = playerController.bottomPart.GetComponent<NetworkAnimator>();
        networkAnimatorTool = playerController.toolPart.GetComponent<NetworkAnimator>();

        playerSetting = GetComponent<PlayerSetting>();
        // Loaded in Awake so that the MouseInteract key is ready before the first Update reads it.
        playerSetting.Load();

    }

    private void Update()
    {
        // Only the owning client reads input, so remote copies of this player send nothing.
        if (!IsOwner) return;
        TryInteract();
    }

    private void TryInteract()
    {
        if (Input.GetKeyDown(playerSetting.MouseInteract))
        {
            if (interactionZone == null) return;

            Collider2D target = interactionZone.GetInteractable();
            var selectedItem = playerInventory.InventoryManager?.GetSelectedItem();

            // No selected item means no request, so the empty-string fallback below applies only
            // when the item has no data or no ID.
            if (selectedItem == null) return;

            Vector2 dir = interactionZone.GetDirection();
            // With no target, the reference is empty and the server still plays the swing but hits
            // nothing.
            NetworkObjectReference objRef = target ? target.GetComponent<NetworkObject>() : null;

            // Send the ID of our selected item, or an empty string if it has none
            InteractServerRpc(
                objRef: objRef,
                toolCode: selectedItem?.itemData?.objectID ?? "",
                dir: dir
            );
        }
    }





    [ServerRpc]
    private void InteractServerRpc(NetworkObjectReference objRef, string toolCode, Vector2 dir)
    {
        // 1. Validate the tool on the Server
        var tool = WorldObjectDB.Instance?.GetToolObjectByCode(toolCode);
        // An unknown or empty code stops here, before any animation or movement lock.
        if (tool == null) return;

        networkAnimatorTopPart.SetTrigger("UseTool");
        networkAnimatorBottomPart.SetTrigger("UseTool");
        networkAnimatorTool.SetTrigger(tool.useTriggerName);
        // 2. Trigger visuals for everyone
        SetDirectionClientRpc(OwnerClientId, dir);
        // The lock is sent before the hit is processed, and the coroutine below is what releases
        // it later.
        LockMovementClientRpc(OwnerClientId);

        // 3. Logic: Perform the interaction
        if (objRef.TryGet(out NetworkObject targetObject))
        {
            var interactable = targetObject.GetComponent<IInteractable>();
            interactable?.Interact(this, toolCode);
        }

        // 4. Unlock after animation
        StartCoroutine(ServerUnlockAfterAnim(OwnerClientId, 0.6f));
    }

    private IEnumerator ServerUnlockAfterAnim(ulong clientId, float duration)
    {
        yield return new WaitForSeconds(duration);
        UnlockMovementClientRpc(clientId);
    }



    [ClientRpc]
    private void LockMovementClientRpc(ulong targetClientId)
    {
        // A ClientRpc reaches every client, so this check limits the lock to the player who
        // interacted.
        if (NetworkManager.Singleton.LocalClientId != targetClientId) return;
        playerMovement.enabled = false;
    }

    [ClientRpc]
    private void UnlockMovementClientRpc(ulong targetClientId)
    {
        if (NetworkManager.Singleton.LocalClientId != targetClientId) return;
        playerMovement.enabled = true;
    }


    [ClientRpc]
    private void SetDirectionClientRpc(ulong targetClientId, Vector2 dir)
    {
        // Every client applies the direction to the specific player's animators
        playerController.topPart.SetFloat("MouseVertical", dir.y);
        playerController.topPart.SetFloat("MouseHorizontal", dir.x);

        playerController.bottomPart.SetFloat("MouseVertical", dir.y);
        playerController.bottomPart.SetFloat("MouseHorizontal", dir.x);

        playerController.toolPart.SetFloat("MouseVertical", dir.y);
        playerController.toolPart.SetFloat("MouseHorizontal", dir.x);
    }
}
