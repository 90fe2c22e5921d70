/*
 * Each fixed step passes the Text field to SpriteText.UpdateText until it returns true, then stops
 * for good; it waits while no SpriteText is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class LetterTests : MonoBehaviour 
{
    public Text text = null;

    private bool generated = false;

    public void FixedUpdate()
    {

        if (generated)
        {
            return;
        }

        if(GetComponent<SpriteText>() == null)
        {
            return;
        }

        this.generated = GetComponent<SpriteText>().UpdateText(text);
    }

}
