// A plain stand-in for the Unity engine: the UI, events, scene loading and the audio mixer.
using System;

namespace UnityEngine.Events {
    public class UnityEvent {
        Action calls;

        public void AddListener(Action call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0> {
        Action<T0> calls;

        public void AddListener(Action<T0> call) => calls += call;

        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;

    public class Text : Behaviour {
        public string text = "";
    }

    public class Image : Behaviour {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Button : Behaviour {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;

        /// <summary>
        /// Setting the value calls the listeners of onValueChanged.
        /// </summary>
        public float value {
            get => current;
            set {
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single }

    public struct Scene {
        public string name;
    }

    /// <summary>
    /// A load takes effect at the end of the frame.
    /// </summary>
    public static class SceneManager {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
            Engine.pendingScene = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}

namespace UnityEngine.Audio {
    /// <summary>
    /// No sound in the stand-in, so a transition changes nothing.
    /// </summary>
    public class AudioMixerSnapshot : Object {
        public void TransitionTo(float timeToReach) {
        }
    }
}
