// Stand-in for UnityEngine (Unity engine core): Camera (projection maths only, nothing is drawn), Screen and SleepTimeout.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Camera at its transform, looking along the transform's forward. Maps between world,
    /// viewport (0..1) and screen (pixels of Screen.width x Screen.height) points with a plain
    /// perspective or orthographic projection.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// The first enabled camera on an active object tagged (or named) MainCamera, else the first
        /// enabled camera; null when there is none.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
                return cameras.FirstOrDefault(IsMainCamera) ?? cameras.FirstOrDefault();
            }
        }

        private static bool IsMainCamera(Camera camera)
        {
            string name = camera.gameObject.name;
            return camera.CompareTag("MainCamera") || name == "MainCamera" || name == "Main Camera";
        }

        /// <summary>Half the view height at a depth along the view direction.</summary>
        private float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
        }

        /// <summary>x, y in 0..1 across the view; z is the depth in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            float w = h * aspect;
            return new Vector3((local.x / w + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        /// <summary>z is the depth in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            float w = h * aspect;
            Vector3 local = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>Ray from the near plane through a screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, direction);
        }
    }

    /// <summary>The device screen: 1080 x 1920 portrait unless the host sets a resolution.</summary>
    public sealed class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        /// <summary>Pixels per inch of the stand-in device.</summary>
        public static float dpi { get { return 420f; } }

        /// <summary>SleepTimeout.NeverSleep, SleepTimeout.SystemSetting or seconds.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>Values for Screen.sleepTimeout.</summary>
    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
