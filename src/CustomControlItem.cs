/*
 * Lets a touch control be dragged inside a canvas and converts its position to and from ratios of
 * the canvas size. Vertical ratios count from the bottom edge, and horizontal ones count from the
 * left or the right edge according to anchored, so InitPosition and CalculateRatio undo each
 * other. Each InitPosition call first records the current position as defaultRatio, which
 * GetDefaultRatio returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomControlItem : MonoBehaviour,IDragHandler {

	public enum ItemAnchor
	{
		BottomLeft,
		BottomRight
	}

	public ItemAnchor anchored;
	public RectTransform panelRectTransform;
	public RectTransform canvasRectTransform;
	Image btnImage;
	Vector2 imageSize;
	Vector2 defaultRatio = Vector2.zero;

	// Use this for initialization
	void Start () {
		btnImage = this.GetComponent<Image> ();
		imageSize = new Vector2(btnImage.rectTransform.rect.width,btnImage.rectTransform.rect.height);
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Example with an 800x600 canvas, BottomRight, ratio (0.1, 0.2): localPosY 120 gives newY
	/// -180; localPosX 80 gives newX 400 - 80 = 320, which is 80 units in from the right edge.
	/// </summary>
	public void InitPosition(Vector2 ratio){
		defaultRatio = CalculateRatio ();

		// A (+infinity, +infinity) pair means there is no position to apply, so the item stays
		// put; defaultRatio has already been updated.
		if(ratio.x == float.PositiveInfinity && ratio.y == float.PositiveInfinity)
		{
			return;
		}

		float localPosY = ratio.y * canvasRectTransform.rect.height;
		float localPosX =  ratio.x * canvasRectTransform.rect.width ;

		float newY = localPosY - canvasRectTransform.rect.height/2;
		float newX = 0;

		if (anchored == ItemAnchor.BottomLeft) {
			newX = localPosX - canvasRectTransform.rect.width/2;
		} else {
			newX = canvasRectTransform.rect.width/2 - localPosX;
		}

		panelRectTransform.localPosition = new Vector3 (newX, newY, panelRectTransform.localPosition.z);



	}

	public void OnDrag (PointerEventData data)
	{
		if (panelRectTransform == null)
		{
			return;
		}
		// Corners 0 and 2 are bottom-left and top-right, so clamping keeps the pointer, and with
		// it the control, inside the canvas.
		Vector2 pos = ClampToWindow (data);
		Vector2 localPoint;
		// The control moves only when the point converts into the canvas plane.
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle (canvasRectTransform, pos, data.pressEventCamera, out localPoint))
		{
			panelRectTransform.localPosition = localPoint;
		}
	}

	Vector2 ClampToWindow (PointerEventData data)
	{
		Vector2 rawPointerPosition = data.position;

		Vector3[] canvasCorners = new Vector3[4];
		canvasRectTransform.GetWorldCorners (canvasCorners);

		float clampedX = Mathf.Clamp( rawPointerPosition.x, canvasCorners[0].x, canvasCorners[2].x);
		float clampedY = Mathf.Clamp( rawPointerPosition.y, canvasCorners[0].y, canvasCorners[2].y);

		Vector2 newPointerPosition = new Vector2(clampedX,clampedY);
		
		return newPointerPosition;
	}


	/// <summary>
	/// This is the inverse of InitPosition: a control at the canvas centre gives (0.5, 0.5).
	/// </summary>
	public Vector2 CalculateRatio(){

		float offsetY = panelRectTransform.localPosition.y + canvasRectTransform.rect.height/2;
		float ratioY = offsetY/canvasRectTransform.rect.height;
        

		float ratioX = 0;
		if (anchored == ItemAnchor.BottomLeft) {
			var offsetX = panelRectTransform.localPosition.x + canvasRectTransform.rect.width/2;
			ratioX = offsetX/canvasRectTransform.rect.width;
		}
		else {
			var offsetX = canvasRectTransform.rect.width/2 - panelRectTransform.localPosition.x;
			ratioX = offsetX/canvasRectTransform.rect.width;
		}
		return new Vector2 (ratioX, ratioY);
	}

	public Vector2 GetDefaultRatio(){
		return defaultRatio;
	}
}
