/*
 * Holds a named set of states starting from one start state. The connect methods add transitions
 * as events on the source state: a named trigger, a wait in seconds, or an immediate move.
 * XMachinePlayer starts at StartState and, on each update, asks the current state's
 * checkConditions for the next state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A basic and simple implementation of STATES (and NO state machine)
/// </summary>
[Serializable]
public class XStateMachine {
    private string name = string.Empty;

    private XState startState;

    public XStateMachine(string name) {
        this.name = name;
    }

    /// <summary>
    /// Must be called before an XMachinePlayer is built, because its constructor reads StartState
    /// only once.
    /// </summary>
    public void setStartState(XState state) {
        this.startState = state;
    }

    public List<XState> getAllStates() {
        return null;
    }

    public XState StartState {
        get {
            return startState;
        }
    }

    public string Name {
        get { return name; }
    }

    /// <summary>
    /// A trigger set through XMachinePlayer.setTrigger is cleared at the end of the player's next
    /// update, so it only counts during that update.
    /// </summary>
    public void connectTrigger(XState from, XState to, string trigger) {
        from.addEvent(new XInternTrigger(trigger, to));
    }

    public void connectWait(XState from,XState to,float waitFor) {
        from.addEvent(new XEventTimeElapsed(to, waitFor));
    }

    public void connectNow(XState from, XState to) {
        from.addEvent(new XEventInstantly(to));
    }
}
