// The start: plays the host's part that Unity's player would. It registers the scenes as builders, loads the first one,
// runs frames at 60 a second, feeds the input file's events and prints what the game logs.
// Input file: one event per line, "<seconds> <verb> <args>", screen pixels from the bottom left (1280 x 720):
//   1.5 tap 640 360 | 2.0 swipe 300 500 900 500 0.4 | 3.0 key Escape | 4.0 click <object name>[#n] | 4.5 press <object name> 5
//   | 5 pause | 6 resume | 0 load <scene> | 60 quit
// click: a UI button's onClick, or flips a toggle; #n picks the n-th active object of that name (from 1). A click given
// with a tap is raised in the frame the tap lets go, as a button's click comes with the pointer's release.
// press: pointer down on an object, up after the seconds given (what an EventTrigger on it would pass on).
// load: loads a scene by name, as a build that starts with another scene (the debug boot menu "DebugBoot") would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float Frame = 1 / 60f;

    // Pointer down and up handlers on UI objects, as the scene's EventTrigger components would bind them.
    public static readonly Dictionary<GameObject, (Action down, Action up)> PointerHandlers = new Dictionary<GameObject, (Action, Action)>();

    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- example/<input file> [data folder]");
            return 2;
        }
        var events = new Queue<string[]>(File.ReadAllLines(args[0])
            .Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))
            .Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)));
        string dataPath = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "game-example-" + Guid.NewGuid().ToString("N"));
        Reset(dataPath);
        Scenes.Register();
        Host.LoadScene(Scenes.First);
        Play(events);
        return 0;
    }

    // Starts the host on the data folder, with the developer screenshots folder beside the game's Assets folder, as in
    // the game's project folder.
    public static void Reset(string dataPath)
    {
        Host.Reset(dataPath);
        Directory.CreateDirectory(Path.Combine(dataPath, "screenshots"));
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // Runs frames until the input ends with "quit" or the game quits; a gesture spans the frames it needs.
    public static void Play(Queue<string[]> events)
    {
        float now = 0;
        Scene scene = SceneManager.GetActiveScene();
        Gesture gesture = null;
        var clicks = new List<string>();
        var releases = new List<(float at, GameObject target, Action up)>();
        while (!Host.QuitRequested)
        {
            while (events.Count > 0 && Number(events.Peek()[0]) <= now + 1e-4f)
            {
                string[] e = events.Dequeue();
                Console.WriteLine("[" + now.ToString("0.00", CultureInfo.InvariantCulture) + "] input: " + string.Join(" ", e.Skip(1)));
                switch (e[1])
                {
                    case "tap": gesture = new Gesture(new Vector2(Number(e[2]), Number(e[3])), new Vector2(Number(e[2]), Number(e[3])), Frame); break;
                    case "swipe": gesture = new Gesture(new Vector2(Number(e[2]), Number(e[3])), new Vector2(Number(e[4]), Number(e[5])), Number(e[6])); break;
                    case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), e[2])); break;
                    case "click": if (gesture != null && gesture.IsTap) clicks.Add(string.Join(" ", e.Skip(2))); else Click(string.Join(" ", e.Skip(2))); break;
                    case "press": Press(string.Join(" ", e.Skip(2).Take(e.Length - 3)), now + Number(e[e.Length - 1]), releases); break;
                    case "pause": Host.ApplicationPause(true); break;
                    case "resume": Host.ApplicationPause(false); break;
                    case "load": Host.LoadScene(e[2]); break;
                    case "quit": return;
                    default: Console.WriteLine("unknown input: " + e[1]); break;
                }
            }
            foreach (var release in releases.Where(r => r.at <= now + 1e-4f).ToList())
            {
                releases.Remove(release);
                if (release.target != null) release.up();
            }
            if (gesture != null && !gesture.Feed())
            {
                gesture = null;
                foreach (string name in clicks) Click(name);
                clicks.Clear();
            }
            Host.Frame(Frame);
            now += Frame;
            if (SceneManager.GetActiveScene() != scene)
            {
                scene = SceneManager.GetActiveScene();
                Console.WriteLine("[" + now.ToString("0.00", CultureInfo.InvariantCulture) + "] scene: " + scene.name);
            }
        }
    }

    static GameObject Named(string name)
    {
        int hash = name.LastIndexOf('#');
        int n = hash > 0 ? int.Parse(name.Substring(hash + 1)) : 1;
        if (hash > 0) name = name.Substring(0, hash);
        GameObject found = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(go => go.name == name).Skip(n - 1).FirstOrDefault();
        if (found == null) Console.WriteLine("no active object named " + name);
        return found;
    }

    // A UI button's onClick, as a click on it would raise it; a toggle flips.
    static void Click(string name)
    {
        GameObject go = Named(name);
        if (go == null) return;
        if (go.GetComponent<Button>() != null) go.GetComponent<Button>().onClick.Invoke();
        else if (go.GetComponent<Toggle>() != null) go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
        else Console.WriteLine(name + " is neither a button nor a toggle");
    }

    static void Press(string name, float until, List<(float, GameObject, Action)> releases)
    {
        GameObject go = Named(name);
        if (go == null) return;
        if (!PointerHandlers.TryGetValue(go, out var handlers)) { Console.WriteLine(name + " takes no pointer presses"); return; }
        handlers.down();
        releases.Add((until, go, handlers.up));
    }

    // A press that moves from one point to another over a duration, then lets go one frame later.
    class Gesture
    {
        readonly Vector2 from, to;
        readonly float duration;
        float elapsed = -1;

        public Gesture(Vector2 from, Vector2 to, float duration) { this.from = from; this.to = to; this.duration = Math.Max(duration, Frame); }

        public bool IsTap { get { return from.x == to.x && from.y == to.y; } }

        public bool Feed()
        {
            elapsed = elapsed < 0 ? 0 : elapsed + Frame;
            if (elapsed > duration) { Host.SetMouse(to, false); return false; }
            Vector2 p = from + (to - from) * (elapsed / duration);
            Host.SetMouse(new Vector3(p.x, p.y, 0), true);
            return true;
        }
    }
}
