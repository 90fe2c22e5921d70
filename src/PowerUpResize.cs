using UnityEngine;

/// <summary>
/// Scales Valnerel to newScale while active; with scaleRunSpeed his run speed scales with him.
/// </summary>
public class PowerUpResize : BasePowerUp
{
	public float newScale = 1.5f;
	public bool scaleRunSpeed;

	public override void performVisit(IPowerUpVisitor visitor)
	{
		visitor.visitPowerUp(this);
	}
}
