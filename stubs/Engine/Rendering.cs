// Stand-in for the Unity engine's rendering data, without a renderer: materials, meshes, text
// meshes, fonts, sprites, textures and cameras hold what the scripts set on them. Texture2D
// decodes PNG and JPEG through StbImageSharp.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public int renderQueue = -1;

        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            renderQueue = source.renderQueue;
            ints = new Dictionary<string, int>(source.ints);
            colors = new Dictionary<string, Color>(source.colors);
            keywords = new HashSet<string>(source.keywords);
        }

        public void SetInt(string property, int value) => ints[property] = value;

        public void SetColor(string property, Color value) => colors[property] = value;

        public void EnableKeyword(string keyword) => keywords.Add(keyword);

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;

        [NonSerialized] private Material ownMaterial;

        /// <summary>
        /// This renderer's own copy of its material, made on first use as the engine does.
        /// </summary>
        public Material material
        {
            get
            {
                if (ownMaterial == null || ownMaterial != sharedMaterial)
                    sharedMaterial = ownMaterial = new Material(sharedMaterial ?? new Material());
                return ownMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }

    public class TextMesh : Component
    {
        public string text;

        public Font font;
    }

    public class Camera : Component
    {
    }

    public class Texture2D : Object
    {
        public int width;

        public int height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Decodes a PNG or JPEG into this texture and takes its size; false on data that is not an
        /// image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        public Rect rect;

        public Vector2 pivot;

        public float pixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}
