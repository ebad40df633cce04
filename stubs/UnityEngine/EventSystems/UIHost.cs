// Stand-in helper for the player's `tap` and `screen` commands: what Unity's input module does for a tap on
// one object, and a one-line state of a UI component. Not part of Unity.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIHost
    {
        /// <summary>A tap on the object: pointer down, up and click to the nearest object up its hierarchy that
        /// handles each, then the nearest Button's onClick or Toggle's flip if it is active and interactable.
        /// Nothing happens while the event system's input modules are all disabled. Returns whether anything reacted.</summary>
        public static bool Tap(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var es = EventSystem.current;
            if (es != null && !es.GetComponents<BaseInputModule>().Any(m => m.isActiveAndEnabled)) return false;
            var data = new PointerEventData(es) { pointerId = 0, position = go.transform.position };
            var handled = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            handled |= Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            handled |= Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            var control = go.GetComponentInParent<Selectable>();
            if (control == null || !control.IsActive() || !control.interactable) return handled;
            if (control is Button b) { Run(() => b.onClick.Invoke()); return true; }
            if (control is Toggle t) { Run(() => t.isOn = !t.isOn); return true; }
            return handled;
        }

        /// <summary>The short state the player's `screen` shows for a UI component; null for others and disabled ones.</summary>
        public static string Describe(Component c)
        {
            if (c is Behaviour b && !b.enabled) return null;
            switch (c)
            {
                case Text t: return "\"" + t.text + "\"";
                case Button bt: return bt.interactable ? "button" : "button (not interactable)";
                case Toggle tg: return tg.isOn ? "toggle on" : "toggle off";
                case InputField f: return "input \"" + f.text + "\"";
                case Image i: return "image " + (i.sprite != null ? i.sprite.name : "none");
                case Slider s: return "slider " + s.value.ToString(CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        // Unity sends each event to the first object from the target up that has an enabled handler of its kind.
        static bool Send<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var hs = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (hs.Count == 0) continue;
                foreach (var h in hs) Run(() => call(h));
                return true;
            }
            return false;
        }

        static void Run(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
