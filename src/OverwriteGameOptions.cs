/*
 * On OnLevelCoreDone, turns a per-level override of the path limit in the global options on or
 * off.
 */
using UnityEngine;

[RequireComponent(typeof(LevelCore))]
public class OverwriteGameOptions : MonoBehaviour
{
    public float overwriteGameOptionLimitPathsPerDeciPixel;


    void InitOverwriteLevelOptions(GlobalGameOptions options)
    {
        // A positive value turns the override on; zero or a negative value turns it off.
        if (overwriteGameOptionLimitPathsPerDeciPixel > 0)
        {
            options.overwriteLimitPathsPerDeciPixel.SetOverwrite(overwriteGameOptionLimitPathsPerDeciPixel);
        }
        else
        {
            options.overwriteLimitPathsPerDeciPixel.Disable();
        }
    }

    public void OnLevelCoreDone()
    {
        InitOverwriteLevelOptions(GlobalGameOptions.getGlobalGameOptions());
    }
}
