/*
 * Makes one control draggable inside a box on its side of the view. It saves the control's
 * position as screen fractions measured from the nearer side edge. The box is computed at Start
 * and after each side switch, and Update clamps the position back into it every frame. Contacts
 * with other objects tagged acs_button set the editor's overlap flag.
 */
using System;
using UnityEngine;

public class ButtonDragger : MonoBehaviour
{
	public enum Side
	{
		LEFT = 0,
		RIGHT = 1
	}

	public Side side;

	/// <summary>
	/// The side that ResetPosition returns the control to.
	/// </summary>
	public Side origin;

	public string keyName;

	/// <summary>
	/// Insets the drag box from the screen edges and feeds the overlap test.
	/// </summary>
	public float radius;

	public Vector3 originalPosition;

	public AdvancedControlEditor advancedControlEditor;

	public bool IsDraggable = true;

	public float XInnerLimit = 0.9f;

	public float XOutterLimit = 8.9f;

	public float YLowerLimit = -4.99f;

	public float YUpperLimit = 0.98f;

	public float allowedGap = 0.1f;

	/// <summary>
	/// Pointer positions in world space. The drag moves the control by their difference, so the
	/// offset between finger and control is kept.
	/// </summary>
	private Vector3 lastMousePosition;

	private Vector3 currentMousePosition;

	public float upperBound;

	public float lowerBound;

	public float leftBound;

	public float rightBound;

	private float x;

	private float y;

	private float otherButtonRadius;

	private void OnEnable()
	{
	}

	private void Start()
	{
		CalculateBoundaries();
	}

	private void Update()
	{
		x = Mathf.Clamp(base.transform.localPosition.x, leftBound, rightBound);
		y = Mathf.Clamp(base.transform.localPosition.y, lowerBound, upperBound);
		base.transform.localPosition = new Vector3(x, y, 0f);
	}

	private void OnMouseDown()
	{
		lastMousePosition = (currentMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition));
	}

	private void OnMouseDrag()
	{
		if (IsDraggable)
		{
			currentMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector3 delta = currentMousePosition - lastMousePosition;
			Vector3 position = base.transform.position + delta;
			position.x = Mathf.Clamp(position.x, leftBound, rightBound);
			position.y = Mathf.Clamp(position.y, lowerBound, upperBound);
			base.transform.position = position;
			lastMousePosition = currentMousePosition;
		}
	}

	private bool IsOverlapWithOtherButton(Collision2D other)
	{
		// The first other button's radius is cached here and reused for every later contact.
		if (otherButtonRadius == 0f)
		{
			otherButtonRadius = other.gameObject.GetComponent<ButtonDragger>().radius;
		}
		float radiusSum = radius + otherButtonRadius;
		float distance = Vector3.Distance(base.transform.position, other.gameObject.transform.position);
		// Counts as an overlap only when the centers are closer than 90% of the radius sum. For
		// example, radii of 1 and 1 give a threshold of 1.8, so a distance of 1.85 is no overlap.
		if (distance < radiusSum * 0.9f)
		{
			return true;
		}
		return false;
	}

	private void OnCollisionEnter2D(Collision2D other)
	{
		if (other.gameObject.tag.Equals("acs_button"))
		{
			advancedControlEditor.hasButtonOverlap = IsOverlapWithOtherButton(other);
		}
	}

	private void OnCollisionStay2D(Collision2D other)
	{
		if (other.gameObject.tag.Equals("acs_button"))
		{
			advancedControlEditor.hasButtonOverlap = IsOverlapWithOtherButton(other);
		}
	}

	private void OnCollisionExit2D(Collision2D other)
	{
		// Clears the flag on leaving any contact, whatever its tag.
		advancedControlEditor.hasButtonOverlap = false;
	}

	public void SetOrigin(Vector3 worldOrigin)
	{
		originalPosition = worldOrigin;
	}

	public void ResetPosition()
	{
		// Switching first brings the side and bounds back in line with the origin before the move.
		if (side != origin)
		{
			SwitchSide();
		}
		base.transform.localPosition = originalPosition;
	}

	public void SwitchSide()
	{
		// Mirrors across world x = 0. The bounds are recomputed afterwards because they depend on
		// the side.
		base.transform.position = new Vector3(base.transform.position.x * -1f, base.transform.position.y, base.transform.position.z);
		if (side == Side.LEFT)
		{
			side = Side.RIGHT;
		}
		else if (side == Side.RIGHT)
		{
			side = Side.LEFT;
		}
		CalculateBoundaries();
	}

	public void SavePosition()
	{
		Vector3 offSetVectorFromClosestAnchor = GetOffSetVectorFromClosestAnchor();
		PlayerPrefs.SetFloat(keyName + "_offset_x", offSetVectorFromClosestAnchor.x);
		PlayerPrefs.SetFloat(keyName + "_offset_y", offSetVectorFromClosestAnchor.y);
		PlayerPrefs.SetString(keyName + "_side", (side != Side.LEFT) ? "R" : "L");
		PhoenixDebug.LogErrorFormat(keyName + " offset: {0} | {1} | {2} = {3}", "", offSetVectorFromClosestAnchor.x, offSetVectorFromClosestAnchor.y, keyName + "_side", PlayerPrefs.GetString(keyName + "_side"));
	}

	/// <summary>
	/// For example, on the right side of a 1000-pixel screen, a screen x of 850 becomes 150 / 1000
	/// = 0.15. y always counts from the bottom.
	/// </summary>
	private Vector3 GetOffSetVectorFromClosestAnchor()
	{
		Vector3 result = default(Vector3);
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(base.transform.position);
		Vector3 screenSize = new Vector3(Screen.width, Screen.height, 0f);
		if (side == Side.LEFT)
		{
			result.x = screenPosition.x / screenSize.x;
		}
		else
		{
			screenPosition.x = screenSize.x - screenPosition.x;
			result.x = screenPosition.x / screenSize.x;
		}
		result.y = screenPosition.y / screenSize.y;
		result.z = 0f;
		return result;
	}

	public void CalculateBoundaries()
	{
		Vector3 screenOrigin = Camera.main.ScreenToWorldPoint(Vector3.zero);
		// The box spans from the bottom-left screen corner to 45% of the width and 60% of the
		// height, inset by radius. The right-side box is its x negation, which matches only when
		// the view is centered on world x = 0.
		Vector3 innerCorner = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.45f, Screen.height * 0.6f, 0f));
		if (side == Side.LEFT)
		{
			XOutterLimit = screenOrigin.x;
			XInnerLimit = innerCorner.x;
			leftBound = XOutterLimit + radius;
			rightBound = XInnerLimit - radius;
		}
		else
		{
			XOutterLimit = screenOrigin.x * -1f;
			XInnerLimit = innerCorner.x * -1f;
			leftBound = XInnerLimit + radius;
			rightBound = XOutterLimit - radius;
		}
		upperBound = innerCorner.y - radius;
		lowerBound = screenOrigin.y + radius;
	}
}
