using System;
using UnityEngine;

/**
 * Transition between two XStates.
 * 
 **/
[Serializable()]
public abstract class XEvent {

	private XState nextState;

	/*
	 * Checks the condition, that should activate this event (or transition).
	 **/
	public abstract bool checkCondition(XMachinePlayer player);
	
	public XEvent() {

	}

	/// <summary>
	/// A null target makes the event unable to move the machine, because the player treats null as
	/// "stay".
	/// </summary>
	public XEvent(XState next) {
		nextState = next;
	}
	
	public XState NextState {
		get{ return nextState; }
	}

	public XState getNext() {
		return nextState;
	}

	public void setNext(XState state) {
		nextState = state;
	}
	
	
}
