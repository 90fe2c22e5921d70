/*
 * Holds the shared settings: the abyss height, debug switches and gravity values. getPPhysics
 * finds the GameObject named "PPhysics", creates it or its component if either is missing, and
 * logs a warning when it does.
 */
using UnityEngine;

public class PPhysics : MonoBehaviour
{
    /// <summary>
    /// PPhysicBody treats an intended center at or below this y as grounded.
    /// </summary>
    public const float AbyssPosition = -200;

    public bool DebugPausePhysics;
    public bool DebugDraw;
    public bool DebugLog;

	public float GlobalGravity = 600;
	public float GravityMax = 800;

    public static PPhysics getPPhysics()
    {
        GameObject globalPPhysics = GameObject.Find("PPhysics");
        if (globalPPhysics == null)
        {
            Debug.LogWarning("Unable to find PlatformPhysics (PPhysics). Created automatically.");
            globalPPhysics = new GameObject("PPhysics", typeof(PPhysics));
        }
        PPhysics physics = globalPPhysics.GetComponent<PPhysics>();
        if (!physics)
        {
            physics = globalPPhysics.AddComponent(typeof(PPhysics)) as PPhysics;
            Debug.LogWarning("Global PlatformPhysics objects has no Physics-Component on it. Created automatically");
        }

        return (physics);
    }
}
