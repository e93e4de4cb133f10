// Stand-in for Unity's assets and rendering, sound and animation components (Sprite, AudioClip,
// RuntimeAnimatorController, AnimationCurve, SpriteRenderer, Animator, ParticleSystem,
// AudioSource). Nothing is drawn: art is a name; the device's part of sound is a printed line.
// Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public sealed class RuntimeAnimatorController : Object
    {
        /// <summary>Animation events: the methods that the animation started by a bool turning true calls, in order.</summary>
        public readonly Dictionary<string, string[]> events = new Dictionary<string, string[]>();

        public RuntimeAnimatorController(string name)
        {
            this.name = name;
        }
    }

    public sealed class AnimationCurve
    {
        private float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
        }

        public float Evaluate(float time)
        {
            return valueStart + (valueEnd - valueStart) * Math.Clamp((time - timeStart) / (timeEnd - timeStart), 0f, 1f);
        }
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    /// <summary>Keeps its bools and triggers; a bool that turns true sends its animation's events.</summary>
    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out bool value) && value;
        }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value;
            if (value && !was && enabled && gameObject.activeInHierarchy && runtimeAnimatorController != null
                && runtimeAnimatorController.events.TryGetValue(name, out string[] calls))
            {
                foreach (string call in calls)
                {
                    Engine.SendMessage(gameObject, call);
                }
            }
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }

        public void ResetTrigger(string name)
        {
            parameters[name] = false;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>What an unmuted source plays is printed.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            if (!mute)
            {
                Debug.Log("Music: " + clip.name + (loop ? " (looping)" : ""));
            }
        }

        public void PlayOneShot(AudioClip sound)
        {
            if (!mute)
            {
                Debug.Log("Sound: " + sound.name);
            }
        }
    }
}
