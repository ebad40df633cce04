// Stand-in for Unity's rendering, animation and audio components (Camera, SpriteRenderer, MeshFilter,
// Animator, AudioSource): plain data holders; the orthographic Camera's screen/world mapping is real.
// Nothing is drawn or heard. Not Unity itself.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static Camera fallback;

        public bool orthographic { get; set; } = true;
        /// <summary>Half the view's height in world units.</summary>
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The enabled camera tagged MainCamera, else one orthographic camera at z=-10 outside every scene.</summary>
        public static Camera main
        {
            get
            {
                var tagged = Engine.LiveComponents(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
                if (tagged != null) return tagged;
                if (!fallback)
                {
                    var go = new GameObject("Main Camera", true, typeof(Transform)) { tag = "MainCamera" };
                    go.transform.position = new Vector3(0, 0, -10);
                    fallback = go.AddComponent<Camera>();
                }
                return fallback;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(
                c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize,
                c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(
                ((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((w.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height,
                w.z - c.z);
        }
    }

    public sealed class SpriteRenderer : Component
    {
        public bool enabled { get; set; } = true;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>The state last played; "" for the default state.</summary>
        internal string state = "";
        public void Play(string stateName) { state = stateName; }
        public void SetTrigger(string name) { }
        public void StopPlayback() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public void Play() { }
        public void Stop() { }
    }
}
