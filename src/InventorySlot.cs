/*
 * One inventory slot in the UI. It keeps the slot's data, shows selection by tinting its Image,
 * accepts a dragged item only when empty, and forwards clicks to its InventoryManager to place a
 * held stack. Initialise must give it the manager before drops or clicks arrive.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour, IDropHandler, IPointerClickHandler
{
    public InventorySlotData slotData;

    public Color selected;
    public Color notSelected;

    public Image image;
    
    private InventoryManager InventoryManager;

    private void Awake()
    {
        // Without an assigned Image it takes the one on this object and keeps that Image's color;
        // an assigned Image is set to notSelected.
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        else
        {
            image.color = notSelected;
        }

        if (slotData == null)
        {
            slotData = new InventorySlotData();
        }
    }

    public void Initialise(InventoryManager inventoryManager)
    {
        this.InventoryManager = inventoryManager;
    }

    public void Select()
    {
        image.color = selected;
    }

    public void Deselect()
    {
        image.color = notSelected;
    }

    /// <summary>
    /// Destroys every child object, which includes the slot's InventoryItem.
    /// </summary>
    public void ClearSlot()
    {
        slotData.itemData = null;
        slotData.quantity = 0;
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The item is only null-checked; the slot is cleared when its data quantity is 0 or less.
    /// </summary>
    public bool TryClearItem(InventoryItem item)
    {
        if (item == null)
            return false;

        if (slotData.quantity <= 0)
        {
            ClearSlot();
            return true;
        }
        return false;
    }

    public void OnDrop(PointerEventData eventData)
    {
        // An occupied slot ignores the drop.
        if (transform.childCount == 0)
        {
            InventoryItem item = eventData.pointerDrag.GetComponent<InventoryItem>();
            if (item != null)
            {
                // Clear data from old slot first: it may be this slot
                InventoryManager.slotOfDraggedItem.slotData.itemData = null;
                InventoryManager.slotOfDraggedItem.slotData.quantity = 0;
                InventoryManager.slotOfDraggedItem = null;

                // Update slot data
                slotData.itemData = item.item;
                slotData.quantity = item.quantity;

                // Update item parent
                item.parentAfterDrag = transform;
            }
            else
            {
                Debug.LogWarning("Dropped object has no InventoryItem component!");
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Either button places a held stack; with nothing held the click does nothing here.
        if (eventData.button == PointerEventData.InputButton.Right || eventData.button == PointerEventData.InputButton.Left)
        {
            if (InventoryManager.heldItem != null)
            {
                InventoryManager.PlaceHeldItemInSlot(this);
            }
        }
    }
}

[System.Serializable]
public class InventorySlotData
{
    public ItemSO itemData;
    public int quantity;
}
