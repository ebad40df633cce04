// Stand-in for the parts of Unity's UI support that live in namespace UnityEngine (TextAnchor,
// TouchScreenKeyboardType, UIVertex, CanvasRenderer, RectTransformUtility): plain data, and a real
// screen-to-rectangle mapping. Not Unity itself.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public sealed class CanvasRenderer : Component { }

    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rectangle's local space (through the camera when there is one).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
