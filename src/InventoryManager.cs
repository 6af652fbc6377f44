/*
 * Manages the UI inventory slots. It fills them with starting items, tracks the selected hotbar
 * slot from number keys and the scroll wheel, and handles click-driven pick-up, splitting,
 * shift-transfer and placement of stacks. Each slot's count is kept twice, in its
 * InventorySlotData and in the InventoryItem child shown under it, and the operations update both
 * together. A picked-up stack becomes a new InventoryItem parented to the canvas and stored in
 * heldItem, and the pick-up handlers do nothing while one is held. Dropping a held stack into the
 * world goes to the server through the player's PlayerInventory.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    [Header("Prefabs & Components")]
    public InventorySlot[] InventorySlots;
    public GameObject InventoryItemPrefab;
    public GameObject StoragePrefab;
    public GameObject ToolbarPrefab;

    [Header("Startup items")]
    public ItemSO item1;
    public ItemSO item2;

    /// <summary>
    /// -1 means nothing is selected until Start selects slot 0.
    /// </summary>
    private int selectedSlot = -1;

    /// <summary>
    /// The stack following the cursor; non-null is what IsHolding reports.
    /// </summary>
    public InventoryItem heldItem;
    /// <summary>
    /// InventorySlot.OnDrop clears this slot's data and resets the field to null.
    /// </summary>
    public InventorySlot slotOfDraggedItem;

    /// <summary>
    /// 32 * 3 = 96, the width and height given to a held item's RectTransform.
    /// </summary>
    public const int heldItemResolution = 32 * 3;

    private Transform playerTransform; // auto-detected
    private PlayerInventory playerInventory; // assigned from PlayerController

    private void Awake()
    {
        // Runs in Awake so every slot has its manager before any slot receives a drop or click.
        AssignManagedSlot();
    }

    void Start()
    {
        // Twelve one-unit adds alternating two items; each call tops up a matching stack before
        // taking an empty slot, so with a maxStack of at least 6 this ends as two stacks of 6.
        Add(item1, 1);
        Add(item2, 1);
        Add(item1, 1);
        Add(item2, 1);
        Add(item1, 1);
        Add(item2, 1);
        Add(item1, 1);
        Add(item2, 1);
        Add(item1, 1);
        Add(item2, 1);
        Add(item1, 1);
        Add(item2, 1);

        // Start runs after every active object's Awake, so each slot's slotData exists by the time
        // the adds run.
        ChangeSelectedSlot(0);
    }

    private void Update()
    {
        ChangeSlot();
    }

    private void AssignManagedSlot()
    {
        foreach (var s in InventorySlots)
        {
            s.Initialise(this);
        }
    }

    public void SetPlayerInventory(PlayerInventory playerInventory)
    {
        this.playerInventory = playerInventory;
        // transform.root is the topmost ancestor; its position is where dropped items are
        // requested to appear.
        playerTransform = transform.root; // detect top-level parent (Player prefab root)
    }

    /// <summary>
    /// With a held stack, destroys its UI object; otherwise only the data of the slot a drag
    /// started from is emptied, and any UI child stays.
    /// </summary>
    public void Remove()
    {
        if (IsHolding())
        {
            Destroy(heldItem.gameObject);
            heldItem = null;
        }
        else
        {
            if (slotOfDraggedItem != null)
            {
                slotOfDraggedItem.slotData.itemData = null;
                slotOfDraggedItem.slotData.quantity = 0;
            }
        }
    }

    public bool IsHolding()
    {
        return heldItem != null;
    }

    /// <summary>
    /// Invalid indices log and keep the old selection; valid ones deselect every slot first so only
    /// the new one is highlighted.
    /// </summary>
    public void ChangeSelectedSlot(int newValue)
    {
        if (InventorySlots == null || InventorySlots.Length == 0)
        {
            return;
        }

        if (newValue < 0 || newValue >= InventorySlots.Length)
        {
            Debug.LogWarning($"Invalid slot index: {newValue}");
            return;
        }

        foreach (InventorySlot slot in InventorySlots)
        {
            slot.Deselect();
        }

        InventorySlots[newValue].Select();
        selectedSlot = newValue;
    }

    /// <summary>
    /// Returns the amount that did not fit, or 0. The first pass tops up stacks with the same
    /// objectID and the second fills empty slots. Example: maxStack 5, one slot holds 3, adding 9
    /// puts 2 there, 5 in the first empty slot and 2 in the next, returning 0.
    /// </summary>
    public int Add(ItemSO item, int quantity)
    {
        int remain = quantity;

        // Update if stackable
        foreach (var InventorySlot in InventorySlots)
        {
            // Room is read from the InventoryItem's quantity, and slotData is raised by the same
            // amount so both stay equal.
            var itemInSlot = InventorySlot.GetComponentInChildren<InventoryItem>();
            if (itemInSlot != null && itemInSlot.item.objectID == item.objectID)
            {
                int roomLeft = itemInSlot.item.maxStack - itemInSlot.quantity;
                if (roomLeft > 0)
                {
                    int addAmount = Mathf.Min(roomLeft, remain);
                    InventorySlot.slotData.quantity += addAmount;
                    itemInSlot.quantity += addAmount;
                    itemInSlot.RefreshCount();
                    remain -= addAmount;
                    if (remain <= 0)
                        return 0;
                }
            }
        }

        // Add items
        foreach (var InventorySlot in InventorySlots)
        {
            // Emptiness is judged by slotData.itemData, not by whether a UI child exists.
            if (InventorySlot.slotData.itemData == null)
            {
                int placeAmount = Mathf.Min(item.maxStack, remain);
                InventorySlot.slotData.itemData = item;
                InventorySlot.slotData.quantity = placeAmount;
                // Spawn puts the new InventoryItem under this slot, so the following
                // GetComponentInChildren finds it and sets its count.
                Spawn(item, InventorySlot);

                var itemInSlot = InventorySlot.GetComponentInChildren<InventoryItem>();
                if (itemInSlot != null)
                {
                    itemInSlot.quantity = placeAmount;
                    itemInSlot.RefreshCount();
                }

                remain -= placeAmount;
                if (remain <= 0)
                    return 0;
            }
        }
        // Reached when both passes leave some amount; the caller gets that remainder back.
        Debug.LogWarning($"Inventory full, could not add {remain} of {item.objectName}");
        return remain;
    }

    /// <summary>
    /// Moves a stack between toolbar and storage. Matching stacks in the target are topped up
    /// first, and any rest moves the clicked object itself into the first empty target slot.
    /// </summary>
    public void HandleShiftClick(InventoryItem clickedItem)
    {
        if (clickedItem == null)
            return;

        // The item's parent is its slot and the slot's parent is the container; an item in the
        // toolbar goes to storage, anything else goes to the toolbar.
        Transform target = (clickedItem.transform.parent.parent == ToolbarPrefab.transform)
            ? StoragePrefab.transform
            : ToolbarPrefab.transform;

        InventorySlot sourceSlot = clickedItem.transform.parent.GetComponent<InventorySlot>();
        int remainingQuantity = clickedItem.quantity;

        // stack
        foreach (Transform slotTr in target)
        {
            InventorySlot targetSlot = slotTr.GetComponent<InventorySlot>();
            InventoryItem targetItemInSlot = targetSlot.GetComponentInChildren<InventoryItem>();

            if (targetItemInSlot != null && targetItemInSlot.item.objectID == clickedItem.item.objectID)
            {
                int roomLeft = targetItemInSlot.item.maxStack - targetItemInSlot.quantity;
                if (roomLeft > 0)
                {
                    int addAmount = Mathf.Min(roomLeft, remainingQuantity);

                    // Update data + UI
                    targetSlot.slotData.quantity += addAmount;
                    targetItemInSlot.quantity += addAmount;
                    targetItemInSlot.RefreshCount();

                    remainingQuantity -= addAmount;

                    if (remainingQuantity <= 0)
                        break;
                }
            }
        }

        // Empty
        if (remainingQuantity > 0)
        {
            foreach (Transform slotTr in target)
            {
                InventorySlot targetSlot = slotTr.GetComponent<InventorySlot>();
                if (targetSlot.slotData.itemData == null)
                {
                    // Set data
                    targetSlot.slotData.itemData = clickedItem.item;
                    targetSlot.slotData.quantity = remainingQuantity;

                    // Move UI object
                    clickedItem.transform.SetParent(targetSlot.transform);
                    clickedItem.transform.localPosition = Vector3.zero;
                    clickedItem.quantity = remainingQuantity;
                    clickedItem.RefreshCount();

                    remainingQuantity = 0;
                    break;
                }
            }
        }

        // If nothing left, just clear source slot, do not destroy object
        if (remainingQuantity <= 0)
        {
            sourceSlot.ClearSlot();
        }
        else
        {
            // Update source slot data if partial moved
            sourceSlot.slotData.quantity = remainingQuantity;
            clickedItem.quantity = remainingQuantity;
            clickedItem.RefreshCount();
        }
    }

    /// <summary>
    /// Splits a stack onto the cursor. Integer division rounds down, so 5 becomes 2 held and 3
    /// left, while a single item is taken whole, which empties the slot and destroys the source
    /// object.
    /// </summary>
    public void HandleRightClick(InventoryItem sourceItem)
    {
        if (sourceItem == null)
            return;

        if (IsHolding())
            return;

        InventorySlot sourceSlot = sourceItem.transform.parent.GetComponent<InventorySlot>();
        if (sourceSlot == null)
            return;

        // Get data
        ItemSO itemData = sourceItem.item;
        int halfAmount = sourceItem.quantity > 1 ? sourceItem.quantity / 2 : 1;

        // Update source slot data
        sourceSlot.slotData.quantity -= halfAmount;
        sourceItem.quantity -= halfAmount;

        if (sourceSlot.slotData.quantity <= 0)
        {
            sourceSlot.slotData.itemData = null;
            sourceSlot.slotData.quantity = 0;
            Destroy(sourceItem.gameObject);
        }
        else
        {
            sourceSlot.slotData.itemData = itemData;
            sourceSlot.slotData.quantity = sourceItem.quantity;
            sourceItem.RefreshCount();
        }

        // Create new item
        Canvas targetCanvas = sourceSlot.GetComponentInParent<Canvas>();
        GameObject newItemGO = Instantiate(InventoryItemPrefab, targetCanvas.transform);

        var rect = newItemGO.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(heldItemResolution, heldItemResolution);

        InventoryItem newItem = newItemGO.GetComponent<InventoryItem>();
        newItem.InitialiseItem(itemData, this);
        newItem.quantity = halfAmount;
        newItem.RefreshCount();

        // Position follow the cursor first
        Vector2 localPoint;
        // Converts the mouse position to canvas-local coordinates with the canvas camera, so the
        // new item appears under the cursor at once.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            targetCanvas.transform as RectTransform,
            Input.mousePosition,
            targetCanvas.worldCamera,
            out localPoint
        );
        rect.localPosition = localPoint;

        // Hold
        newItem.StartHold(sourceSlot);
        heldItem = newItem;

        // Register heldItem
        if (selectedSlot >= 0 && selectedSlot < InventorySlots.Length)
            InventorySlots[selectedSlot].TryClearItem(heldItem);
    }

    /// <summary>
    /// Picks up the whole stack: the original object is destroyed and a fresh one with the same
    /// item and amount is created on the canvas, as in HandleRightClick.
    /// </summary>
    public void HandleLeftClick(InventoryItem sourceItem)
    {
        if (sourceItem == null)
            return;

        if (IsHolding())
            return;

        InventorySlot sourceSlot = sourceItem.transform.parent.GetComponent<InventorySlot>();
        if (sourceSlot == null)
            return;

        // Get data
        ItemSO itemData = sourceItem.item;
        int amount = sourceItem.quantity;

        // Clear source slot
        sourceSlot.slotData.itemData = null;
        sourceSlot.slotData.quantity = 0;
        Destroy(sourceItem.gameObject);

        // Create new item
        Canvas targetCanvas = sourceSlot.GetComponentInParent<Canvas>();
        GameObject newItemGO = Instantiate(InventoryItemPrefab, targetCanvas.transform);

        var rect = newItemGO.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(heldItemResolution, heldItemResolution);

        InventoryItem newItem = newItemGO.GetComponent<InventoryItem>();
        newItem.InitialiseItem(itemData, this);
        newItem.quantity = amount;
        newItem.RefreshCount();

        // Position follow the cursor first
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            targetCanvas.transform as RectTransform,
            Input.mousePosition,
            targetCanvas.worldCamera,
            out localPoint
        );
        rect.localPosition = localPoint;

        // Hold
        newItem.StartHold(sourceSlot);
        heldItem = newItem;

        // Register heldItem
        if (selectedSlot >= 0 && selectedSlot < InventorySlots.Length)
            InventorySlots[selectedSlot].TryClearItem(heldItem);
    }

    /// <summary>
    /// An empty slot takes the whole held stack, a slot with the same objectID takes as much as
    /// fits under maxStack, and any other slot swaps, its stack becoming the held one.
    /// </summary>
    public void PlaceHeldItemInSlot(InventorySlot slot)
    {
        if (!IsHolding() || slot == null)
            return;

        // Get heldItem
        InventoryItem heldItem = this.heldItem;
        InventoryItem targetItemInSlot = slot.GetComponentInChildren<InventoryItem>();

        // Empty
        if (targetItemInSlot == null)
        {
            // Set data
            slot.slotData.itemData = heldItem.item;
            slot.slotData.quantity = heldItem.quantity;

            // Update UI
            heldItem.transform.SetParent(slot.transform);
            heldItem.transform.localPosition = Vector3.zero;
            heldItem.StopHold();
            this.heldItem = null;
            return;
        }

        // Stack if same type
        if (targetItemInSlot.item.objectID == heldItem.item.objectID)
        {
            // Example: maxStack 10, slot holds 8, holding 5: 2 are placed and 3 stay held; a full
            // slot gives placeAmount 0 and nothing changes.
            int roomLeft = targetItemInSlot.item.maxStack - targetItemInSlot.quantity;
            int placeAmount = Mathf.Min(roomLeft, heldItem.quantity);

            // Update target
            targetItemInSlot.quantity += placeAmount;
            targetItemInSlot.RefreshCount();

            // Update slot data
            slot.slotData.quantity += placeAmount;

            // Update heldItem
            heldItem.quantity -= placeAmount;
            if (heldItem.quantity <= 0)
            {
                Destroy(heldItem.gameObject);
                this.heldItem = null;
            }
            else
            {
                heldItem.RefreshCount();
            }
            return;
        }
        else // Swap
        {
            if (targetItemInSlot.item.objectID != heldItem.item.objectID)
            {
                // Move slotItem to heldItem
                Canvas targetCanvas = slot.GetComponentInParent<Canvas>();
                targetItemInSlot.transform.SetParent(targetCanvas.transform);
                targetItemInSlot.StartHold(slot);

                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    targetCanvas.transform as RectTransform,
                    Input.mousePosition,
                    targetCanvas.worldCamera,
                    out localPoint
                );
                targetItemInSlot.GetComponent<RectTransform>().localPosition = localPoint;
            }

            // Update target slot
            slot.slotData.itemData = heldItem.item;
            slot.slotData.quantity = heldItem.quantity;

            heldItem.transform.SetParent(slot.transform);
            heldItem.transform.localPosition = Vector3.zero;
            heldItem.StopHold();

            this.heldItem = targetItemInSlot;
        }
        // Only the swap branch reaches here, because the empty and stack branches return; these
        // steps repeat the placement that branch just made.
        slot.slotData.itemData = heldItem.item;
        slot.slotData.quantity = heldItem.quantity;

        // Update UI
        heldItem.transform.SetParent(slot.transform);
        heldItem.transform.localPosition = Vector3.zero;
        heldItem.StopHold();
        this.heldItem = targetItemInSlot;
    }

    /// <summary>
    /// Creates the item UI object as a child of the slot and initialises it; callers set its
    /// quantity.
    /// </summary>
    void Spawn(ItemSO item, InventorySlot InventorySlot)
    {
        GameObject InventoryObject = Instantiate(InventoryItemPrefab, InventorySlot.transform);
        InventoryItem newItem = InventoryObject.GetComponent<InventoryItem>();
        newItem.InitialiseItem(item, this);
    }

    /// <summary>
    /// Called every frame from Update. Keys 1 to 9 select slots 0 to 8, and the wheel moves one
    /// slot per frame of scrolling, clamped to 0..8, so scrolling up from 8 stays at 8 and down
    /// from 0 stays at 0.
    /// </summary>
    public void ChangeSlot()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1)) ChangeSelectedSlot(0);
        else if (Input.GetKeyDown(KeyCode.Alpha2)) ChangeSelectedSlot(1);
        else if (Input.GetKeyDown(KeyCode.Alpha3)) ChangeSelectedSlot(2);
        else if (Input.GetKeyDown(KeyCode.Alpha4)) ChangeSelectedSlot(3);
        else if (Input.GetKeyDown(KeyCode.Alpha5)) ChangeSelectedSlot(4);
        else if (Input.GetKeyDown(KeyCode.Alpha6)) ChangeSelectedSlot(5);
        else if (Input.GetKeyDown(KeyCode.Alpha7)) ChangeSelectedSlot(6);
        else if (Input.GetKeyDown(KeyCode.Alpha8)) ChangeSelectedSlot(7);
        else if (Input.GetKeyDown(KeyCode.Alpha9)) ChangeSelectedSlot(8);

        float scrollValue = Input.mouseScrollDelta.y;
        if (scrollValue != 0)
        {
            int newSlot = selectedSlot + (scrollValue > 0 ? 1 : -1);
            if (newSlot >= 8)
                newSlot = 8;
            else if (newSlot < 0)
                newSlot = 0;

            ChangeSelectedSlot(newSlot);
        }
    }

    /// <summary>
    /// Indexes InventorySlots with selectedSlot directly, with no range check.
    /// </summary>
    public InventorySlotData GetSelectedItem() // this is for holder, when left click to use item, the item data will be depends on selected slot
    {
        return InventorySlots[selectedSlot].slotData;
    }

    /// <summary>
    /// Only the owning client's PlayerInventory sends the item ID, amount and root position to the
    /// server; heldItem itself is not changed here.
    /// </summary>
    public void DropHeldItem()
    {
        if (!IsHolding()) return;

        string itemCode = heldItem.item.objectID;
        int quantity = heldItem.quantity;

        if (playerInventory != null && playerInventory.IsOwner)
        {
            playerInventory.DropItemServerRpc(itemCode, quantity, playerTransform.position);
        }
    }
}
