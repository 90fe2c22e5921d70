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
	
	public XEvent(XState next) {
		nextState = next;
	}
	
	public XState NextState {
		get{ return nextState; }
	}
	
	
}
