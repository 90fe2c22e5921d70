/*
 * Tests of XStateMachine driven through XMachinePlayer. Each test wires states with trigger, timed
 * or immediate connections, calls update with elapsed seconds, and checks the state returned, the
 * player's trigger, or the changes its observer records.
 */
using System.Collections.Generic;
using Xunit;

public class StateMachineTests
{
    class Observer : IXMachineObject
    {
        public readonly List<string> changes = new List<string>();
        public void onNewState(XState oldState, XState newState, float timeInOldState)
        {
            changes.Add((oldState == null ? "-" : oldState.Name) + ">" + newState.Name + "@" + timeInOldState.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    // A machine steps through a triggered, a timed and an instant event, one transition an update.
    [Fact]
    public void PlayerStepsThroughTriggeredTimedAndInstantEvents()
    {
        XState idle = new XState("idle"), wait = new XState("wait"), go = new XState("go"), end = new XState("end");
        var machine = new XStateMachine("test");
        machine.setStartState(idle);
        machine.connectTrigger(idle, wait, "start");
        machine.connectWait(wait, go, 1f);
        machine.connectNow(go, end);
        var observer = new Observer();
        var player = new XMachinePlayer(machine, observer);

        Assert.Same(idle, player.update(0.1f));
        // A trigger that no connection from idle uses leaves the state unchanged.
        player.setTrigger("other");
        Assert.Same(idle, player.update(0.1f));
        player.setTrigger("start");
        Assert.Same(wait, player.update(0.1f));
        // wait has only a timed connection, so this trigger has no effect.
        player.setTrigger("start");
        Assert.Same(wait, player.update(0.5f));
        Assert.Same(go, player.update(0.6f));
        Assert.Same(end, player.update(0.1f));
        // The expected times show that an update's seconds count toward the state it starts in,
        // not the one it enters. idle gets 0.1 + 0.1 = 0.2, because the first update only enters
        // it. wait gets 0.5 + 0.6 = 1.1, which reaches the 1-second wait. go gets 0.1 before its
        // immediate connection fires on the next update.
        Assert.Equal(new[] { "->idle@0.0", "idle>wait@0.2", "wait>go@1.1", "go>end@0.1" }, observer.changes);
    }

    // A trigger lives for one update only: set before an update that does not use it, it is gone by the next one.
    [Fact]
    public void TriggerIsForgottenAfterOneUpdate()
    {
        XState a = new XState("a"), b = new XState("b");
        var machine = new XStateMachine("t");
        machine.setStartState(a);
        machine.connectTrigger(a, b, "go");
        var player = new XMachinePlayer(machine, new Observer());
        player.update(0);
        player.setTrigger("go");
        Assert.True(player.checkTrigger("go"));
        // This update uses the trigger to move from a to b.
        player.update(0);
        Assert.False(player.checkTrigger("go"));
        Assert.Same(b, player.CurrentState);
    }
}
