// DebugBoot, the developer's first scene: DebugMenuData lists the screen's resolutions into "ResolutionLabel", offers the
// lower resolution on "ResolutionToggle" and its Play button loads the menu. Like the boot scene it holds the persistent
// "GameCore". Blank placeholder art.
using UnityEngine;
using UnityEngine.UI;

public static class DebugBootScene
{
    public const string Name = "DebugBoot";

    public static void Build()
    {
        new GameObject("GameCore").AddComponent<GameCore>();
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var data = new GameObject("DebugMenuData").AddComponent<DebugMenuData>();

        Transform main = MenuScene.UI("Main", null, typeof(Canvas)).transform;
        MenuScene.UI("Text", MenuScene.UI("ResolutionLabel", main).transform, typeof(Text));
        var toggle = MenuScene.UI("ResolutionToggle", main, typeof(Toggle)).GetComponent<Toggle>();
        MenuScene.UI("Label", toggle.transform, typeof(Text));
        toggle.onValueChanged.AddListener(on => data.LowScreen = on);
        MenuScene.UI("Label", MenuScene.Button("Play", main, data.Play).transform, typeof(Text));
    }
}
