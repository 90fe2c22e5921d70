using UnityEngine;

public class ObstacleBonusAttackConfig : MonoBehaviour 
{
	/// <summary>
	/// Values only; this component does nothing at runtime.
	/// </summary>
	public float bonusMoveTime; // definition see FlyingEnemy
	public float attackTime; // definition see FlyingEnemy
	public float bonusActivationBorder = 500;
	public float bonusHeight = 100;
	public float attackDistance = 100;
	public float attackBorder = 10;

	// Use this for initialization
	void Start () 
	{
	}
}
