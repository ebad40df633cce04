/*
 * Places and skins the InControl touch D-pad and buttons from saved PlayerPrefs values. OnEnable
 * finds the UI camera in the play scene and picks aspect-dependent default offsets into the public
 * *_DEF vectors. ApplyControllerLayout recomputes those defaults and reads each positioned
 * control's saved offset fraction and side, falling back to the defaults. It converts them to
 * pixel offsets from a bottom-left or bottom-right anchor, picks the 3- or 6-button layout, sets
 * sprites from the controllerStyles entry for the saved style, and applies the saved opacity.
 * PrintOffsetByScreenPercent logs the current positions in the same fraction convention the
 * defaults use.
 */
using System;
using UnityEngine;
using MyClasses;
using InControl;

/// <summary>
/// ApplyControllerLayout reads dPad, btnA to btnZ, buttonStart and controllerStyles directly, so
/// all of them must be assigned before it runs.
/// </summary>
public class ControlLayoutManager : MonoBehaviour
{

    /// <summary>
    /// One sprite set per controller style; its index in controllerStyles is the style number saved
    /// under KEY_CONTROLLER_STYLE. The eight direction sprites fill the ring's BusySprites slots 0
    /// to 7, clockwise starting from up.
    /// </summary>
    [Serializable]
    public class ControllerStyle
    {
        public Sprite dPad;
        public Sprite dPad_Up;
        public Sprite dPad_Down;
        public Sprite dPad_Left;
        public Sprite dPad_Right;
        public Sprite dPad_Up_Left;
        public Sprite dPad_Up_Right;
        public Sprite dPad_Down_Left;
        public Sprite dPad_Down_Right;
        /// <summary>
        /// Each button has a resting sprite and a _Pressed sprite, which become the control's
        /// IdleSprite and BusySprite.
        /// </summary>
        public Sprite buttonA;
        public Sprite buttonA_Pressed;
        public Sprite buttonB;
        public Sprite buttonB_Pressed;
        public Sprite buttonC;
        public Sprite buttonC_Pressed;
        public Sprite buttonX;
        public Sprite buttonX_Pressed;
        public Sprite buttonY;
        public Sprite buttonY_Pressed;
        public Sprite buttonZ;
        public Sprite buttonZ_Pressed;
        public Sprite buttonStart;
        public Sprite buttonStart_Pressed;
    }

    #region Members
    /// <summary>
    /// The touch camera.
    /// </summary>
    public Camera touchCamera;

    /// <summary>
    /// The touch stick controller (D-Pad).
    /// </summary>
    public TouchStickControl dPad;

    /// <summary>
    /// The button a.
    /// </summary>
    public TouchButtonControl btnA;

    /// <summary>
    /// The button b.
    /// </summary>
    public TouchButtonControl btnB;

    /// <summary>
    /// The button c.
    /// </summary>
    public TouchButtonControl btnC;

    /// <summary>
    /// The button x.
    /// </summary>
    public TouchButtonControl btnX;

    /// <summary>
    /// The button y.
    /// </summary>
    public TouchButtonControl btnY;

    /// <summary>
    /// The button z.
    /// </summary>
    public TouchButtonControl btnZ;

    /// <summary>
    /// The button start.
    /// </summary>
    public TouchButtonControl buttonStart;

    /// <summary>
    /// The controller style sprites.
    /// </summary>
    public ControllerStyle[] controllerStyles;

    /// <summary>
    /// Used as both the idle and busy knob sprite when the modern style (1) is selected.
    /// </summary>
    public Sprite stickKnob;

    /// <summary>
    /// Used as both the idle and busy ring sprite in the modern style, in place of the style's
    /// D-pad sprite.
    /// </summary>
    public Sprite stickRing;
    #endregion //Members

