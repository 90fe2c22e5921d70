/// <summary>
/// Facing and turning of an animated enemy, found with UtilValnerel.findEnemyAnimation.
/// </summary>
public interface IEnemyAnimation {
	void setLeft();
	void setRight();
	void turn();
}
