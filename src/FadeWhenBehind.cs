/*
 * Lowers a sprite's alpha while a collider tagged Player is inside this object's trigger, and
 * restores the color captured in Awake when that collider leaves.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FadeWhenBehind : MonoBehaviour
{
    public float fadeAlpha = Setting.fadeAlpha;

    private SpriteRenderer spriteRenderer;
    private Color originalColor;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Captured once, so leaving the trigger restores this exact color and discards any tint
        // applied in the meantime.
        originalColor = spriteRenderer.color;
    }

    // fade when player is behind
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Only alpha is changed, so the sprite keeps its current tint while faded.
            Color color = spriteRenderer.color;
            color.a = fadeAlpha;
            spriteRenderer.color = color;
        }
    }

    // reset opacity when player exits
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            spriteRenderer.color = originalColor;
        }
    }
}
