// Stand-in for Unity's rendering, animation and UI (UnityEngine, UnityEngine.UI, UnityEngine.PostProcessing, TMPro): what the plugin sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public class RectTransform : Transform
    {
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();

        public bool GetBool(int id)
        {
            return m_bools.TryGetValue(id, out bool value) && value;
        }

        public void SetBool(int id, bool value)
        {
            // Any id is stored, with no controller to check it against; Unity warns on a parameter
            // its controller lacks and keeps nothing for it.
            m_bools[id] = value;
        }
    }

    public class ParticleSystem : Component
    {
        private float m_startSize = 1f;

        public MainModule main => new MainModule(this);

        // As in Unity, the module writes through to its particle system.
        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            /// <summary>
            /// Here startSize is a plain float; in Unity it is a MinMaxCurve, which a float
            /// converts into.
            /// </summary>
            public float startSize
            {
                get { return m_system.m_startSize; }
                set { m_system.m_startSize = value; }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn { get; set; }
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        [field: SerializeField]
        public string text { get; set; } = "";

        [field: SerializeField]
        public Font font { get; set; }

        public int fontSize { get; set; } = 14;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514,
    }

    public class TMP_FontAsset : ScriptableObject
    {
        public static TMP_FontAsset CreateFontAsset(Font font)
        {
            // Only the font's name is kept and no glyph atlas is built, unlike TextMesh Pro's
            // CreateFontAsset.
            return new TMP_FontAsset { name = font.name };
        }
    }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";

        public TMP_FontAsset font { get; set; }

        public float fontSize { get; set; } = 36f;

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = "";

        public int characterLimit { get; set; }
    }
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public VignetteComponent m_Vignette = new VignetteComponent();
        public ColorGradingComponent m_ColorGrading = new ColorGradingComponent();
    }

    public class PostProcessingModel
    {
        public bool enabled { get; set; }
    }

    public class PostProcessingComponent<T> where T : PostProcessingModel, new()
    {
        public T model { get; } = new T();
    }

    public class VignetteComponent : PostProcessingComponent<VignetteModel>
    {
    }

    public class ColorGradingComponent : PostProcessingComponent<ColorGradingModel>
    {
    }

    public class VignetteModel : PostProcessingModel
    {
        public Settings m_Settings = new Settings { color = new Color(0f, 0f, 0f, 1f), intensity = 0.45f };

        public struct Settings
        {
            public Color color;
            public float intensity;
        }
    }

    public class ColorGradingModel : PostProcessingModel
    {
        public Settings m_Settings = new Settings { basic = new BasicSettings { saturation = 1f } };
        public bool isDirty;

        public struct Settings
        {
            public BasicSettings basic;
        }

        public struct BasicSettings
        {
            public float saturation;
        }
    }
}
