// Stand-in for Unity's UI, events, event system, analytics and scene management parts
// (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Analytics,
// UnityEngine.SceneManagement): the members the game's scripts call. The analytics service's part
// is a printed line. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    /// <summary>Listeners added from code are not copied with the button, as in Unity.</summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        [NonSerialized] public readonly UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The host's touches land on the world, never on UI: no UI is under a pointer.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        private void Awake()
        {
            current = this;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Each event is printed instead of sent.</summary>
    public static class AnalyticsEvent
    {
        public static void FirstInteraction() => Debug.Log("Analytics: first interaction");

        public static void GameStart() => Debug.Log("Analytics: game start");

        public static void LevelStart(string levelName, int levelIndex) => Debug.Log($"Analytics: level start {levelName} {levelIndex}");

        public static void LevelSkip(int levelIndex) => Debug.Log($"Analytics: level skip {levelIndex}");

        public static void GameOver(int levelIndex, string levelName = null) => Debug.Log($"Analytics: game over {levelIndex}" + (levelName == null ? "" : " " + levelName));
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Imported by the scripts; nothing of it is used.</summary>
    public struct Scene
    {
    }
}
