/// <summary>
/// Difficulty of an option set. A DifficulityOverwrite in a level applies its values only when
/// its difficulty is the current set's.
/// </summary>
public enum GamePlayDifficulty {
	None,
	Easy1
}
