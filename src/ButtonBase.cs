/*
 * Polls the mouse each frame to give a UI rectangle hover-enter, hover-exit and left-click events,
 * raising each through a virtual hook and a public delegate. Enter and exit fire only on the frame
 * the pointer crosses the edge.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonBase : MonoBehaviour
{
    public delegate void OnMouseOverDelegate(ButtonBase button);

    public delegate void OnMouseOutDelegate(ButtonBase button);

    public delegate void OnMouseClickDelegate(ButtonBase button);

    public OnMouseOverDelegate onMouseOverDelegate;
    public OnMouseOutDelegate onMouseOutDelegate;
    public OnMouseClickDelegate onMouseClickDelegate;

    /// <summary>
    /// True between an enter and its matching exit.
    /// </summary>
    bool isMouseOver;

    private RectTransform rectTransform;

    // Use this for initialization
    protected virtual void Start()
    {
        // A subclass overriding Start must call the base, or HandleMouse has no RectTransform to
        // test.
        rectTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        HandleMouse();
    }

    void HandleMouse()
    {
        // A null camera tests raw screen coordinates, as on a Screen Space Overlay canvas.
        var isCurrentMouseOver = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, null);
        if (!isMouseOver)
        {
            if (isCurrentMouseOver)
            {
                isMouseOver = true;
                OnMouseOver();
                if (onMouseOverDelegate != null)
                {
                    onMouseOverDelegate(this);
                }
            }
        }
        else
        {
            if (!isCurrentMouseOver)
            {
                isMouseOver = false;
                OnMouseOut();
                if (onMouseOutDelegate != null)
                {
                    onMouseOutDelegate(this);
                }
            }
        }

        // Uses this frame's hit test, so a click on the entering frame still counts.
        if (Input.GetMouseButtonDown(0) && isCurrentMouseOver)
        {
            if (onMouseClickDelegate != null)
            {
                onMouseClickDelegate(this);
            }
            OnMouseClick();
        }
    }

    public virtual void Reset()
    {
        // If the pointer is still over the rect, enter fires again next frame with no exit first.
        isMouseOver = false;
    }


    protected virtual void OnMouseOver()
    {
    }

    protected virtual void OnMouseOut()
    {
    }

    protected virtual void OnMouseClick()
    {

    }

   
}
