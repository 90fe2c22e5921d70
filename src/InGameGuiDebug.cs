/*
 * Lists every available game option set as a button under scrollContent and marks the selected one
 * red. Clicking a button selects its set, then resumes the level from pause and retries it.
 * OnCloseClick swaps the debug screen back for the pause screen through the InGameGui context.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameGuiDebug : MonoBehaviour
{
    public GameObject scrollContent;
    public GameObject buttonPrefab;
    [HideInInspector]
    public InGameGui context;
    System.Collections.Generic.Dictionary<GameObject, int>
        mapIndex = new System.Collections.Generic.Dictionary<GameObject, int>();
    public void Start()
    {
        int index=0;
        int selectedIndex          = GlobalGameOptions.getGlobalGameOptions().gameOptionFolder.selectedGameOptionIndex;
        foreach (GameOptionSet optionSet in GlobalGameOptions.getGlobalGameOptions().gameOptionFolder.availableOptionSets)
        {
            GameObject button       = (GameObject) Object.Instantiate(buttonPrefab);
            button.GetComponentInChildren<Text>().text   = optionSet.name;
            // The lambda captures button, which is declared inside the loop, so each button passes its
            // own object.
            button                    .GetComponentInChildren<Button>().onClick.AddListener(() => onButtonSetGameOptionsAndReloadClick(button));
            mapIndex[button]            = index;
            if (selectedIndex == index)
            {
                button.GetComponentInChildren<Image>().color = new Color(1, 0, 0);
            }
            // Buttons are parented in list order, so their child order follows the option set
            // indices.
            button.transform.SetParent(scrollContent.transform);
            index++;
        }
    }
    public void Update()
    {

    }

    public void OnCloseClick()
    {
        context.debugScreen.gameObject.SetActive(false);
        context.pauseScreen.gameObject.SetActive(true);
    }

    public void onButtonSetGameOptionsAndReloadClick(GameObject go)
    {
        // Objects that Start did not create are ignored.
        if (mapIndex.ContainsKey(go))
        {
            GlobalGameOptions.getGlobalGameOptions().gameOptionFolder.selectedGameOptionIndex = mapIndex[go];
            GlobalGameOptions.getGlobalGameOptions().levelCore.resumeGameAfterPause();
            GlobalGameOptions.getGlobalGameOptions().levelCore.retryLevelFromPause();
        }
    }
}
