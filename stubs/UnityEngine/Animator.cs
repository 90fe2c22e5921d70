// Stand-in for Unity's API: Animator (keeps triggers, float parameters and speed; plays no animation). Not the engine; lets the game's scripts run.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; }
    }

    public sealed class Animator : Behaviour
    {
        // Parameters are run-time state: a copy starts without them, as in Unity.
        [NonSerialized] internal readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { floats[id] = value; }

        // No state machine runs, so every layer stays in a default state.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        public static int StringToHash(string name) { return (int)Crc32.Compute(Encoding.UTF8.GetBytes(name)); }
    }
}
