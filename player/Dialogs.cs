// The start's data for the dialog prefabs: what a dialog's prefab holds that the filling rule cannot guess.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameHost
    {
        /// <summary>The settings list's rows: one a SettingsType, in its order (Preconfigure indexes them), then the others.</summary>
        static readonly string[] SettingsRows = Enum.GetNames(typeof(EnumCollection.SettingsType)).Concat(new[] { "Filter", "GraphicSettings", "ChangeAge" }).ToArray();

        /// <summary>A dialog prefab's field the rule cannot guess (null: use the rule).</summary>
        static object DialogField(Component owner, FieldInfo field)
        {
            var name = field.Name;
            // A field naming a dialog holds that dialog's one prefab (with its data below), as the named prefab fields do.
            if (typeof(BaseGameDialog).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract) return DialogAsset(field.FieldType);
            if (field.FieldType == typeof(Sprite[])) return SpriteArray(owner, name);
            if (name == "mWebviewDorbetor") return Hidden(Engine.AddChild(owner.gameObject, name)); // shown only with a page
            switch (owner)
            {
                case DialogSettings settings:
                    if (name.StartsWith("mBtn")) return SettingsRow(settings, name.Substring(4))?.gameObject;
                    if (name == "mScrollView") return SettingsRow(settings, null).parent.GetComponent<MyClasses.MyUGUIScrollView>();
                    if (name == "mGroupButton") return SettingsRow(settings, null);
                    // Each label sits on its row.
                    var labelRow = name == "mTxtCloud" ? "CloudSave" : name == "mTxtSound" ? "Music" : name == "mTxtGraphicFilter" ? "Filter" : null;
                    return labelRow == null ? null : Label(SettingsRow(settings, labelRow).gameObject, name);
                case DialogPause _ when name == "_adManager":
                    return SceneFiller.LeaveEmpty; // found at Awake, not held by the prefab
                case DialogRemoveAds _ when name == "productItem" || name == "subscriptionItem":
                    return Engine.AddChild(owner.gameObject, name, typeof(Button), typeof(Image));
                // A button's label sits on its button.
                case DialogLoading _ when name == "txtButtonDone":
                    return Label(Engine.AddChild(owner.gameObject, "btnDone", typeof(Button), typeof(Image)), name, "_DIALOG_BUTTON_CANCEL");
                case DialogConfirmation _ when name == "txtPositiveButton":
                    return Label(Engine.AddChild(owner.gameObject, "btnPositive", typeof(Button), typeof(Image)), name, "_DIALOG_BUTTON_OK");
                case DialogSendMessage _ when name == "btnSend":
                    return Engine.AddChild(owner.gameObject, name, typeof(Button), typeof(Image)).GetComponent<Button>();
                // Tick marks start off; OK waits for the privacy consent.
                case ButtonSaveSlot _ when name == "mObjCheck":
                case DialogSubscribeNews _ when name == "privacyPolicyAgreementCheck":
                    return Hidden(Engine.AddChild(owner.gameObject, name));
                case DialogSubscribeNews _ when name == "okButton":
                    var ok = Engine.AddChild(owner.gameObject, name, typeof(Button), typeof(Image)).GetComponent<Button>();
                    ok.interactable = false;
                    return ok;
                case ButtonSaveSlot slot when name == "mTxtDate":
                    return Label(slot.mObjEnable, name); // a saved slot's look shows its date
                case AdvancedControlEditor _ when name == "controlLayoutManager":
                    return SceneFiller.LeaveEmpty; // the play scene's, found when the editor opens
                case DialogSaveLoad _ when name == "mGroupSave":
                    return Engine.AddChild(owner.gameObject, name).transform;
                case DialogAdvancedControlSettings _:
                    if (name == "prefabAdvancedControlSettings") return ControlEditorPrefab();
                    if (name.StartsWith("opacityButton")) return Engine.AddChild(owner.gameObject, name).transform;
                    if (name == "opacitySlider")
                    {
                        var slider = Engine.AddChild(owner.gameObject, name, typeof(Slider)).GetComponent<Slider>();
                        slider.maxValue = 100;
                        slider.wholeNumbers = true;
                        return slider;
                    }
                    if (name == "styleSelect")
                    {
                        var styles = Engine.AddChild(owner.gameObject, name, typeof(Dropdown), typeof(Image)).GetComponent<Dropdown>();
                        styles.options.Add(new Dropdown.OptionData("Modern"));
                        styles.options.Add(new Dropdown.OptionData("Arcade"));
                        return styles;
                    }
                    return null;
                case DialogLeaderBoards _:
                    if (name.StartsWith("btn"))
                    {
                        var button = Engine.AddChild(owner.gameObject, name, typeof(Button), typeof(Image));
                        Label(button, "Text");
                        return button.GetComponent<Button>();
                    }
                    if (name == "obList") return Engine.AddChild(Engine.AddChild(owner.gameObject, "scrollView", typeof(ScrollRect)), name);
                    if (name == "prefabPlayer") return Filled(Engine.MakePrefab("PlayerRow", typeof(PlayerLeaderboards)));
                    if (name == "myInfo") return Filled(Engine.AddChild(owner.gameObject, name, typeof(PlayerLeaderboards)));
                    return null;
            }
            return null;
        }

        /// <summary>Settings a dialog prefab holds beyond its fields' objects.</summary>
        static void DialogMade(GameObject asset)
        {
            // Children the dialogs find by name.
            if (asset.GetComponent<DialogControls>())
            {
                Engine.AddChild(asset, "LockDPad", typeof(Toggle));
                Engine.AddChild(asset, "Message_2", typeof(Text));
            }
            if (asset.GetComponent<AgeGateGG>())
            {
                Engine.AddChild(asset, "AgeGatePanel");
                Engine.AddChild(asset, "btnClose", typeof(Button), typeof(Image));
                Engine.AddChild(asset, "maleToggle", typeof(Toggle));
                Engine.AddChild(asset, "femaleToggle", typeof(Toggle));
                Engine.AddChild(asset, "btnx", typeof(Button), typeof(Image));
                Engine.AddChild(asset, "btnEnter", typeof(Button), typeof(Image));
            }
        }

        /// <summary>The one prefab of a dialog type, made, filled and given its data once.</summary>
        static Component DialogAsset(Type type)
        {
            if (!dialogAssets.TryGetValue(type, out var asset))
            {
                asset = dialogAssets[type] = Engine.MakePrefab(type.Name, type);
                SceneFiller.Fill(asset);
                DialogMade(asset);
            }
            return asset.GetComponent(type);
        }

        /// <summary>The sprites an array field indexes: off/on states, or the three button colours.</summary>
        static Sprite[] SpriteArray(Component owner, string name)
        {
            var states = owner is Dialog2Buttons ? new[] { "red", "green", "blue" }
                : owner is GoogleSignIn || owner is GameCenterSignIn || owner is DialogLeaderBoards ? new[] { "off", "on" } : null;
            return states?.Select(s => Resources.Load<Sprite>(name + "_" + s)).ToArray();
        }

        /// <summary>A row of the settings list (null: the list), made with the list's scroll view on first use.</summary>
        static Transform SettingsRow(Component settings, string row)
        {
            var list = settings.transform.Find("mScrollView/mGroupButton");
            if (list == null)
            {
                var scroll = Engine.AddChild(settings.gameObject, "mScrollView", typeof(ScrollRect), typeof(MyClasses.MyUGUIScrollView));
                list = Engine.AddChild(scroll, "mGroupButton").transform;
                foreach (var r in SettingsRows) Engine.AddChild(list.gameObject, r, typeof(Button), typeof(Image));
                // The sign-in rows hold their sign-in buttons; the Facebook one is the Invite row (its no-network prompt is "SignInFB").
                list.Find("GameCenter").gameObject.AddComponent<GameCenterSignIn>();
                list.Find("GooglePlus").gameObject.AddComponent<GoogleSignIn>();
                list.Find("Invite").gameObject.AddComponent<FacebookSignIn>();
                Filled(scroll);
            }
            return row == null ? list : list.Find(row);
        }

        /// <summary>The on-screen controls editor the advanced settings instantiate: a dragger with its sprite and circle a control.</summary>
        static GameObject ControlEditorPrefab()
        {
            var root = Engine.MakePrefab("AdvancedControlSettings", typeof(AdvancedControlEditor));
            var editor = root.GetComponent<AdvancedControlEditor>();
            ButtonDragger Control(string name, string key, ButtonDragger.Side side)
            {
                var go = Engine.AddChild(root, name, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(ButtonDragger));
                go.tag = "acs_button";
                go.GetComponent<CircleCollider2D>().radius = 0.8f;
                var dragger = go.GetComponent<ButtonDragger>();
                dragger.keyName = key;
                dragger.side = dragger.origin = side;
                dragger.radius = 0.8f;
                return dragger;
            }
            editor.dPad = Control("dPad", "dpad", ButtonDragger.Side.LEFT);
            editor.buttonA = Control("buttonA", "btn_a", ButtonDragger.Side.RIGHT);
            editor.buttonB = Control("buttonB", "btn_b", ButtonDragger.Side.RIGHT);
            editor.buttonC = Control("buttonC", "btn_c", ButtonDragger.Side.RIGHT);
            editor.buttonX = Control("buttonX", "btn_x", ButtonDragger.Side.RIGHT);
            editor.buttonY = Control("buttonY", "btn_y", ButtonDragger.Side.RIGHT);
            editor.buttonZ = Control("buttonZ", "btn_z", ButtonDragger.Side.RIGHT);
            editor.dPadSprite = editor.dPad.GetComponent<SpriteRenderer>();
            editor.buttonASprite = editor.buttonA.GetComponent<SpriteRenderer>();
            editor.buttonBSprite = editor.buttonB.GetComponent<SpriteRenderer>();
            editor.buttonCSprite = editor.buttonC.GetComponent<SpriteRenderer>();
            editor.buttonXSprite = editor.buttonX.GetComponent<SpriteRenderer>();
            editor.buttonYSprite = editor.buttonY.GetComponent<SpriteRenderer>();
            editor.buttonZSprite = editor.buttonZ.GetComponent<SpriteRenderer>();
            return Filled(root);
        }

        static Text Label(GameObject parent, string name, string key = null)
        {
            var label = Engine.AddChild(parent, name, typeof(Text));
            if (key != null) label.AddComponent<LocalizedText>().keyValue = key;
            return label.GetComponent<Text>();
        }
        static GameObject Filled(GameObject go) { SceneFiller.Fill(go); return go; }
        static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
    }
}
