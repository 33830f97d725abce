// Stand-in for Unity's UI, events, animation, audio and post-processing components.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEventBase<D> : ICloneable
    {
        internal List<D> calls = new List<D>();

        public void AddListener(D call) { calls.Add(call); }

        public object Clone()
        {
            UnityEventBase<D> e = (UnityEventBase<D>)MemberwiseClone();
            e.calls = new List<D>(calls);
            return e;
        }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : MonoBehaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool on;
        ToggleGroup grp;

        bool InGroup { get { return grp != null && grp.isActiveAndEnabled && isActiveAndEnabled; } }

        public ToggleGroup group
        {
            get { return grp; }
            set
            {
                grp = value;
                if (on && InGroup) grp.TurnOthersOff(this);
            }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value || (!value && InGroup && !grp.allowSwitchOff && !grp.Members().Exists(t => t != this && t.on)))
                {
                    return;
                }
                on = value;
                if (value && InGroup) grp.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;

        internal List<Toggle> Members() { return new List<Toggle>(FindObjectsOfType<Toggle>()).FindAll(t => t.group == this && t.enabled); }

        internal void TurnOthersOff(Toggle keep)
        {
            bool allow = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in Members())
            {
                if (t != keep) t.isOn = false;
            }
            allowSwitchOff = allow;
        }

        public void SetAllTogglesOff() { TurnOthersOff(null); }
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Animator : Behaviour
    {
        public string playedState;

        /// <summary>
        /// Only records the state name and ignores the layer and normalized time, so no animation
        /// runs, unlike Unity's Animator.Play.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { playedState = stateName; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            // Writes a log line instead of playing the clip, as Unity's AudioSource.Play would.
            Debug.Log("AudioSource.Play " + (clip != null ? clip.name : "null"));
        }
    }
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object { }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Copies the source to the destination unchanged, whatever the profile holds, where
            // the post-processing stack would apply its effects.
            Graphics.Blit(source, destination);
        }
    }
}
