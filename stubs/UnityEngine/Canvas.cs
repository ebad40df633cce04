// Stand-in for Unity's canvas types (Canvas, CanvasRenderer, RectTransformUtility) and the UI enums of the
// UnityEngine namespace: data holders; every canvas is screen-space overlay, so a screen point is a world
// point. Not Unity itself.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    /// <summary>Holds the alpha a graphic's fades set; nothing is drawn.</summary>
    public sealed class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float alpha) => this.alpha = alpha;
    }

    public static class RectTransformUtility
    {
        /// <summary>The point in the rect's local space (overlay canvas: the camera is not used).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
}
