using UnityEngine;

public class OverlayGui : MonoBehaviour
{
    private float originalWidth = 640;  // define here the width of your game screen.
    private float originalHeight = 400; // define here the height of your game screen.
    public GUIStyle guiStyle;

    private ValnerelController valnerelController;
    private GameObject lifebar_front;
    private GameObject magicbar_front;

    void Start()
    {
        valnerelController = GlobalGameOptions.getGlobalGameOptions().MainCharacter.GetComponent<ValnerelController>();
        var barTransform = transform.Find("lifebar/lifebar_front");
        if (barTransform != null)
            lifebar_front = barTransform.gameObject;
        barTransform = transform.Find("magicbar/magicbar_front");
        if (barTransform != null)
            magicbar_front = barTransform.gameObject;

    }

    void FixedUpdate()
    {

        if (lifebar_front != null)
            lifebar_front.transform.localScale = new Vector3(valnerelController.life / 100f, lifebar_front.transform.localScale.y, lifebar_front.transform.localScale.z);

        if (magicbar_front != null)
            magicbar_front.transform.localScale = new Vector3(valnerelController.magic / 100, magicbar_front.transform.localScale.y, magicbar_front.transform.localScale.z);


    }

    private Vector3 scale;
    public void OnGUI()
    {
        if (!enabled) return;

        // calculate how much the original GUI size has increased:
        scale.x = Screen.width / originalWidth;
        scale.y = Screen.height / originalHeight;
        scale.z = 1;

        // set the matrix to make everything scale on subsequent GUI calls:
        Matrix4x4 oldMat = GUI.matrix;
        // Scales the fixed 640×400 layout to the screen; the old matrix is put back so other OnGUI
        // code is not affected.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);

        if (valnerelController != null)
        {
            GUI.Label(new Rect(510, 10, 200, 2), "Score: " + valnerelController.score, guiStyle);
        }
        GUI.matrix = oldMat;
    }

}
