/*
 * Drives an on-screen editor for one d-pad and six buttons, each handled by a ButtonDragger. On
 * enable it works out each control's default world position from the layout manager's fractional
 * defaults. It then restores saved positions, sides and opacity from PlayerPrefs. Callers move,
 * mirror, reset, restyle, hide or lock the controls through methods that apply the same action to
 * all seven, and ApplySettings writes the result back so the next enable reads it. The draggers
 * report contacts with one another into hasButtonOverlap.
 */
using UnityEngine;

public class AdvancedControlEditor : MonoBehaviour
{
	public const int MODERN = 0;

	public const int ARCADE = 1;

	[HideInInspector]
	public int controllerStyleIndex;

	/// <summary>
	/// Written by the collision callbacks of every ButtonDragger, so it holds whichever result was
	/// reported last. Leaving any contact clears it.
	/// </summary>
	public bool hasButtonOverlap;

	public ButtonDragger dPad;

	public ButtonDragger buttonA;

	public ButtonDragger buttonB;

	public ButtonDragger buttonC;

	public ButtonDragger buttonX;

	public ButtonDragger buttonY;

	public ButtonDragger buttonZ;

	public SpriteRenderer dPadSprite;

	public SpriteRenderer buttonASprite;

	public SpriteRenderer buttonBSprite;

	public SpriteRenderer buttonCSprite;

	public SpriteRenderer buttonXSprite;

	public SpriteRenderer buttonYSprite;

	public SpriteRenderer buttonZSprite;

	/// <summary>
	/// Looked up in the scene on enable if not assigned. It supplies the default fractions and the
	/// style sprites, and OnEnable uses it without a null check.
	/// </summary>
	public ControlLayoutManager controlLayoutManager;

	/// <summary>
	/// Set by ShowLayout to one of the PhoenixManager layout values and saved by ApplySettings.
	/// </summary>
	public int currentButtonLayout;

	private void OnEnable()
	{
		if (controlLayoutManager == null)
		{
			controlLayoutManager = FindObjectOfType<ControlLayoutManager>();
		}
		// Default positions are screen fractions. The d-pad's x counts from the left edge, every
		// button's x counts from the right edge via 1 - x, and y counts from the bottom. For
		// example, on a 1000-pixel-wide screen a default x of 0.1 puts a button at pixel 900.
		Vector3 dPadPosition = new Vector3(Screen.width * controlLayoutManager.DPAD_DEF.x, Screen.height * controlLayoutManager.DPAD_DEF.y, 0f);
		// SetOrigin only stores the point; ResetPosition later moves the control there.
		dPad.SetOrigin(Camera.main.ScreenToWorldPoint(dPadPosition));
		Vector3 buttonAPosition = new Vector3(Screen.width * (1f - controlLayoutManager.BTNA_DEF.x), Screen.height * controlLayoutManager.BTNA_DEF.y, 0f);
		buttonA.SetOrigin(Camera.main.ScreenToWorldPoint(buttonAPosition));
		Vector3 buttonBPosition = new Vector3(Screen.width * (1f - controlLayoutManager.BTNB_DEF.x), Screen.height * controlLayoutManager.BTNB_DEF.y, 0f);
		buttonB.SetOrigin(Camera.main.ScreenToWorldPoint(buttonBPosition));
		Vector3 buttonCPosition = new Vector3(Screen.width * (1f - controlLayoutManager.BTNC_DEF.x), Screen.height * controlLayoutManager.BTNC_DEF.y, 0f);
		buttonC.SetOrigin(Camera.main.ScreenToWorldPoint(buttonCPosition));
		Vector3 buttonXPosition = new Vector3(Screen.width * (1f - controlLayoutManager.BTNX_DEF.x), Screen.height * controlLayoutManager.BTNX_DEF.y, 0f);
		buttonX.SetOrigin(Camera.main.ScreenToWorldPoint(buttonXPosition));
		Vector3 buttonYPosition = new Vector3(Screen.width * (1f - controlLayoutManager.BTNY_DEF.x), Screen.height * controlLayoutManager.BTNY_DEF.y, 0f);
		buttonY.SetOrigin(Camera.main.ScreenToWorldPoint(buttonYPosition));
		Vector3 buttonZPosition = new Vector3(Screen.width * (1f - controlLayoutManager.BTNZ_DEF.x), Screen.height * controlLayoutManager.BTNZ_DEF.y, 0f);
		buttonZ.SetOrigin(Camera.main.ScreenToWorldPoint(buttonZPosition));
		// Runs after every origin is set, so the saved layout rather than the default is what
		// appears. Missing keys fall back to the same defaults.
		SetPositionFromConfig();
		// Opacity falls back to fully opaque when no value has been saved.
		UpdateOpacity(PlayerPrefs.GetFloat(GameConfigs.KEY_CONTROLLER_OPACITY, 1f));
	}

