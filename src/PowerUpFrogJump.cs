using UnityEngine;

/// <summary>
/// Makes Valnerel jump whenever he is grounded while active. The jump goes at fixedAngle (Fixed), at
/// fixedAngle blended toward the ground normal by mixFactor (Mixed), or the physics' own way (Automatic).
/// </summary>
public class PowerUpFrogJump : BasePowerUp
{
	public enum JumpDirectionMode
	{
		Fixed,
		Mixed,
		Automatic
	}

	public float jumpPower = 2.5f;
	public JumpDirectionMode jumpMode = JumpDirectionMode.Fixed;
	// degrees
	public float fixedAngle = 60.0f;
	// 0..1
	public float mixFactor = 0.5f;

	public override void performVisit(IPowerUpVisitor visitor)
	{
		visitor.visitPowerUp(this);
	}
}
