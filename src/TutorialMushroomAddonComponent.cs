/*
 * Holds a mushroom's start position and start time for its removal animation.
 */
using UnityEngine;

public class TutorialMushroomAddonComponent : MonoBehaviour
{
    public float startY;

    public float startX;

    public float startTime;
}