	/// <summary>
	/// Each dragger stores its own offset fractions and side under its keyName, in the form
	/// SetPositionFromConfig reads back.
	/// </summary>
	public void ApplySettings()
	{
		dPad.SavePosition();
		buttonA.SavePosition();
		buttonB.SavePosition();
		buttonC.SavePosition();
		buttonX.SavePosition();
		buttonY.SavePosition();
		buttonZ.SavePosition();
		PlayerPrefs.SetInt(GameConfigs.KEY_CONTROLLER_STYLE, controllerStyleIndex);
		PlayerPrefs.SetInt(GameConfigs.KEY_BUTTON_LAYOUT, currentButtonLayout);
	}

	/// <summary>
	/// Each control returns to the origin computed in OnEnable, switching back to its origin side
	/// first if it had been moved across.
	/// </summary>
	public void ResetButtonPosition()
	{
		dPad.ResetPosition();
		buttonA.ResetPosition();
		buttonB.ResetPosition();
		buttonC.ResetPosition();
		buttonX.ResetPosition();
		buttonY.ResetPosition();
		buttonZ.ResetPosition();
	}

	/// <summary>
	/// Mirrors every control across world x = 0 and flips its side, so the whole layout swaps
	/// hands.
	/// </summary>
	public void SwitchSide()
	{
		dPad.SwitchSide();
		buttonA.SwitchSide();
		buttonB.SwitchSide();
		buttonC.SwitchSide();
		buttonX.SwitchSide();
		buttonY.SwitchSide();
		buttonZ.SwitchSide();
	}

	/// <summary>
	/// When false, OnMouseDrag on each dragger ignores pointer movement. The per-frame clamping in
	/// Update still runs.
	/// </summary>
	public void SetDraggableStatus(bool status)
	{
		dPad.IsDraggable = status;
		buttonA.IsDraggable = status;
		buttonB.IsDraggable = status;
		buttonC.IsDraggable = status;
		buttonX.IsDraggable = status;
		buttonY.IsDraggable = status;
		buttonZ.IsDraggable = status;
	}

