// The scenes the game loads by name, each a builder that creates the objects, components and inspector fields the
// scene would hold (blank placeholder art), registered with the engine stand-in's host.
using UnityEngine;

public static class Scenes
{
    public const string First = "Boot";

    public static void Register()
    {
        Host.RegisterScene(BootScene.Name, BootScene.Build);
        Host.RegisterScene(MenuScene.Name, MenuScene.Build);
        Host.RegisterScene(DebugBootScene.Name, DebugBootScene.Build);
        LevelScene.Register();
        Host.RegisterScene(IntroScene.Name, IntroScene.Build);
    }
}