    #region Constants
    // KEY to save control layout settings
    private const string key_dpad = "dpad";
    /// <summary>
    /// Each key is a prefix; "_offset_x", "_offset_y" and "_side" are appended to build the
    /// PlayerPrefs keys, so btn_a is stored under "btn_a_offset_x", "btn_a_offset_y" and
    /// "btn_a_side".
    /// </summary>
    private const string key_btn_a = "btn_a";
    private const string key_btn_b = "btn_b";
    private const string key_btn_c = "btn_c";
    private const string key_btn_x = "btn_x";
    private const string key_btn_y = "btn_y";
    private const string key_btn_z = "btn_z";

    private const int _LEFT = 0;
    private const int _RIGHT = 1;


    /// <summary>
    /// Defaults as fractions of the screen: x is the distance from the anchored side as a share of
    /// width, y the distance from the bottom as a share of height. SelectDefaultParameters
    /// overwrites these before ApplyControllerLayout reads them, so inspector values do not reach
    /// the layout.
    /// </summary>
    public Vector2 DPAD_DEF = new Vector2(0.1409224f, 0.1879883f);
    public Vector2 BTNA_DEF = new Vector2(0.3194363f, 0.100293f);
    public Vector2 BTNB_DEF = new Vector2(0.1879027f, 0.1628906f);
    public Vector2 BTNC_DEF = new Vector2(0.0563689f, 0.2255859f);
    public Vector2 BTNX_DEF = new Vector2(0.2399124f, 0.2860352f);
    public Vector2 BTNY_DEF = new Vector2(0.1411179f, 0.3487304f);
    public Vector2 BTNZ_DEF = new Vector2(0.04233704f, 0.4114258f);

    //fixed values by auto-calculation: 4:3
    private const float DPAD_DEFAULT_X_4_3 = 0.1409224f;
    /// <summary>
    /// Chosen only when the aspect ratio is within 0.01 of 4:3.
    /// </summary>
    private const float DPAD_DEFAULT_Y_4_3 = 0.1879883f;
    private const float BTNA_DEFAULT_X_4_3 = 0.3194363f;
    private const float BTNA_DEFAULT_Y_4_3 = 0.100293f;
    private const float BTNB_DEFAULT_X_4_3 = 0.1879027f;
    private const float BTNB_DEFAULT_Y_4_3 = 0.1628906f;
    private const float BTNC_DEFAULT_X_4_3 = 0.0563689f;
    private const float BTNC_DEFAULT_Y_4_3 = 0.2255859f;
    private const float BTNX_DEFAULT_X_4_3 = 0.3194363f;
    private const float BTNX_DEFAULT_Y_4_3 = 0.2857422f;
    private const float BTNY_DEFAULT_X_4_3 = 0.1879027f;
    private const float BTNY_DEFAULT_Y_4_3 = 0.3484875f;
    private const float BTNZ_DEFAULT_X_4_3 = 0.0563689f;
    private const float BTNZ_DEFAULT_Y_4_3 = 0.4111328f;

    // 16:9
    private const float DPAD_DEFAULT_X_16_9 = 0.1058380f;
    /// <summary>
    /// Chosen for every other aspect ratio, including 16:10 (1.6) and wider screens.
    /// </summary>
    private const float DPAD_DEFAULT_Y_16_9 = 0.1881836f;
    private const float BTNA_DEFAULT_X_16_9 = 0.2399125f;
    private const float BTNA_DEFAULT_Y_16_9 = 0.1003906f;
    private const float BTNB_DEFAULT_X_16_9 = 0.1411179f;
    private const float BTNB_DEFAULT_Y_16_9 = 0.1630859f;
    private const float BTNC_DEFAULT_X_16_9 = 0.0423370400f;
    private const float BTNC_DEFAULT_Y_16_9 = 0.2257812f;
    private const float BTNX_DEFAULT_X_16_9 = 0.2399124f;
    private const float BTNX_DEFAULT_Y_16_9 = 0.2860352f;
    private const float BTNY_DEFAULT_X_16_9 = 0.1411179f;
    private const float BTNY_DEFAULT_Y_16_9 = 0.3487304f;
    private const float BTNZ_DEFAULT_X_16_9 = 0.0423370400f;
    private const float BTNZ_DEFAULT_Y_16_9 = 0.4114258f;

