/*
 * Forwards a pointer click on the inventory background to the InventoryManager on the same
 * GameObject, which drops the held item.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InventoryBackground : MonoBehaviour, IPointerClickHandler
{
    private InventoryManager manager;

    public void Awake()
    {
        manager = GetComponent<InventoryManager>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (manager != null)
        {
            manager.DropHeldItem();
        }
    }
}
