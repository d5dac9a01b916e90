// Stands in for Unity's UI beside UnityEngine.cs.
namespace UnityEngine.SceneManagement { }

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }

    public class Image : Component { public Color color; }

    public class Slider : Component
    {
        public float maxValue = 1;
        private float current;
        /// <summary>
        /// The lower bound is fixed at 0 here; Unity clamps to minValue.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp(value, 0, maxValue); }
    }
}
