/*
 * Dialog for moving four on-screen touch controls. On opening, it loads each control's saved ratio
 * from InControl.TouchMapping and places the item; on closing, it reads each item's current ratio
 * and saves it under the same key. Changes are therefore stored only when OnClose runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogButtonCustomizeGG : BaseGameDialog
{
	public CustomControlItem itemDpad;
	public CustomControlItem itemBtnA;
	public CustomControlItem itemBtnB;
	public CustomControlItem itemBtnC;

	public override void OnOpen (string data)
	{
		base.OnOpen (data);
		SetBtnPositions ();
	}

	public override void OnClose (string data)
	{
		base.OnClose (data);
		saveBtnsCustomize ();
	}

	void saveBtnsCustomize ()
	{
		Vector2 ratioDpad = itemDpad.CalculateRatio ();
		Vector2 ratioBtnA = itemBtnA.CalculateRatio ();
		Vector2 ratioBtnB = itemBtnB.CalculateRatio ();
		Vector2 ratioBtnC = itemBtnC.CalculateRatio ();

		InControl.TouchMapping.SaveTouchMap (InControl.TouchMapping.TOUCH_MAP.DPAD, ratioDpad);
		InControl.TouchMapping.SaveTouchMap (InControl.TouchMapping.TOUCH_MAP.BUTTON_A, ratioBtnA);
		InControl.TouchMapping.SaveTouchMap (InControl.TouchMapping.TOUCH_MAP.BUTTON_B, ratioBtnB);
		InControl.TouchMapping.SaveTouchMap (InControl.TouchMapping.TOUCH_MAP.BUTTON_C, ratioBtnC);
	}

	void SetBtnPositions ()
	{
		Vector2 ratioDpad = InControl.TouchMapping.LoadTouchMap (InControl.TouchMapping.TOUCH_MAP.DPAD);
		Vector2 ratioBtnC = InControl.TouchMapping.LoadTouchMap (InControl.TouchMapping.TOUCH_MAP.BUTTON_C);
		Vector2 ratioBtnA = InControl.TouchMapping.LoadTouchMap (InControl.TouchMapping.TOUCH_MAP.BUTTON_A);
		Vector2 ratioBtnB = InControl.TouchMapping.LoadTouchMap (InControl.TouchMapping.TOUCH_MAP.BUTTON_B);
            
		// InitPosition also records each item's position before this call as its default ratio.
		itemDpad.InitPosition (ratioDpad);
		itemBtnA.InitPosition (ratioBtnA);
		itemBtnB.InitPosition (ratioBtnB);
		itemBtnC.InitPosition (ratioBtnC);
	}

	/// <summary>
	/// Each default is read before InitPosition runs, because that call replaces the default with
	/// the item's position before the reset.
	/// </summary>
	public void OnResetMappingBtnClick ()
	{
		Vector2 defaultDpad = itemDpad.GetDefaultRatio ();
		Vector2 defaultBtnA = itemBtnA.GetDefaultRatio ();
		Vector2 defaultBtnB = itemBtnB.GetDefaultRatio ();
		Vector2 defaultBtnC = itemBtnC.GetDefaultRatio ();

		itemDpad.InitPosition (defaultDpad);
		itemBtnA.InitPosition (defaultBtnA);
		itemBtnB.InitPosition (defaultBtnB);
		itemBtnC.InitPosition (defaultBtnC);
	}
}
