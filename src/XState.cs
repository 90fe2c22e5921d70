/*
 * Holds a named state's ordered list of outgoing events, and asks each event in insertion order
 * whether its condition holds for the given player. It returns the first matching event's next
 * state, or null when no condition matches or no events were added.
 */
using UnityEngine;
using System;

[System.Serializable]
public class XState
{
    XEvent[] events;
    string name;

    public XState(string name=null)
    {
        this.name = name;
    }

    public void addEvent(XEvent e)
    {
        if (e == null)
        {
            Debug.LogError("You add 'null' instead of an event.");

            return;
        }

        if (events == null)
        {
            events = new XEvent[1];
            events[0] = e;
        }
        else
        {       
            // Each add grows the array by one and appends, so insertion order decides which event
            // wins when several conditions hold.
            Array.Resize(ref events, events.Length + 1);
            events[events.Length - 1] = e;
        }
    }

    public XEvent[] Events
    {
        get
        {
            return events;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    public XState checkConditions(XMachinePlayer player)
    {
        // Before any addEvent call, events is null, and the loop is skipped.
        for (int i = 0; events != null && i < events.Length; i++)
        {
            XEvent e = events[i];
            if (e != null)
            {
                if (e.checkCondition(player))
                {
                    return e.NextState;
                }
            }
        }

        return null;
    }
}
