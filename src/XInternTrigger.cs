/*
 * Event whose condition is the player's checkTrigger answer for the name given at construction.
 */
using UnityEngine;

public class XInternTrigger : XEvent {
    private string name;
    public XInternTrigger(string name, XState next) :base(next) {
        this.name = name;
    }

    public override bool checkCondition(XMachinePlayer player) {
        return player.checkTrigger(name);
    }
}
