// Stand-in for Unity's UI package: the values that the game shows, drawn by nothing.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public float fillAmount;
    }

    public class Slider : Component
    {
        public float minValue;
        public float maxValue;
        public float value;
    }
}
