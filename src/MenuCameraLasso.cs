/*
 * Lets a swipe nudge the menu camera while the MenuControl allows the background lasso.
 * TouchDetection's swipe callbacks turn the drag since the touch began into an offset, and Update
 * clamps it to -1..1 per axis and adds it to the camera axis values captured while the lasso was
 * off. After release the offset eases back to zero, which returns the camera to the captured
 * position.
 */
using UnityEngine;

public class MenuCameraLasso : MonoBehaviour, ITouchable
{

    Vector2 start;
    MenuCamera3D camera;
    MenuControl menu;
    Vector3 cameraOriginalPosition;
    bool canUseLasso;
    
    Vector3 offset;
    bool pointerDown;
    LassoInput lastInput;

    public void Start()
    {
        TouchDetection.getTouchDetection().addListener(this);
        this.menu = this.GetComponent<MenuControl>();
        this.camera = this.GetComponent<MenuCamera3D>();

    }

    public void Update()
    {
        // canUseLasso still holds last tick's result, so the base position is refreshed while the
        // lasso was off and is frozen from the tick it turns on.
        if (!canUseLasso && menu.allowBackgroundLasso()) {
            cameraOriginalPosition.Set( camera.xAxis, camera.yAxis, camera.zAxis );
        }
        if (canUseLasso)
        {
            offset.x = Mathf.Clamp01(Mathf.Abs(offset.x)) * Mathf.Sign(offset.x);
            offset.y = Mathf.Clamp01(Mathf.Abs(offset.y)) * Mathf.Sign(offset.y);
            float xMotion = (this.offset.x);
            float yMotion = (this.offset.y);
            this.camera.xAxis = cameraOriginalPosition.x + xMotion * 0.5f;
            // y moves far less than x per unit of offset: a full offset of 1 shifts xAxis by 0.5
            // but yAxis by only 0.025.
            this.camera.yAxis = cameraOriginalPosition.y + yMotion * 0.025f;
            // offset.z is only read in this class, so zAxis stays at its captured value.
            this.camera.zAxis = cameraOriginalPosition.z + offset.z;

            if (!pointerDown)
            {
                offset.x = UtilMath.SmoothValue(offset.x, 0.0f, 0.03f);
                offset.y = UtilMath.SmoothValue(offset.y, 0.0f, 0.03f);
            }
        }
        // Read after the update, so the next tick can detect the off-to-on change checked above.
        canUseLasso = this.menu.allowBackgroundLasso();
    }

    public TouchCapture onTouchSwipeStart(Vector2 worldInputPosition)
    {
        if (!canUseLasso)
        {
            return TouchCapture.None;
        }

        lastInput.mouseDownPosition = Input.mousePosition;
        // Each swipe builds on the offset left by the previous one instead of resetting it.
        lastInput.offsetDownPosition = offset;
        this.start = Input.mousePosition;
        return TouchCapture.None;
    }

    public void onTouchSwipeUpdate(Vector2 worldInputPosition)
    {
        if (!canUseLasso)
        {
            return;
        }
        pointerDown = true;
        Vector2 current = (Vector2)Input.mousePosition;
        Vector2 drag = current - this.start;
        float absDragX = Mathf.Abs(drag.x);
        float absDragY = Mathf.Abs(drag.y);
        const float maxOffset = 1.0f;

        if (absDragX > 0)
        {
            // Drag is measured as a fraction of screen width and eased; a drag to the left gives a
            // positive offset, which raises xAxis.
            float mappedX = Interpolate.EaseOutSine(0, maxOffset, absDragX/Screen.width, 1);
            this.offset.x = lastInput.offsetDownPosition.x + mappedX * Mathf.Sign(-drag.x);
        }
        if (absDragY > 0)
        {
            float mappedY = absDragY / Screen.height;
            this.offset.y = lastInput.offsetDownPosition.y + mappedY * Mathf.Sign(-drag.y);
        }
    }

    public void onTouchSwipeEnd(Vector2 worldInputPosition)
    {
        if (!canUseLasso)
        {
            // A release while the lasso is off still ends the drag, so the offset springs back once
            // the lasso is allowed again.
            pointerDown = false;
            return;
        }
        pointerDown = false;
    }


    #region unused
    public void onTouchStart(Vector2 worldInputPosition)
    {

    }
    public TouchCapture onTouchTap(Vector2 worldInputPosition)
    {
        return TouchCapture.None;
    }

    public void onTouchUpdate(Vector2 worldInputPosition)
    {

    }
    public void onTouchEnd(Vector2 worldInputPosition)
    {

    }
    #endregion


    #region accessors
    public int getTouchPriority()
    {
        return 0;
    }
    #endregion
}
