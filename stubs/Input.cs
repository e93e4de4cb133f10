// Stand-in for Unity's input, screen and camera (Input, Touch, TouchPhase, KeyCode, Screen,
// Camera): the host sets the frame's touches and keys; an orthographic camera maps screen and
// world points. Not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static Touch[] current = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Set by the host for each frame; the first touch also moves the mouse position, as on a phone.</summary>
        public static Touch[] touches
        {
            get => current;
            set
            {
                current = value;
                if (value.Length > 0)
                {
                    mousePosition = value[0].position;
                }
            }
        }

        public static int touchCount => current.Length;

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>Set by the host: the key goes down in the next frame.</summary>
        public static void SetKeyDown(KeyCode key)
        {
            keysDown.Add(key);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    /// <summary>Orthographic: orthographicSize is half the view's height in world units.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        private Vector2 ViewSize => new Vector2(2 * orthographicSize * Screen.width / Screen.height, 2 * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (p.x / Screen.width - 0.5f) * ViewSize.x, eye.y + (p.y / Screen.height - 0.5f) * ViewSize.y, eye.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 eye = transform.position;
            return new Vector3(((p.x - eye.x) / ViewSize.x + 0.5f) * Screen.width, ((p.y - eye.y) / ViewSize.y + 0.5f) * Screen.height, p.z - eye.z);
        }
    }
}
