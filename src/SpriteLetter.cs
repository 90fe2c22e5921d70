using UnityEngine;

/// <summary>
/// One letter of a SpriteText: its sprite, its resting place in the text and whether it ends a line.
/// </summary>
public class SpriteLetter : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    public Vector2 originalPosition;

    public bool lastInLine;
}
