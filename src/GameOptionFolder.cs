using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The option sets a level can run with and the index of the one in use. It is an asset, so the
/// selection stays when the debug switcher reloads the level.
/// </summary>
public class GameOptionFolder : ScriptableObject {
	public List<GameOptionSet> availableOptionSets = new List<GameOptionSet>();
	public int selectedGameOptionIndex;
}
