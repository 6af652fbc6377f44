/*
 * Makes one inventory entry a UI icon that stores an item and quantity, can be dragged or held,
 * and routes clicks to its InventoryManager. Dragging moves the icon under the canvas and back
 * again. Holding instead makes Update pin the icon to the cursor, and drag events are ignored
 * while holding, so the two never run together. A click leads to a shift-click, a place-held-item
 * or a plain left or right handler, depending on the modifier keys and on whether the manager
 * already holds something.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour,
                            IBeginDragHandler,
                            IDragHandler,
                            IEndDragHandler,
                            IPointerClickHandler

{
    [Header("UI")]
    public Image image;
    public Text quantityShow;

    [Header("Data")]
    public ItemSO item;
    public int quantity = 1;
    [HideInInspector] public Transform parentAfterDrag;
    [HideInInspector] public InventorySlot originSlot;

    /// <summary>
    /// Set only by InitialiseItem, and the drag and click handlers call into it, so InitialiseItem
    /// must run before the item receives input.
    /// </summary>
    private InventoryManager InventoryManager;
    private CanvasGroup canvasGroup;
    public bool IsHolding { get; private set; } = false;

    private void Awake()
    {
        image = GetComponent<Image>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        if (IsHolding)
        {
            transform.position = Input.mousePosition;
        }
    }

    public void InitialiseItem(ItemSO item, InventoryManager manager)
    {
        InventoryManager = manager;
        this.item = item;
        image.sprite = item.inventoryIcon;

    }
    public void RefreshCount()
    {
        if (quantityShow != null)
        {
            quantityShow.text = quantity.ToString();
            // The number is still written, but the label is hidden when the quantity is zero or
            // negative.
            quantityShow.gameObject.SetActive(quantity > 0);
        }
    }

    public void StartHold(InventorySlot origin = null)
    {
        IsHolding = true;
        // Turning off raycast blocking lets clicks pass through the held icon to the slot or
        // background beneath the cursor.
        canvasGroup.blocksRaycasts = false;
        originSlot = origin;

    }
    public void StopHold()
    {
        IsHolding = false;
        canvasGroup.blocksRaycasts = true;
        originSlot = null;

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (CanNotDrag(eventData)) return;

        InventoryManager.slotOfDraggedItem = GetComponentInParent<InventorySlot>();
        canvasGroup.blocksRaycasts = false;
        parentAfterDrag = transform.parent;
        // Moving the icon under the enclosing canvas lets it draw above the slots and move freely,
        // and parentAfterDrag records where OnEndDrag puts it back.
        transform.SetParent(transform.GetComponentInParent<Canvas>().transform);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (CanNotDrag(eventData)) return;

        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (CanNotDrag(eventData)) return;

        canvasGroup.blocksRaycasts = true;
        transform.SetParent(parentAfterDrag);
    }

    private bool CanNotDrag(PointerEventData eventData)
    {
        // Right-button drags and any drag while holding are ignored, so dragging and holding never
        // move the icon at the same time.
        return IsHolding || eventData.button == PointerEventData.InputButton.Right;
    }

    public void OnPointerClick(PointerEventData eventData)

    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {

                InventoryManager.HandleShiftClick(this);
                return;
            }
        }


        // Reached by left clicks without shift: if the manager holds an item, it is placed into
        // the slot that parents this icon, otherwise the manager handles the click on this item.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (InventoryManager.IsHolding())
            {
                InventorySlot targetSlot = transform.parent.GetComponent<InventorySlot>(); // Find which is thr target slot
                InventoryManager.PlaceHeldItemInSlot(targetSlot);
                return;
            }
            else
            {
                InventoryManager.HandleLeftClick(this);
                return;
            }
        }

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (InventoryManager.IsHolding())
            {
                InventorySlot targetSlot = transform.parent.GetComponent<InventorySlot>(); // Find which is thr target slot
                InventoryManager.PlaceHeldItemInSlot(targetSlot);
                return;
            }
            else
            {
                InventoryManager.HandleRightClick(this);
                return;
            }
        }
    }

}
