using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// REAL SIMPLY :)
/// </summary>
public class XState {
    /// <summary>
    /// Name is kept only for identification; nothing in the shown code reads it.
    /// </summary>
    private string _name;
    private List<XEvent> _events;

    public XState(string name) {
        _name = name;
    }

    public void addEvent(XEvent evt) {
        if (_events == null) {
            _events = new List<XEvent>();
        }
        _events.Add(evt);
    }

    /// <summary>
    /// Events are checked in insertion order and the first one whose condition holds wins, so the
    /// order of connect calls sets priority. Returns null when no event fires or none were added.
    /// </summary>
    public XState checkConditions(XMachinePlayer player) {
        if (_events == null) {
            return null;
        }
        foreach (var x in _events) {
            if (x.checkCondition(player)) {
                return x.getNext();
            }
        }
        return null;
    }
}

/// <summary>
/// Events that exist in any state
/// </summary>
public abstract class XEvent {
    private XState next;
    public XEvent() {

    }

    /// <summary>
    /// A null target makes the event unable to move the machine, because the player treats null as
    /// "stay".
    /// </summary>
    public XEvent(XState to) {
        this.next = to;
    }

    public abstract bool checkCondition(XMachinePlayer player);

    public XState getNext() {
        return next;
    }

    public void setNext(XState state) {
        next = state;
    }
}

public class XInternTrigger : XEvent {
    private string name;
    public XInternTrigger(string name, XState next) :base(next) {
        this.name = name;
    }

    public override bool checkCondition(XMachinePlayer player) {
        return player.checkTrigger(name);
    }
}
