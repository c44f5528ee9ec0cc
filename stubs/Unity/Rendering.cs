// Stand-in for what Unity draws, plays and animates: Camera (a plain perspective projection), Renderer, Animator,
// AudioSource, the UI and TextMeshPro components. Nothing is drawn; each holds its values for the host to read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A named blank placeholder for an art asset.</summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    /// <summary>A named blank placeholder for an art asset.</summary>
    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float halfHeight = (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * local.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3(0.5f + local.x / halfWidth / 2, 0.5f + local.y / halfHeight / 2, local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }
    }

    public class Renderer : Component
    {
        public Material material;

        /// <summary>Whether the main camera has it in view.</summary>
        public bool isVisible
        {
            get
            {
                Camera camera = Camera.main;
                Vector3 v = camera == null ? Vector3.zero : camera.WorldToViewportPoint(transform.position);
                return v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    /// <summary>
    /// Keeps the parameters it is given. What its controller asset holds, the host declares with AddClip: a trigger
    /// that starts a clip which, after its length, calls an animation event on the object by name.
    /// </summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, object> parameters = new Dictionary<string, object>();
        Dictionary<string, (float length, string animationEvent)> m_clips = new Dictionary<string, (float, string)>();
        List<(float at, string animationEvent)> m_playing = new List<(float, string)>();

        public void AddClip(string trigger, float length, string animationEvent)
        {
            m_clips[trigger] = (length, animationEvent);
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (m_clips.TryGetValue(name, out var clip))
            {
                m_playing.Add((Time.time + clip.length, clip.animationEvent));
            }
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }

        internal override void Tick(float deltaTime)
        {
            foreach (var clip in m_playing.Where(c => Time.time >= c.at).ToList())
            {
                m_playing.Remove(clip);
                gameObject.SendMessage(clip.animationEvent, null, SendMessageOptions.RequireReceiver);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing is laid out here.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
