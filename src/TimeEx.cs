using UnityEngine;

/// <summary>
/// Game time on top of Unity's time: gameScale slows or stops the game logic (0 during the level
/// intro, 0.1 while taking screenshots) without touching Time.timeScale.
/// </summary>
public static class TimeEx {

	public static float gameScale = 1.0f;

	public static float GameDeltaTime {
		get { return Time.deltaTime * gameScale; }
	}

	public static float FixedGameDeltaTime {
		get { return Time.fixedDeltaTime * gameScale; }
	}
}
