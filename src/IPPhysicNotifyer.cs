using UnityEngine;

/// <summary>
/// Told by the sibling PPhysicBody about every ray hit and about falling into the abyss.
/// </summary>
public interface IPPhysicNotifyer
{
	bool onPPhysicCollision(GameObject source, Collider2D other);
	void onPPhysicAbyss(GameObject source);
}
