/*
 * Singleton over Unity's touch input for queries by finger id. Each query scans the current
 * touches for a matching fingerId and falls back when none is found: -1, false or 1.0.
 * touch3DVibrate only writes a log line.
 */
using UnityEngine;
using InControl;

public class TouchPressureHelper : SingletonMonoBehavior<TouchPressureHelper, MonoBehaviour>
{
    private bool fake3DTouch;
	public float currentPressure;
	/// <summary>
	/// PEEK is the default argument of touch3DVibrate, which ignores its value.
	/// </summary>
	public const int PEEK = 1001;
	public const int POP = 1002;
	
	public float deltaPressurePerSecond = 2f;
	public float maximumPossiblePressure= 2f;


    public static void touch3DVibrate(int value = PEEK)
    {
		PhoenixDebug.Log("DEVICE VIBRATE");
    }

    /// <summary>
    /// Reads the platform flag directly; the setter is empty, so assignments do nothing.
    /// </summary>
    public bool touchPressureSupported
    {
        get
        {
			return Input.touchPressureSupported;
        }
		internal set {}
    }

    /// <summary>
    /// Returns the given id itself, not the loop index, when a touch with that fingerId exists this
    /// frame.
    /// </summary>
    public int getTouchID(int pointerID)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            	Touch currentTouch = Input.GetTouch(i);
				if(currentTouch.fingerId == pointerID)
				{
					return pointerID;
				}
        }
        return -1;
    }

    public bool isPressed(int pointerID)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
			Touch currentTouch = Input.GetTouch(i);
			if (currentTouch.fingerId == pointerID)
            {
                // Only Ended counts as released; every other phase, including Canceled, counts as
                // pressed.
                return currentTouch.phase != TouchPhase.Ended;
            }
        }
        return false;
    }

    public float getPressure(int pointerID)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
			Touch currentTouch = Input.GetTouch(i);
			if (currentTouch.fingerId == pointerID)
            {
                return currentTouch.pressure;
            }
        }
        // Without a matching touch it returns 1.0, not 0.
        return 1.0f;
    }

    public float getMaximumPossiblePressure(int pointerID)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch currentTouch = Input.GetTouch(i);
            if (currentTouch.fingerId == pointerID)
            {
                return currentTouch.maximumPossiblePressure;
            }
        }
        return 1.0f;
    }

    void Update()
    {
	}
}
