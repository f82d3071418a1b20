// Stand-in for Unity's UI components (Canvas, CanvasGroup, RectTransformUtility, UnityEngine.UI), written for this project: no pixels are drawn.
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public static class RectTransformUtility
    {
        /// The rectangle of a screen-space canvas element is its position plus its rect, scaled by the
        /// lossy scale; the point is tested as Rect.Contains does (min inclusive, max exclusive).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null)
                return false;
            Vector3 position = rect.position;
            Vector3 scale = rect.lossyScale;
            Rect r = rect.rect;
            float x0 = position.x + r.xMin * scale.x, x1 = position.x + r.xMax * scale.x;
            float y0 = position.y + r.yMin * scale.y, y1 = position.y + r.yMax * scale.y;
            if (x0 > x1) (x0, x1) = (x1, x0);
            if (y0 > y1) (y0, y1) = (y1, y0);
            return screenPoint.x >= x0 && screenPoint.x < x1 && screenPoint.y >= y0 && screenPoint.y < y1;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // A copy gets no listeners added at run time, as Instantiate in Unity copies only what is serialized.
        internal override void OnCloned()
        {
            base.OnCloned();
            onClick = new ButtonClickedEvent();
        }
    }
}
