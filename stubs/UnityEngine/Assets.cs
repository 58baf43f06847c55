// Stand-in for Unity's asset types that the project names (textures, materials, shaders, meshes) and the
// rendering enums; they hold the values the code sets and reads, nothing is drawn.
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

        public static Texture2D blackTexture { get; } = new(4, 4) { name = "black" };
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new();
        internal static readonly List<string> names = new();

        /// <summary>
        /// Always returns a new shader with the given name, where Unity returns null when no shader
        /// by that name is found.
        /// </summary>
        public static Shader Find(string name) => new() { name = name };

        /// Stable and distinct: the same name always gives the same id.
        public static int PropertyToID(string name)
        {
            if (ids.TryGetValue(name, out var id)) return id;
            names.Add(name);
            return ids[name] = names.Count - 1;
        }

        internal static string NameOf(int id) => id >= 0 && id < names.Count ? names[id] : id.ToString();
    }

    /// Holds the properties set on it.
    public class Material : Object
    {
        private readonly Dictionary<int, object> properties = new();
        public Material(Shader shader) => this.shader = shader;
        public Shader shader { get; set; }
        public void SetTexture(int nameID, Texture value) => properties[nameID] = value;
        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public void SetInteger(int nameID, int value) => properties[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => properties[nameID] = value;
        public Texture GetTexture(int nameID) => properties.TryGetValue(nameID, out var v) ? v as Texture : null;
        public float GetFloat(int nameID) => properties.TryGetValue(nameID, out var v) && v is float f ? f : 0f;
        public int GetInteger(int nameID) => properties.TryGetValue(nameID, out var v) && v is int i ? i : 0;
        public Vector4 GetVector(int nameID) => properties.TryGetValue(nameID, out var v) && v is Vector4 f ? f : Vector4.zero;
    }

    public class Mesh : Object { }

    public enum SpriteAlignment { Center, TopLeft, TopCenter, TopRight, LeftCenter, RightCenter, BottomLeft, BottomCenter, BottomRight, Custom }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}
