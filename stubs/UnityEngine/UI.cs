// Stand-in for the Unity engine (not Unity's code): Canvas, UI hit test, Image and Text.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        // True when the point lies in the sizeDelta rectangle centred on rt.position (overlay canvas, screen pixels).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null)
            {
                return false;
            }
            // cam is never read in this stub; Unity uses it to map the point for canvases drawn by
            // a camera, and ignores it for overlay ones.
            Vector3 c = rect.position;
            Vector2 half = rect.sizeDelta / 2f;
            return screenPoint.x >= c.x - half.x && screenPoint.x <= c.x + half.x
                && screenPoint.y >= c.y - half.y && screenPoint.y <= c.y + half.y;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        private Color m_color = Color.white;

        public Color color { get { return m_color; } set { m_color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        private Sprite m_sprite;
        private float m_fillAmount = 1f;

        public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }
        public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        private string m_text = "";
        private int m_fontSize = 14;

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public int fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
    }
}
