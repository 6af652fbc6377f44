/*
 * Sets the sprite's sorting order from its height every frame, editor included, so lower sprites
 * draw in front.
 */
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(SpriteRenderer))]
public class YSort : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    [Header("Offset")]
    public int offset = Setting.defaultYSortOffset;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        // With y 2, coefficient 10 and offset 400 the order is 380; any y above 40 clamps to 0.
        int order = Mathf.RoundToInt(-transform.position.y * Setting.coefficient) + offset;
        order = Mathf.Clamp(order, Setting.lowestLayer, Setting.highestLayer);
        spriteRenderer.sortingOrder = order;
    }
}
