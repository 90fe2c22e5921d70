using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class XMachinePlayer {
    /// <summary>
    /// The SCRIPT
    /// </summary>
    private XStateMachine stateMachine;

    /// <summary>
    /// The current state that the machine is on
    /// </summary>
    private XState currentState;

    private IXMachineObject machineObject;

    /// <summary>
    /// Starts on the machine's start state; onNewState is deferred to the first update rather than
    /// raised here.
    /// </summary>
    public XMachinePlayer(XStateMachine maschine, IXMachineObject machineObject) {
        this.stateMachine = maschine;
        this.currentState = maschine.StartState;
        this.machineObject = machineObject;
    }

    public XStateMachine StateMaschine {
        get {
            return stateMachine;
        }
    }

    public XState CurrentState {
        get {
            return currentState;
        }

        // Assigning goes through applyState, so the time resets and the machine object is notified
        // as for a normal transition.
        set {
            applyState(value);
        }
    }

    private bool inited = false;

    private float timeInState;

    /// <summary>
    /// Triggers live for a single update only; update clears the whole dictionary after conditions
    /// are checked.
    /// </summary>
    private Dictionary<string,bool> trigger;

    public bool checkTrigger(string triggerName) {
        if (trigger == null) {
            return false;
        }
        bool isSet;
        // A missing key leaves isSet false, so unset triggers read as not fired.
        trigger.TryGetValue(triggerName, out isSet);
        return isSet;
    }

    public void setTrigger(string triggerName) {
        if (trigger == null) {
            trigger = new Dictionary<string, bool>();
        }
        trigger[triggerName] = true;
    }

    private void applyState(XState state) {
        // The old time is captured before the reset so the callback gets how long the previous
        // state lasted.
        float oldTimeInState = timeInState;
        var oldState = currentState;
        currentState = state;
        timeInState = 0;
        machineObject.onNewState(oldState, currentState, oldTimeInState);
    }

    public XState update(float deltaTime) {
        if (currentState == null) {
            return null;
        }
        // The first update announces the start state with a null previous state and zero time, and
        // does not advance time.
        if (!inited) {
            inited = true;
            machineObject.onNewState(null, currentState, 0);
        } else {
            timeInState += deltaTime;
        }
        // At most one transition per update; the new state's events are first checked on the next
        // update.
        var nextState = currentState.checkConditions(this);

        if (nextState != null) {
            applyState(nextState);
        }

        // reset temporal trigger
        trigger = null;
        return currentState;
    }

    /// <summary>
    /// The time in the current state in seconds
    /// </summary>
    /// <returns>The in state.</returns>
    public float TimeInState {
        get {
            return timeInState;
        }
    }

    /// <summary>
    /// Gets the time in state percent.
    /// It is timeInState / referenceTime
    /// </summary>
    /// <returns>The time in state percent.</returns>
    /// <param name="referenceTime">Reference time.</param>
    public float getTimeInStatePercent(float referenceTime) {
        // No guard for zero: a referenceTime of 0 yields infinity or NaN.
        return timeInState / referenceTime;
    }

    /// <summary>
    /// Gets the time in state percent mod.
    /// It is calculated by timeInState / referenceTime % 1
    /// </summary>
    /// <returns>The time in state percent mod.</returns>
    /// <param name="referenceTime">Reference time.</param>
    public float getTimeInStatePercentMod(float referenceTime) {
        // Wraps into a repeating cycle, e.g. 2.5 s with reference 1 gives 0.5.
        return (timeInState / referenceTime) % 1;
    }

    /// <summary>
    /// Gets the time in state percent clamped 0-1.
    /// </summary>
    /// <returns>The time in state percent clamped.</returns>
    /// <param name="referenceTime">Reference time.</param>
    public float getTimeInStatePercentClamped(float referenceTime) {
        // E.g. 3 s with reference 2 gives 1, not 1.5.
        return Mathf.Clamp01(timeInState / referenceTime);
    }
}
