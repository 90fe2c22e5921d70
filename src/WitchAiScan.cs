/// <summary>
/// Result of one vertical scan ray of the witch: how deep geometry reaches into the ray (deltaY),
/// the same as a part of the ray length from 0 to 1 (intrusionFactor), and the y of the deepest hit.
/// </summary>
public struct WitchAiScan {
	public float deltaY;
	public float intrusionFactor;
	public float refHitPoint;
}
