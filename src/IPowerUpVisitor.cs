/// <summary>
/// Double dispatch for power-ups: each BasePowerUp calls the overload for its own type.
/// </summary>
public interface IPowerUpVisitor
{
	void visitPowerUp(PowerUpFrogJump effect);
	void visitPowerUp(PowerUpSpeedChange effect);
	void visitPowerUp(PowerUpResize effect);
}
