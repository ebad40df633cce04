using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MyClasses
{
    /// <summary>
    /// A scroll view that can glide back to its start (top-left).
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class MyUGUIScrollView : MonoBehaviour
    {
        private static readonly Vector2 START = new Vector2(0, 1);

        /// <summary>
        /// Scrolls to the start over the given seconds; 0 jumps there at once. A new call replaces
        /// a running one.
        /// </summary>
        public void MoveToStart(float duration)
        {
            StopAllCoroutines();
            StartCoroutine(_MoveTo(START, duration));
        }

        private IEnumerator _MoveTo(Vector2 target, float duration)
        {
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            Vector2 from = scrollRect.normalizedPosition;
            for (float time = 0; time < duration; time += Time.deltaTime)
            {
                scrollRect.normalizedPosition = Vector2.Lerp(from, target, time / duration);
                yield return null;
            }
            scrollRect.normalizedPosition = target;
        }
    }
}
