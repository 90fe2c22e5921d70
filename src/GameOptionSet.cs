using UnityEngine;

/// <summary>
/// A named gameplay tuning preset. Lengths, distances and speeds are in world units (pixels),
/// magic in points from 0 to 100. The defaults are a plain playable set: unlimited paths that
/// cost magic by length, magic recovering while no line is drawn.
/// </summary>
public class GameOptionSet : ScriptableObject {
	
	public GamePlayDifficulty Difficulty = GamePlayDifficulty.None;
	
	[Header("Camera")]
	public float CameraDistanceFactor = 0.5f;
	public float CameraFollowSmoothness = 0.1f;
	
	[Header("Magic")]
	public bool ConsumesMagic = true;
	public bool LimitMagicPaths = false;
	public int MagicAllowNumPaths = 0;
	public float MagicCostsPerDrawlength = 0.05f;
	public float MagicCostsPerSecond = 0;
	public float MagicFlowSpeed = 0;
	public float MagicMaxLength = 1500;
	public float MagicMinMagic = 10;
	public float MagicRecoverPerSecond = 20;
	
	[Header("Valnerel")]
	public float ValnerelRunSpeed = 300;
	public float ValnerelScale = 1;
	public bool ValnerelTryClimb = true;
	public float ValnerelStopDetectionSmoothness = 0.1f;
	public bool ValnerelStopRunningWhenSlow = true;
	public bool ValnerelDiesWhenSlow = false;
	public bool ValnerelJumpsWhenSlow = false;
	public bool ValnerelJumpsWhenTap = true;
	public float ValnerelTapDistance = 100;
	public Vector2 ValnerelJumpsDirectionAndPower = new Vector2(200, 600);
	public bool ValnerelAutoJumpXDirection = false;
	public bool ValnerelSoundScream = true;
	public bool ValnerelSoundStuckOhNo = true;
	
	[Header("Witch")]
	public bool WitchCanFire = true;
	public float WitchScale = 1;
	public float WitchScreenDistanceToValnerel = 0.3f;
	public float WitchShotSpeedFactor = 1;
	
	[Header("Other")]
	public bool DisableScreenshot = false;
}
