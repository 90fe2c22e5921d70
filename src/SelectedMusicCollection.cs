/*
 * Picks the clip named after the active scene from the selected collection, or null when no
 * collection is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectedMusicCollection : ScriptableObject {

	public MusicCollection selectionCollection;

	public AudioClip GetClipForScene() {
		if (selectionCollection == null) {
			return null;
		}

		return selectionCollection.GetClipByName(SceneManager.GetActiveScene().name);
	}
}