	/// <summary>
	/// Reads back, for each control, the side and fractional offset that ButtonDragger.SavePosition
	/// wrote. Missing offsets fall back to the manager's defaults for that control.
	/// </summary>
	public void SetPositionFromConfig()
	{
		// Any stored side other than exactly L gives RIGHT. When no side is saved, the d-pad
		// defaults to L and every button to R.
		dPad.side = ((PlayerPrefs.GetString(dPad.keyName + "_side", "L") != "L") ? ButtonDragger.Side.RIGHT : ButtonDragger.Side.LEFT);
		if (dPad.side == ButtonDragger.Side.LEFT)
		{
			dPad.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * PlayerPrefs.GetFloat(dPad.keyName + "_offset_x", controlLayoutManager.DPAD_DEF.x), Screen.height * PlayerPrefs.GetFloat(dPad.keyName + "_offset_y", controlLayoutManager.DPAD_DEF.y), 0f));
		}
		else
		{
			// Right-side offsets are stored as distance from the right edge, so 1 - x converts
			// them back. For example, a saved x of 0.2 on a 1000-pixel screen gives pixel 800.
			dPad.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * (1f - PlayerPrefs.GetFloat(dPad.keyName + "_offset_x", controlLayoutManager.DPAD_DEF.x)), Screen.height * PlayerPrefs.GetFloat(dPad.keyName + "_offset_y", controlLayoutManager.DPAD_DEF.y), 0f));
		}
		// Each button follows the same pattern as the d-pad and differs only in its default side
		// and default fractions.
		buttonA.side = ((PlayerPrefs.GetString(buttonA.keyName + "_side", "R") != "L") ? ButtonDragger.Side.RIGHT : ButtonDragger.Side.LEFT);
		if (buttonA.side == ButtonDragger.Side.LEFT)
		{
			buttonA.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * PlayerPrefs.GetFloat(buttonA.keyName + "_offset_x", controlLayoutManager.BTNA_DEF.x), Screen.height * PlayerPrefs.GetFloat(buttonA.keyName + "_offset_y", controlLayoutManager.BTNA_DEF.y), 0f));
		}
		else
		{
			buttonA.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * (1f - PlayerPrefs.GetFloat(buttonA.keyName + "_offset_x", controlLayoutManager.BTNA_DEF.x)), Screen.height * PlayerPrefs.GetFloat(buttonA.keyName + "_offset_y", controlLayoutManager.BTNA_DEF.y), 0f));
		}
		buttonB.side = ((PlayerPrefs.GetString(buttonB.keyName + "_side", "R") != "L") ? ButtonDragger.Side.RIGHT : ButtonDragger.Side.LEFT);
		if (buttonB.side == ButtonDragger.Side.LEFT)
		{
			buttonB.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * PlayerPrefs.GetFloat(buttonB.keyName + "_offset_x", controlLayoutManager.BTNB_DEF.x), Screen.height * PlayerPrefs.GetFloat(buttonB.keyName + "_offset_y", controlLayoutManager.BTNB_DEF.y), 0f));
		}
		else
		{
			buttonB.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * (1f - PlayerPrefs.GetFloat(buttonB.keyName + "_offset_x", controlLayoutManager.BTNB_DEF.x)), Screen.height * PlayerPrefs.GetFloat(buttonB.keyName + "_offset_y", controlLayoutManager.BTNB_DEF.y), 0f));
		}
		buttonC.side = ((PlayerPrefs.GetString(buttonC.keyName + "_side", "R") != "L") ? ButtonDragger.Side.RIGHT : ButtonDragger.Side.LEFT);
		if (buttonC.side == ButtonDragger.Side.LEFT)
		{
			buttonC.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * PlayerPrefs.GetFloat(buttonC.keyName + "_offset_x", controlLayoutManager.BTNC_DEF.x), Screen.height * PlayerPrefs.GetFloat(buttonC.keyName + "_offset_y", controlLayoutManager.BTNC_DEF.y), 0f));
		}
		else
		{
			buttonC.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * (1f - PlayerPrefs.GetFloat(buttonC.keyName + "_offset_x", controlLayoutManager.BTNC_DEF.x)), Screen.height * PlayerPrefs.GetFloat(buttonC.keyName + "_offset_y", controlLayoutManager.BTNC_DEF.y), 0f));
		}
		buttonX.side = ((PlayerPrefs.GetString(buttonX.keyName + "_side", "R") != "L") ? ButtonDragger.Side.RIGHT : ButtonDragger.Side.LEFT);
		if (buttonX.side == ButtonDragger.Side.LEFT)
		{
			buttonX.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * PlayerPrefs.GetFloat(buttonX.keyName + "_offset_x", controlLayoutManager.BTNX_DEF.x), Screen.height * PlayerPrefs.GetFloat(buttonX.keyName + "_offset_y", controlLayoutManager.BTNX_DEF.y), 0f));
		}
		else
		{
			buttonX.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * (1f - PlayerPrefs.GetFloat(buttonX.keyName + "_offset_x", controlLayoutManager.BTNX_DEF.x)), Screen.height * PlayerPrefs.GetFloat(buttonX.keyName + "_offset_y", controlLayoutManager.BTNX_DEF.y), 0f));
		}
		buttonY.side = ((PlayerPrefs.GetString(buttonY.keyName + "_side", "R") != "L") ? ButtonDragger.Side.RIGHT : ButtonDragger.Side.LEFT);
		if (buttonY.side == ButtonDragger.Side.LEFT)
		{
			buttonY.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * PlayerPrefs.GetFloat(buttonY.keyName + "_offset_x", controlLayoutManager.BTNY_DEF.x), Screen.height * PlayerPrefs.GetFloat(buttonY.keyName + "_offset_y", controlLayoutManager.BTNY_DEF.y), 0f));
		}
		else
		{
			buttonY.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * (1f - PlayerPrefs.GetFloat(buttonY.keyName + "_offset_x", controlLayoutManager.BTNY_DEF.x)), Screen.height * PlayerPrefs.GetFloat(buttonY.keyName + "_offset_y", controlLayoutManager.BTNY_DEF.y), 0f));
		}
		buttonZ.side = ((PlayerPrefs.GetString(buttonZ.keyName + "_side", "R") != "L") ? ButtonDragger.Side.RIGHT : ButtonDragger.Side.LEFT);
		if (buttonZ.side == ButtonDragger.Side.LEFT)
		{
			buttonZ.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * PlayerPrefs.GetFloat(buttonZ.keyName + "_offset_x", controlLayoutManager.BTNZ_DEF.x), Screen.height * PlayerPrefs.GetFloat(buttonZ.keyName + "_offset_y", controlLayoutManager.BTNZ_DEF.y), 0f));
		}
		else
		{
			buttonZ.transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * (1f - PlayerPrefs.GetFloat(buttonZ.keyName + "_offset_x", controlLayoutManager.BTNZ_DEF.x)), Screen.height * PlayerPrefs.GetFloat(buttonZ.keyName + "_offset_y", controlLayoutManager.BTNZ_DEF.y), 0f));
		}
	}

	/// <summary>
	/// The index must be valid for controllerStyles. The index field is updated even when the
	/// manager is missing, so ApplySettings would still save it.
	/// </summary>
	public void SetControllerStyle(int index)
	{
		controllerStyleIndex = index;
		if (controlLayoutManager != null)
		{
			dPadSprite.sprite = controlLayoutManager.controllerStyles[index].dPad;
			buttonASprite.sprite = controlLayoutManager.controllerStyles[index].buttonA;
			buttonBSprite.sprite = controlLayoutManager.controllerStyles[index].buttonB;
			buttonCSprite.sprite = controlLayoutManager.controllerStyles[index].buttonC;
			buttonXSprite.sprite = controlLayoutManager.controllerStyles[index].buttonX;
			buttonYSprite.sprite = controlLayoutManager.controllerStyles[index].buttonY;
			buttonZSprite.sprite = controlLayoutManager.controllerStyles[index].buttonZ;
		}
		else
		{
			PhoenixDebug.LogError("controlLayoutManager is null", "");
		}
	}

	/// <summary>
	/// Toggles the renderer found on each dragger's own game object. Positions, colliders and
	/// active state are left as they are.
	/// </summary>
	public void SetAllButtonsVisibility(bool isVisible)
	{
		dPad.gameObject.GetComponent<SpriteRenderer>().enabled = isVisible;
		buttonA.gameObject.GetComponent<SpriteRenderer>().enabled = isVisible;
		buttonB.gameObject.GetComponent<SpriteRenderer>().enabled = isVisible;
		buttonC.gameObject.GetComponent<SpriteRenderer>().enabled = isVisible;
		buttonX.gameObject.GetComponent<SpriteRenderer>().enabled = isVisible;
		buttonY.gameObject.GetComponent<SpriteRenderer>().enabled = isVisible;
		buttonZ.gameObject.GetComponent<SpriteRenderer>().enabled = isVisible;
	}

	/// <summary>
	/// Replaces each sprite's color with white at the given alpha, so any other tint is lost. Alpha
	/// runs from 0 (invisible) to 1 (opaque).
	/// </summary>
	public void UpdateOpacity(float opacity)
	{
		dPadSprite.color = new Color(1f, 1f, 1f, opacity);
		buttonASprite.color = new Color(1f, 1f, 1f, opacity);
		buttonBSprite.color = new Color(1f, 1f, 1f, opacity);
		buttonCSprite.color = new Color(1f, 1f, 1f, opacity);
		buttonXSprite.color = new Color(1f, 1f, 1f, opacity);
		buttonYSprite.color = new Color(1f, 1f, 1f, opacity);
		buttonZSprite.color = new Color(1f, 1f, 1f, opacity);
	}

	/// <summary>
	/// Any value other than the six-button layout is treated as the three-button layout and
	/// deactivates X, Y and Z. Deactivated objects stop receiving mouse and collision callbacks.
	/// </summary>
	public void ShowLayout(int layoutType)
	{
		if (layoutType == PhoenixManager.Controller_ButtonLayout_6)
		{
			currentButtonLayout = PhoenixManager.Controller_ButtonLayout_6;
			buttonX.gameObject.SetActive(true);
			buttonY.gameObject.SetActive(true);
			buttonZ.gameObject.SetActive(true);
		}
		else
		{
			buttonX.gameObject.SetActive(false);
			buttonY.gameObject.SetActive(false);
			buttonZ.gameObject.SetActive(false);
			currentButtonLayout = PhoenixManager.Controller_ButtonLayout_3;
		}
	}
}
