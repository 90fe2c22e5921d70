// Boot, the first scene: the persistent "GameCore" object (kept across loads) and WaitForUnityLogo, which loads the menu.
using UnityEngine;

public static class BootScene
{
    public const string Name = Scenes.First;

    public static void Build()
    {
        new GameObject("GameCore").AddComponent<GameCore>();
        new GameObject("WaitForUnityLogo").AddComponent<WaitForUnityLogo>();
    }
}
