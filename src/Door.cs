/*
 * Toggles a door between open and closed, swapping its sprite and disabling its collider while it
 * is open so it can be walked through. Start applies the inspector's isOpen through the same two
 * methods, and SetHighlight tints only a closed door.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    [Header("Door Settings")]
    public bool isOpen = false;

    [Header("Sprites")]
    public Sprite closedSprite; // Спрайт закрытой двери
    public Sprite openSprite;   // Спрайт открытой двери

    [Header("Collider")]
    public Collider2D doorCollider; // Коллайдер двери (будет отключаться при открытии)

    [Header("Visual Feedback")]
    public SpriteRenderer spriteRenderer;
    public Color highlightColor = Color.yellow;
    public Color normalColor = Color.white;

    private bool isHighlighted = false;

    /// <summary>
    /// Missing references are taken from this GameObject before the initial state is applied, so
    /// the sprite and collider match isOpen from the first frame.
    /// </summary>
    void Start()
    {
        // Находим компоненты
        if (spriteRenderer == null)
            spriteRenderer = GetComponent<SpriteRenderer>();

        if (doorCollider == null)
            doorCollider = GetComponent<Collider2D>();

        // Устанавливаем начальное состояние
        if (!isOpen)
        {
            CloseDoor();
        }
        else
        {
            OpenDoor();
        }
    }

    /// <summary>
    /// Flips the current state, so callers do not need to know which way the door is.
    /// </summary>
    public void Interact()
    {
        if (isOpen)
        {
            CloseDoor();
        }
        else
        {
            OpenDoor();
        }
    }

    void OpenDoor()
    {
        isOpen = true;

        // Меняем спрайт
        if (spriteRenderer != null && openSprite != null)
        {
            spriteRenderer.sprite = openSprite;
        }

        // Отключаем коллайдер
        if (doorCollider != null)
        {
            doorCollider.enabled = false;
        }

        Debug.Log("Door opened!");
    }

    void CloseDoor()
    {
        isOpen = false;

        // Возвращаем закрытый спрайт
        if (spriteRenderer != null && closedSprite != null)
        {
            spriteRenderer.sprite = closedSprite;
        }

        // Включаем коллайдер
        if (doorCollider != null)
        {
            doorCollider.enabled = true;
        }

        Debug.Log("Door closed!");

    }

    public void SetHighlight(bool highlight)
    {
        if (spriteRenderer != null)
        {
            // An open door keeps its current color, and this return also skips recording the
            // highlight state.
            if (isOpen)
                return;

            spriteRenderer.color = highlight ? highlightColor : normalColor;
        }

        isHighlighted = highlight;
    }
}