    #endregion

    #region MonoBehaviour Methods

    /// <summary>
    /// Called when enabled.
    /// </summary>
    private void OnEnable()
    {
        // Defaults are recomputed on every enable so they follow the current screen aspect.
        Initialize();
        SelectDefaultParameters();
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    private void Initialize()
    {
        // Control can be adjusted only in PlayGameScene
        if (FindObjectOfType<PlayGameScene>())
        {
            // GameObject.Find matches by name and only returns active objects; outside the play
            // scene, or if none is found, touchCamera keeps its inspector value.
            GameObject uiCamera = GameObject.Find("UICamera");
            if (uiCamera != null)
            {
                touchCamera = uiCamera.GetComponent<Camera>();
            }
        }
    }

    /// <summary>
    /// Selects the default joystick and button parameters.
    /// </summary>
    private void SelectDefaultParameters()
    {
        // Both operands are cast so the division is done in floating point; integer division would
        // give 1024 / 768 = 1 instead of 1.333.
        float aspect = (float)Screen.width / (float)Screen.height;

        // Example: 1024x768 gives 1.3333, a difference of 0, so the 4:3 set is used.
        if (Mathf.Abs(aspect - (4.0f / 3.0f)) <= 0.01f)
        {
            DPAD_DEF.x = DPAD_DEFAULT_X_4_3;
            DPAD_DEF.y = DPAD_DEFAULT_Y_4_3;
            BTNA_DEF.x = BTNA_DEFAULT_X_4_3;
            BTNA_DEF.y = BTNA_DEFAULT_Y_4_3;
            BTNB_DEF.x = BTNB_DEFAULT_X_4_3;
            BTNB_DEF.y = BTNB_DEFAULT_Y_4_3;
            BTNC_DEF.x = BTNC_DEFAULT_X_4_3;
            BTNC_DEF.y = BTNC_DEFAULT_Y_4_3;
            BTNX_DEF.x = BTNX_DEFAULT_X_4_3;
            BTNX_DEF.y = BTNX_DEFAULT_Y_4_3;
            BTNY_DEF.x = BTNY_DEFAULT_X_4_3;
            BTNY_DEF.y = BTNY_DEFAULT_Y_4_3;
            BTNZ_DEF.x = BTNZ_DEFAULT_X_4_3;
            BTNZ_DEF.y = BTNZ_DEFAULT_Y_4_3;
        }
        else
        {
            // Example: 1920x1080 gives 1.778, far from 1.333, so this 16:9 set is used.
            DPAD_DEF.x = DPAD_DEFAULT_X_16_9;
            DPAD_DEF.y = DPAD_DEFAULT_Y_16_9;
            BTNA_DEF.x = BTNA_DEFAULT_X_16_9;
            BTNA_DEF.y = BTNA_DEFAULT_Y_16_9;
            BTNB_DEF.x = BTNB_DEFAULT_X_16_9;
            BTNB_DEF.y = BTNB_DEFAULT_Y_16_9;
            BTNC_DEF.x = BTNC_DEFAULT_X_16_9;
            BTNC_DEF.y = BTNC_DEFAULT_Y_16_9;
            BTNX_DEF.x = BTNX_DEFAULT_X_16_9;
            BTNX_DEF.y = BTNX_DEFAULT_Y_16_9;
            BTNY_DEF.x = BTNY_DEFAULT_X_16_9;
            BTNY_DEF.y = BTNY_DEFAULT_Y_16_9;
            BTNZ_DEF.x = BTNZ_DEFAULT_X_16_9;
            BTNZ_DEF.y = BTNZ_DEFAULT_Y_16_9;
        }

    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        
    }

    #endregion

    #region Methods
    /// <summary>
    /// Prints the offset by screen percent. This is used to determine what is the default value.
    /// </summary>
    public void PrintOffsetByScreenPercent()
    {
        // Positions are projected through Camera.main from each control's localPosition. X is
        // divided by width for the left-anchored D-pad and subtracted from 1 for the buttons,
        // giving the distance from the right edge, which is the same convention as the *_DEF
        // values.
        Vector3 dpad_pos = Camera.main.WorldToScreenPoint(dPad.transform.localPosition);
        Vector3 btnA_pos = Camera.main.WorldToScreenPoint(btnA.transform.localPosition);
        Vector3 btnB_pos = Camera.main.WorldToScreenPoint(btnB.transform.localPosition);
        Vector3 btnC_pos = Camera.main.WorldToScreenPoint(btnC.transform.localPosition);
        Vector3 btnX_pos = Camera.main.WorldToScreenPoint(btnX.transform.localPosition);
        Vector3 btnY_pos = Camera.main.WorldToScreenPoint(btnY.transform.localPosition);
        Vector3 btnZ_pos = Camera.main.WorldToScreenPoint(btnZ.transform.localPosition);

        // Logged at error level, presumably so the values show in builds that filter lower levels;
        // copy them into the default constants.
        PhoenixDebug.LogErrorFormat("dPad Percentage: {0} | {1}", dpad_pos.x / Screen.width, dpad_pos.y / Screen.height);
        PhoenixDebug.LogErrorFormat("btnA Percentage: {0} | {1}", (1.00f - btnA_pos.x / Screen.width), btnA_pos.y / Screen.height);
        PhoenixDebug.LogErrorFormat("btnB Percentage: {0} | {1}", (1.00f - btnB_pos.x / Screen.width), btnB_pos.y / Screen.height);
        PhoenixDebug.LogErrorFormat("btnC Percentage: {0} | {1}", (1.00f - btnC_pos.x / Screen.width), btnC_pos.y / Screen.height);
        PhoenixDebug.LogErrorFormat("btnX Percentage: {0} | {1}", (1.00f - btnX_pos.x / Screen.width), btnX_pos.y / Screen.height);
        PhoenixDebug.LogErrorFormat("btnY Percentage: {0} | {1}", (1.00f - btnY_pos.x / Screen.width), btnY_pos.y / Screen.height);
        PhoenixDebug.LogErrorFormat("btnZ Percentage: {0} | {1}", (1.00f - btnZ_pos.x / Screen.width), btnZ_pos.y / Screen.height);
    }

    /// <summary>
    /// Applies the controller layout.
    /// </summary>
    public void ApplyControllerLayout()
    {
        // Check if 3 or 6 button layout
        int buttonLayout = PlayerPrefs.GetInt(GameConfigs.KEY_BUTTON_LAYOUT, PhoenixManager.Controller_ButtonLayout_3);

        // The layout value defaults to the 3-button constant when nothing has been saved.
        PhoenixDebug.LogError("PHX - LOAD BUTTON CONFIG: " + buttonLayout);

        // Invoke calls by method name, so renaming Set3ButtonLayout breaks this without a compile
        // error. In 3-button mode PhoenixManager is told twice: once immediately further down, and
        // again after 0.5 seconds.
        if (buttonLayout == PhoenixManager.Controller_ButtonLayout_3)
        {
            Invoke("Set3ButtonLayout", 0.50f);
        }

        // Apply the appropriate button sprite
        int style = PlayerPrefs.GetInt(GameConfigs.KEY_CONTROLLER_STYLE, 0);
        // Style 1 gives a free-angle stick with a visible knob. Style 0 snaps to eight directions
        // and clears the knob sprites, so only the D-pad ring is drawn. Other values take neither
        // branch here but still index controllerStyles below.
        if (style == 1) //Modern D-pad
        {
            dPad.snapAngles = InControl.TouchControl.SnapAngles.None;
            dPad.knob.IdleSprite = stickKnob;
            dPad.knob.BusySprite = stickKnob;
            dPad.ring.IdleSprite = stickRing;
            dPad.ring.BusySprite = stickRing;
        }
        else if (style == 0) //8-way D-pad
        {
            dPad.snapAngles = InControl.TouchControl.SnapAngles.Eight;
            dPad.knob.IdleSprite = null;
            dPad.knob.BusySprite = null;
            dPad.ring.IdleSprite = controllerStyles[style].dPad;
            dPad.ring.BusySprite = controllerStyles[style].dPad;
        }

        // Recomputed here so that the fallback offsets match the aspect ratio at the time of
        // applying, not the one at the last enable.
        SelectDefaultParameters();



        // 1. Calculate the offset

        Vector3 dpad_temp = new Vector3(PlayerPrefs.GetFloat(key_dpad + "_offset_x", DPAD_DEF.x),
                                        PlayerPrefs.GetFloat(key_dpad + "_offset_y", DPAD_DEF.y));
        // The D-pad defaults to the left side, while every button defaults to the right.
        // Left-anchored controls keep a positive x offset measured inward from the left edge.
        if (PlayerPrefs.GetString(key_dpad + "_side", "L") == "L")
        {
            dPad.Anchor = TouchControlAnchor.BottomLeft;
        }
        else
        {
            // Right-anchored controls need a negative x offset to move inward from the right edge.
            dpad_temp.x *= -1.00f;
            dPad.Anchor = TouchControlAnchor.BottomRight;
        }
        dPad.OffsetUnitType = TouchUnitType.Pixels;
        // A fraction times the screen size gives pixels. Example at 1920x1080 with 16:9 defaults:
        // (0.1058380 x 1920, 0.1881836 x 1080) is about (203.2, 203.2).
        dPad.Offset = new Vector2(dpad_temp.x * Screen.width, dpad_temp.y * Screen.height);

        Vector3 btnA_temp = new Vector3(PlayerPrefs.GetFloat(key_btn_a + "_offset_x", BTNA_DEF.x),
                                        PlayerPrefs.GetFloat(key_btn_a + "_offset_y", BTNA_DEF.y));
        // Example at 1920x1080 with 16:9 defaults: x = 0.2399125 x 1920 = 460.6, negated to -460.6
        // for the right anchor; y = 0.1003906 x 1080 = 108.4.
        if (PlayerPrefs.GetString(key_btn_a + "_side", "R") == "R")
        {
            btnA_temp.x *= -1.00f;
            btnA.Anchor = TouchControlAnchor.BottomRight;
        }
        else
        {
            btnA.Anchor = TouchControlAnchor.BottomLeft;
        }
        btnA.OffsetUnitType = TouchUnitType.Pixels;
        btnA.Offset = new Vector2(btnA_temp.x * Screen.width, btnA_temp.y * Screen.height);

        Vector3 btnB_temp = new Vector3(PlayerPrefs.GetFloat(key_btn_b + "_offset_x", BTNB_DEF.x),
                                        PlayerPrefs.GetFloat(key_btn_b + "_offset_y", BTNB_DEF.y));
        if (PlayerPrefs.GetString(key_btn_b + "_side", "R") == "R")
        {
            btnB_temp.x *= -1.00f;
            btnB.Anchor = TouchControlAnchor.BottomRight;
        }
        else
        {
            btnB.Anchor = TouchControlAnchor.BottomLeft;
        }
        btnB.OffsetUnitType = TouchUnitType.Pixels;
        btnB.Offset = new Vector2(btnB_temp.x * Screen.width, btnB_temp.y * Screen.height);

        Vector3 btnC_temp = new Vector3(PlayerPrefs.GetFloat(key_btn_c + "_offset_x", BTNC_DEF.x),
                                        PlayerPrefs.GetFloat(key_btn_c + "_offset_y", BTNC_DEF.y));
        if (PlayerPrefs.GetString(key_btn_c + "_side", "R") == "R")
        {
            btnC_temp.x *= -1.00f;
            btnC.Anchor = TouchControlAnchor.BottomRight;
        }
        else
        {
            btnC.Anchor = TouchControlAnchor.BottomLeft;
        }
        btnC.OffsetUnitType = TouchUnitType.Pixels;
        btnC.Offset = new Vector2(btnC_temp.x * Screen.width, btnC_temp.y * Screen.height);

        // Saved positions for X, Y and Z are read only in the 6-button layout; their stored values
        // are left untouched otherwise.
        if (buttonLayout == PhoenixManager.Controller_ButtonLayout_6)
        {
            Vector3 btnX_temp = new Vector3(PlayerPrefs.GetFloat(key_btn_x + "_offset_x", BTNX_DEF.x),
                                            PlayerPrefs.GetFloat(key_btn_x + "_offset_y", BTNX_DEF.y));
            if (PlayerPrefs.GetString(key_btn_x + "_side", "R") == "R")
            {
                btnX_temp.x *= -1.00f;
                btnX.Anchor = TouchControlAnchor.BottomRight;
            }
            else
            {
                btnX.Anchor = TouchControlAnchor.BottomLeft;
            }
            btnX.OffsetUnitType = TouchUnitType.Pixels;
            btnX.Offset = new Vector2(btnX_temp.x * Screen.width, btnX_temp.y * Screen.height);

            Vector3 btnY_temp = new Vector3(PlayerPrefs.GetFloat(key_btn_y + "_offset_x", BTNY_DEF.x),
                                            PlayerPrefs.GetFloat(key_btn_y + "_offset_y", BTNY_DEF.y));
            if (PlayerPrefs.GetString(key_btn_y + "_side", "R") == "R")
            {
                btnY_temp.x *= -1.00f;
                btnY.Anchor = TouchControlAnchor.BottomRight;
            }
            else
            {
                btnY.Anchor = TouchControlAnchor.BottomLeft;
            }
            btnY.OffsetUnitType = TouchUnitType.Pixels;
            btnY.Offset = new Vector2(btnY_temp.x * Screen.width, btnY_temp.y * Screen.height);

            Vector3 btnZ_temp = new Vector3(PlayerPrefs.GetFloat(key_btn_z + "_offset_x", BTNZ_DEF.x),
                                            PlayerPrefs.GetFloat(key_btn_z + "_offset_y", BTNZ_DEF.y));
            if (PlayerPrefs.GetString(key_btn_z + "_side", "R") == "R")
            {
                btnZ_temp.x *= -1.00f;
                btnZ.Anchor = TouchControlAnchor.BottomRight;
            }
            else
            {
                btnZ.Anchor = TouchControlAnchor.BottomLeft;
            }
            btnZ.OffsetUnitType = TouchUnitType.Pixels;
            btnZ.Offset = new Vector2(btnZ_temp.x * Screen.width, btnZ_temp.y * Screen.height);
        }
        else
        {
            // In 3-button mode, X, Y and Z are pushed 110 to 130 percent (a 0 to 100 scale) away
            // from their anchor instead of being disabled, which keeps them off-screen.
            btnX.OffsetUnitType = InControl.TouchUnitType.Percent;
            btnX.Offset = new Vector2(110.0f, 0.00f);
            btnY.OffsetUnitType = InControl.TouchUnitType.Percent;
            btnY.Offset = new Vector2(120.0f, 0.00f);
            btnZ.OffsetUnitType = InControl.TouchUnitType.Percent;
            btnZ.Offset = new Vector2(130.0f, 0.00f);
        }


        // The layout is forwarded only if a PhoenixManager exists in the scene; without one, only
        // the touch controls change.
        PhoenixManager phoenixManager = FindObjectOfType<PhoenixManager>();
        if (phoenixManager != null)
        {
            phoenixManager.SetButtonLayout(buttonLayout);
        }


        // 2. Apply the appropriate button sprite
        if (style != 1)
        {
            // The ring's BusySprites array must hold at least 8 entries. In style 0 this repeats
            // the idle and busy ring assignment made above.
            dPad.ring.IdleSprite = controllerStyles[style].dPad;
            dPad.ring.BusySprite = controllerStyles[style].dPad;
            dPad.ring.BusySprites[0] = controllerStyles[style].dPad_Up;
            dPad.ring.BusySprites[1] = controllerStyles[style].dPad_Up_Right;
            dPad.ring.BusySprites[2] = controllerStyles[style].dPad_Right;
            dPad.ring.BusySprites[3] = controllerStyles[style].dPad_Down_Right;
            dPad.ring.BusySprites[4] = controllerStyles[style].dPad_Down;
            dPad.ring.BusySprites[5] = controllerStyles[style].dPad_Down_Left;
            dPad.ring.BusySprites[6] = controllerStyles[style].dPad_Left;
            dPad.ring.BusySprites[7] = controllerStyles[style].dPad_Up_Left;
        }
        else
        {
        }

        // Button sprites are taken from controllerStyles[style] for every style, including 1, so
        // the array needs an entry for each saved style value.
        btnA.button.IdleSprite = controllerStyles[style].buttonA;
        btnA.button.BusySprite = controllerStyles[style].buttonA_Pressed;
        btnB.button.IdleSprite = controllerStyles[style].buttonB;
        btnB.button.BusySprite = controllerStyles[style].buttonB_Pressed;
        btnC.button.IdleSprite = controllerStyles[style].buttonC;
        btnC.button.BusySprite = controllerStyles[style].buttonC_Pressed;
        btnX.button.IdleSprite = controllerStyles[style].buttonX;
        btnX.button.BusySprite = controllerStyles[style].buttonX_Pressed;
        btnY.button.IdleSprite = controllerStyles[style].buttonY;
        btnY.button.BusySprite = controllerStyles[style].buttonY_Pressed;
        btnZ.button.IdleSprite = controllerStyles[style].buttonZ;
        btnZ.button.BusySprite = controllerStyles[style].buttonZ_Pressed;
        
        // Start only gets new sprites here; its position and opacity are not changed by this
        // method.
        buttonStart.button.IdleSprite = controllerStyles[style].buttonStart;
        buttonStart.button.BusySprite = controllerStyles[style].buttonStart_Pressed;

        // 3. Apply the opacity value
        float opacity = PlayerPrefs.GetFloat(GameConfigs.KEY_CONTROLLER_OPACITY, 1.00f);
        // Opacity is stored as 0 to 1 (the settings dialog saves slider/100). The tint is white
        // with that alpha, so sprite colours are kept and only transparency changes; Start is not
        // tinted.
        dPad.ring.IdleColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        dPad.ring.BusyColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        dPad.knob.IdleColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        dPad.knob.BusyColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnA.button.IdleColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnA.button.BusyColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnB.button.IdleColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnB.button.BusyColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnC.button.IdleColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnC.button.BusyColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnX.button.IdleColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnX.button.BusyColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnY.button.IdleColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnY.button.BusyColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnZ.button.IdleColor = new Color(1.00f, 1.00f, 1.00f, opacity);
        btnZ.button.BusyColor = new Color(1.00f, 1.00f, 1.00f, opacity);
    }

    /// <summary>
    /// Called only by name through the delayed Invoke in ApplyControllerLayout.
    /// </summary>
    private void Set3ButtonLayout()
    {
        PhoenixManager phoenixManager = FindObjectOfType<PhoenixManager>();
        if (phoenixManager != null)
        {
            phoenixManager.SetButtonLayout(PhoenixManager.Controller_ButtonLayout_3);
        }
    }
    #endregion
}
