/*
 * Stand-in for Unity's UI and TextMesh Pro: a text and an image that only hold what they show.
 */
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }
}
