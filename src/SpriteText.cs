using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rebuilds a UI text as one sprite child per letter, so that letters can be animated one by one.
/// Letters are laid out in rows centred on this object, one font-size step apart; blanks and line
/// breaks only move the layout on.
/// </summary>
public class SpriteText : MonoBehaviour
{
    const float letterWidth = 0.6f;
    const float lineHeight = 1.2f;

    public List<SpriteLetter> letter = new List<SpriteLetter>();

    /// <summary>
    /// Replaces the letters of an earlier call. Returns false while there is no text to build from.
    /// </summary>
    public bool UpdateText(Text source)
    {
        if (source == null)
        {
            return false;
        }

        foreach (SpriteLetter old in letter)
        {
            if (old)
            {
                Destroy(old.gameObject);
            }
        }
        letter.Clear();

        float advance = source.fontSize * letterWidth;
        float rowStep = source.fontSize * lineHeight;
        Sprite blank = Sprite.Create(new Texture2D((int)advance, (int)rowStep), new Rect(0, 0, (int)advance, (int)rowStep), new Vector2(0.5f, 0.5f), 1);

        string[] lines = source.text.Split('\n');
        for (int row = 0; row < lines.Length; row++)
        {
            string line = lines[row];
            float y = ((lines.Length - 1) * 0.5f - row) * rowStep;
            SpriteLetter lastOfLine = null;

            for (int i = 0; i < line.Length; i++)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    continue;
                }

                GameObject go = new GameObject("letter_" + line[i]);
                go.transform.SetParent(transform, false);

                SpriteLetter l = go.AddComponent<SpriteLetter>();
                l.spriteRenderer = go.AddComponent<SpriteRenderer>();
                l.spriteRenderer.sprite = blank;
                l.originalPosition = new Vector2((i - (line.Length - 1) * 0.5f) * advance, y);
                go.transform.localPosition = l.originalPosition;

                letter.Add(l);
                lastOfLine = l;
            }

            if (lastOfLine != null)
            {
                lastOfLine.lastInLine = true;
            }
        }

        return true;
    }
}
