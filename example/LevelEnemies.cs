// The enemy of a level scene, as the scene would hold it with its inspector fields (blank placeholder art): the chasing
// witch with her spawner; the level builder calls it after it has made the ground, Valnerel and the camera. Prefabs, for
// every scene builder, are objects under an inactive holder, so they run nothing until instantiated.
using UnityEngine;

public static class LevelEnemies
{
    static GameObject prefabs;

    // An object that only serves as a prefab: active itself, but under the scene's inactive "Prefabs" holder.
    public static GameObject Prefab(string name, params System.Type[] components)
    {
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(prefabs.transform, false);
        return go;
    }

    // The chasing witch "Witch" at height y: she follows once the level's physics start (OnGlobalLevelPhysicsStarts),
    // held off-screen until Valnerel passes spawnX plus showAfterSeconds; she avoids the layers in scanMask. When he dies
    // she carries a caught Valnerel off.
    public static WitchAi Witch(float y, float spawnX, LayerMask scanMask, float showAfterSeconds = 3)
    {
        GameObject go = new GameObject("Witch", typeof(Animator), typeof(SkeletonAnimator), typeof(SpriteRenderer));
        go.transform.position = new Vector3(0, y, 0);
        WitchAi witch = go.AddComponent<WitchAi>();
        witch.scanTop = scanMask;
        witch.scanBottom = scanMask;
        witch.valnerelCaughtPrefab = Prefab("ValnerelCaught", typeof(SpriteRenderer));
        go.AddComponent<WitchSwitchObserver>();

        GameObject spawner = new GameObject("WitchSpawner");
        spawner.transform.position = new Vector3(spawnX, y, 0);
        spawner.AddComponent<WitchSpawner>().showWitchAfterSeconds = showAfterSeconds;
        return witch;
    }
}
