/*
 * Shows a boolean as one of two texts in textElement. toggle flips it and sends onUiToggleButton
 * with the new state, while setState only updates the text.
 */
using UnityEngine;
using UnityEngine.UI;


/**
 * Simple Button with two states.
 * [x], [_]
 * **/
public class UIToggleButton : MonoBehaviour {

	public Text textElement;
	public bool state;
	public string checkedText = "X";
	public string uncheckedText = "_";

	public void Start() {
		showStateInText();
	}
	
	public void setState(bool newState) {
		state = newState;
		showStateInText();
	}

	private void showStateInText() {
		if (state) {
			textElement.text = checkedText;
		}
		else {
			textElement.text = uncheckedText;
		}
	}

	public void toggle() {
		state = !state;
		showStateInText();
		// DontRequireReceiver lets the message go unanswered without an error.
		gameObject.SendMessage("onUiToggleButton", state, SendMessageOptions.DontRequireReceiver);
	}
}
