/*
 * Forwards pointer events from a slideshow item and, on devices with touch pressure, reports
 * pressure continuously. Pointer down records the pressure helper's touch id for the pointer.
 * Update then sends the ratio of pressure to maximum pressure through onDeepTouch every frame
 * until pointer up. Pointer up raises onDeepTouchReleased with that id and clears it. Every
 * pointer event is also passed to itemClicked with its type and data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SlideShowItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public enum PointerEvent
    {
        DOWN,
        UP,
        ENTER,
        EXIT,
        CLICK,
        INFO,
    };

    public delegate void OnDeepTouchReleased(SlideShowItem sender, int pointerID);
    public delegate void OnDeepTouched(SlideShowItem sender, int pointerID, float ratio);
    public delegate void OnItemClicked(SlideShowItem sender, PointerEvent evt, PointerEventData data);

    public OnItemClicked itemClicked;
    public OnDeepTouched onDeepTouch;
    public OnDeepTouchReleased onDeepTouchReleased;

    private const bool IGNORE_SAME_DEEP_TOUCH = false;

    bool isDeepTouchRaised = false;

    /// <summary>
    /// -1 means no pointer is held. The value is TouchPressureHelper's touch id, not the
    /// EventSystem pointer id.
    /// </summary>
    int current3DTouchID = -1;

    private void Update()
    {
        if (TouchPressureHelper.Instance.touchPressureSupported)
        {
            // Pressure is reported every frame while the pointer is down, not only once, to the
            // onDeepTouch listener if there is one.
            if (this.current3DTouchID >= 0)
            {
                float ratio = TouchPressureHelper.Instance.getPressure(this.current3DTouchID) /
                    TouchPressureHelper.Instance.getMaximumPossiblePressure(this.current3DTouchID);

                this.isDeepTouchRaised = true;
                if (this.onDeepTouch != null)
                    this.onDeepTouch(this, this.current3DTouchID, ratio);
            }
        }
    }

    void OnPointerEvent(PointerEvent evt, PointerEventData data)
    {
        switch(evt)
        {
            case PointerEvent.DOWN:
                this.isDeepTouchRaised = false;
                // Converts the EventSystem pointer id into the pressure helper's touch id, which
                // Update reads.
                this.current3DTouchID = TouchPressureHelper.Instance.getTouchID(data.pointerId);
                break;

            case PointerEvent.UP:
                if (this.onDeepTouchReleased != null)
                    this.onDeepTouchReleased(this, this.current3DTouchID);
                this.current3DTouchID = -1;

                break;

            case PointerEvent.ENTER:
                break;

            case PointerEvent.CLICK:
                break;
        }

        // itemClicked runs after the pointer state is updated, for every event type, EXIT
        // included.
        if (this.itemClicked != null)
        {
            this.itemClicked(this, evt, data);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPointerEvent(PointerEvent.DOWN, eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnPointerEvent(PointerEvent.UP, eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEvent(PointerEvent.ENTER, eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerEvent(PointerEvent.EXIT, eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnPointerEvent(PointerEvent.CLICK, eventData);
    }
}
