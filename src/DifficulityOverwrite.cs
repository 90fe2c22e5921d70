/*
 * Overwrites tuning fields on enemy components on this object or its children when the game's
 * selected difficulty matches the one this component stands for. Awake compares the global option
 * with getDifficulty and disables itself on a mismatch. Otherwise it runs each Adjust step whose
 * flag is set; each step copies one inspector value into the first matching component and does
 * nothing if none is found. Subclasses such as Easy1Difficulty choose the difficulty by overriding
 * getDifficulty.
 */
using UnityEngine;

public class DifficulityOverwrite : MonoBehaviour
{
	[Header("WitchSwitchShot")]
	public bool witchSwitch;
	public float witchShotSpeed;

	[Header("InitOnValnerelBorder")]
	public bool valnerelBorder;
	public float valnerelBoardBorder;

	public bool valnerelBorderTimeOffset;
	public float valnerelBoardTimeOffset;

	[Header("PowerUpSpeedChange")]
	public bool powerUpSpeed;
	public float powerUpSpeedActiveDuration;

	[Header("GroundWalker")]
	public bool groundWalker;
	public float groundWalkerSpeedPixelPerSeconds;

	/// <summary>
	/// The base class returns None, so a plain DifficulityOverwrite only applies when the global
	/// difficulty is None.
	/// </summary>
	protected virtual GamePlayDifficulty getDifficulty()
	{
		return GamePlayDifficulty.None;
	}

	void Awake ()
	{
		if (GlobalGameOptions.getGlobalGameOptions().options.Difficulty != this.getDifficulty())
		{
			// On a mismatch no Adjust step runs, so the children keep the values set in their own
			// inspectors.
			this.enabled = false;
			return;
		}

		if (this.witchSwitch) this.AdjustWitchSwitchShot();
		if (this.valnerelBorder) this.AdjustInitOnValnerelBorder();
		// Both border steps look up the same InitOnValnerelBorder, so either flag can be set
		// without the other.
		if (this.valnerelBorderTimeOffset) this.AdjustInitOnValnerelBorderTimeOffset();
		if (this.powerUpSpeed) this.AdjustPowerUpSpeedChange();
		if (this.groundWalker) this.AdjustGroundWalker();
	}

	private void AdjustWitchSwitchShot()
	{
	    WitchSwitchShot witchShot = this.GetComponentInChildren<WitchSwitchShot>();
	    if (!witchShot) return;

	    witchShot.shootSpeed = this.witchShotSpeed;
	}

	private void AdjustInitOnValnerelBorder()
	{
		InitOnValnerelBorder borderInit = this.GetComponentInChildren<InitOnValnerelBorder>();
    	if (!borderInit) return;

    	borderInit.border = this.valnerelBoardBorder;
	}

	private void AdjustInitOnValnerelBorderTimeOffset()
	{
		InitOnValnerelBorder borderInit = this.GetComponentInChildren<InitOnValnerelBorder>();
    	if (!borderInit) return;

    	borderInit.timeOffset = this.valnerelBoardTimeOffset;
	}

	private void AdjustPowerUpSpeedChange()
	{
		PowerUpSpeedChange powerUp = this.GetComponentInChildren<PowerUpSpeedChange>();
    	if (!powerUp) return;
    	
    	powerUp.activeDuration = this.powerUpSpeedActiveDuration;
	}

	private void AdjustGroundWalker()
	{
		GroundWalker walker = this.GetComponentInChildren<GroundWalker>();
    	if (!walker) return;
    	
    	walker.speedPixelPerSeconds = this.groundWalkerSpeedPixelPerSeconds;
	}
}

public class Easy1Difficulty : DifficulityOverwrite
{
	protected override GamePlayDifficulty getDifficulty()
	{
		return GamePlayDifficulty.Easy1;
	}
}
