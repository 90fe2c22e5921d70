/*
 * Gathers every object carrying WitchSwitchShot or WitchSwitchHide into a list sorted by ascending
 * x. As this object's x reaches each one in turn, it sends onSwitchFire or onSwitchHide, with the
 * component, to its own GameObject through SendMessage. At most one switch fires per frame, so
 * switches passed together fire on consecutive frames. With ignoreSwitchesOnStartup set, the list
 * stays empty until updateSwitchBorders is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class WitchSwitchObserver : MonoBehaviour {

    public bool ignoreSwitchesOnStartup;

    private List<GameObject> switches = new List<GameObject>();



    private GameObject currentSwitch = null;
    private int nextIndex = 0;

    // Use this for initialization
    void Start () {
        if (!ignoreSwitchesOnStartup)
        {
            // Switches found here are only those active at Start, since FindObjectsOfType skips
            // inactive objects.
            updateSwitchBorders();
        }
    }

    void appendSwitch(GameObject g)
    {
        // An object holding both switch components is found twice but listed once.
        if (!switches.Contains(g))
        {
            switches.Add(g);
        }
    }
	
	// Update is called once per frame
	void Update () {
	    if (nextIndex >= 0 && nextIndex < switches.Count)
        {
            if (CSTransform.GetX(transform) >= CSTransform.GetX(switches[nextIndex].transform))
            {
                //switch on
                sendSwitch(switches[nextIndex++]);


            }
                
        }
               
    }

    public void updateSwitchBorders()
    {
        // nextIndex is not reset, so after a rebuild the walk resumes at the same position in the
        // new list.
        switches.Clear();
        searchSwitches();
        switches.Sort((a, b) =>
        {
            return CSTransform.GetX(a.transform).CompareTo(CSTransform.GetX(b.transform));
        });
    }

    void searchSwitches()
    {
        var found = FindObjectsOfType<WitchSwitchShot>();
        for (int i = 0; i < found.Length; i++)
        {
            appendSwitch(found[i].gameObject);
        }

        var hides = FindObjectsOfType<WitchSwitchHide>();
        for (int i = 0; i < hides.Length; i++)
        {
            appendSwitch(hides[i].gameObject);
        }
    }

    void sendSwitch(GameObject go)
    {
        // An object carrying both components sends both messages, fire before hide.
        if (go.GetComponent<WitchSwitchShot>())
        {
            SendMessage("onSwitchFire", go.GetComponent<WitchSwitchShot>());
        }
        if (go.GetComponent<WitchSwitchHide>())
        {
            SendMessage("onSwitchHide", go.GetComponent<WitchSwitchHide>());
        }
    }

    public List<GameObject> Switches
    {
        get
        {
            // Returns the live list itself; changes to it affect the walk.
            return switches;
        }
    }
}
