// The start: plays the host's part that Unity's player would. It registers the scenes as builders, loads the first one,
// runs frames at 60 a second, feeds the input file's events and prints what the game logs.
// Input file: one event per line, "<seconds> <verb> <args>", screen pixels from the bottom left (1280 x 720):
//   1.5 tap 640 360 | 2.0 swipe 300 500 900 500 0.4 | 3.0 key Escape | 4.0 click <object name> | 5 pause | 6 resume | 60 quit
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
        Host.Reset(dataPath);
        Scenes.Register();
        Host.LoadScene(Scenes.First);
        Play(events);
        return 0;
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // Runs frames until the input ends with "quit" or the game quits; a gesture spans the frames it needs.
    public static void Play(Queue<string[]> events)
    {
        float now = 0;
        string scene = SceneManager.GetActiveScene().name;
        Gesture gesture = null;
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
                    case "click": Click(string.Join(" ", e.Skip(2))); break;
                    case "pause": Host.ApplicationPause(true); break;
                    case "resume": Host.ApplicationPause(false); break;
                    case "quit": return;
                    default: Console.WriteLine("unknown input: " + e[1]); break;
                }
            }
            if (gesture != null && !gesture.Feed()) gesture = null;
            Host.Frame(Frame);
            now += Frame;
            string active = SceneManager.GetActiveScene().name;
            if (active != scene) Console.WriteLine("[" + now.ToString("0.00", CultureInfo.InvariantCulture) + "] scene: " + (scene = active));
        }
    }

    // A UI button's onClick, as a click on it would raise it.
    static void Click(string name)
    {
        GameObject go = GameObject.Find(name);
        Button button = go != null ? go.GetComponent<Button>() : null;
        if (button == null) Console.WriteLine("click: no active button named " + name);
        else button.onClick.Invoke();
    }

    // A press that moves from one point to another over a duration, then lets go one frame later.
    class Gesture
    {
        readonly Vector2 from, to;
        readonly float duration;
        float elapsed = -1;

        public Gesture(Vector2 from, Vector2 to, float duration) { this.from = from; this.to = to; this.duration = Math.Max(duration, Frame); }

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
