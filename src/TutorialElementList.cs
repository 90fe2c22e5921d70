/*
 * Groups tutorial elements under one clock that the owner advances, and reports each finished
 * slide to the parent object through SendMessage "OnTutorialElementChange". update advances the
 * clock by real frame time and updateFixed by the fixed step. Both add to the same time field, so
 * an owner normally calls only one of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TutorialElementList
{
    internal float time;

    internal GameObject parent;

    internal List<TutorialElement> elements = new List<TutorialElement>();

    public TutorialElementList(GameObject parent)
    {
        this.parent = parent;        
    }

    /// <summary>
    /// Returns the element with its own type, so a caller can keep a LevelOverlayElement reference
    /// and use its own members.
    /// </summary>
    internal T add<T>(T elem) where T : TutorialElement
    {
        elements.Add(elem);
        return elem;
    }

    public void setVisibleAll(bool vis)
    {
        foreach (TutorialElement elem in elements)
        {
            elem.setVisible(vis);
        }
    }

    public void setVisibleAllNow(bool vis)
    {
        foreach (TutorialElement elem in elements)
        {
            elem.setVisibleNow(vis);
        }
    }

    /// <summary>
    /// scale multiplies the real-time delta; a scale of 0 freezes the clock and every element on
    /// it.
    /// </summary>
    public void update(float scale = 1f)
    {
        time += Time.unscaledDeltaTime * scale;

        foreach (TutorialElement elem in elements)
        {
            bool slideFinished = elem.update(time);
            if (slideFinished)
            {
                // The message only reaches a method on the parent object itself;
                // DontRequireReceiver avoids an error where no handler exists.
                this.parent.SendMessage("OnTutorialElementChange", elem, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void updateFixed(float scale = 1f)
    {
        time += Time.fixedDeltaTime * scale;

        foreach (TutorialElement elem in elements)
        {
            bool slideFinished = elem.update(time);
            if (slideFinished)
            {
                this.parent.SendMessage("OnTutorialElementChange", elem, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
