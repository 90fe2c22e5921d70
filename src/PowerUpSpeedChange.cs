using UnityEngine;

/// <summary>
/// Multiplies Valnerel's run speed by speedFactor while active, with eased ramps in and out.
/// </summary>
public class PowerUpSpeedChange : BasePowerUp
{
	public float speedFactor = 1.5f;

	public override void performVisit(IPowerUpVisitor visitor)
	{
		visitor.visitPowerUp(this);
	}
}
