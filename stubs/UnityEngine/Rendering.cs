// Stand-in for Unity's textures, sprites, materials and renderers, written for this project: no pixels are drawn, only what a person would see is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        const float PixelsPerUnit = 100f;
        Vector2 normalizedPivot;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// Sized as the rect at 100 pixels a unit, centred as the pivot places it; z is 0.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / PixelsPerUnit, rect.height / PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - normalizedPivot.x) * size.x, (0.5f - normalizedPivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, normalizedPivot = pivot };
        }

        /// Host side: a blank placeholder sprite named after what it shows, its texture width x height pixels.
        public static Sprite Blank(string name, int width = 100, int height = 100)
        {
            Sprite sprite = Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        /// Host side: a material as the scene's assets would hold it; set name as needed.
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, Color> pair in source.colors)
                colors[pair.Key] = pair.Value;
        }

        /// The main colour, "_Color"; white until set.
        public Color color => colors.TryGetValue("_Color", out Color c) ? c : Color.white;

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
        public bool enabled { get; set; } = true;
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> points = new List<Vector3>();

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        /// Setting it keeps the existing points and adds zero points at the end.
        public int positionCount
        {
            get => points.Count;
            set
            {
                value = Mathf.Max(0, value);
                if (value < points.Count)
                    points.RemoveRange(value, points.Count - value);
                while (points.Count < value)
                    points.Add(Vector3.zero);
            }
        }

        public Vector3 GetPosition(int index) => points[index];

        public int GetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, points.Count);
            points.CopyTo(0, positions, 0, n);
            return n;
        }

        /// Points past positionCount are ignored, as in Unity.
        public void SetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, points.Count);
            for (int i = 0; i < n; i++)
                points[i] = positions[i];
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            points = new List<Vector3>(points);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class ParticleSystem : Component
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
}
