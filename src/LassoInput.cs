using UnityEngine;

/// <summary>
/// Where a drag of the menu camera started: the mouse position and the offset at touch-down.
/// </summary>
public struct LassoInput
{
	public Vector3 mouseDownPosition;
	public Vector3 offsetDownPosition;
}
