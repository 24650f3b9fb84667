// Stand-in for the Unity engine (UnityEngine rendering, UnityEngine.Rendering, audio listener): cameras, textures, sprites and volumes, nothing drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // With no camera tagged MainCamera this falls back to the first enabled camera;
                // Unity returns null instead.
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }
        public RenderTexture targetTexture { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height, z = Mathf.Abs(p.z) < 1E-6f ? 1E-6f : p.z;
            return new Vector3((p.x * f / aspect / z + 1f) * 0.5f * Screen.width, (p.y * f / z + 1f) * 0.5f * Screen.height, p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height, z = position.z;
            var p = new Vector3((position.x / Screen.width * 2f - 1f) * aspect * z / f, (position.y / Screen.height * 2f - 1f) * z / f, z);
            return transform.position + transform.rotation * p;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        // The stand-in cabinet has no camera attached.
        public static WebCamDevice[] devices { get; set; } = new WebCamDevice[0];
        public WebCamTexture() { }
        public WebCamTexture(string deviceName) { }
        public void Play() { }
        public void Stop() { }
    }

    public class Sprite : Object
    {
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0 }
}

namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject
    {
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile { get; set; }
    }
}
