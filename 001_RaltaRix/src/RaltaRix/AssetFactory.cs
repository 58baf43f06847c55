using System;
using System.Runtime.CompilerServices;

namespace RaltaRix
{
    /// <summary>
    /// Utility class used to handle instantiating new assets.
    /// </summary>
    public static class AssetFactory
    {
        /// <summary>
        /// Build an asset of a given type.
        /// </summary>
        /// <param name="type">The type of the asset to build.</param>
        /// <param name="name">The name of the asset to build.</param>
        /// <returns>
        /// The generated asset.
        /// </returns>
        public static UnityEngine.Object Build(Type type, string name)
        {
            // Only ScriptableObject subclasses, Material and Texture2D are built; any other type
            // falls through to the NotSupportedException below.
            UnityEngine.Object asset = null;
            if (ReflectionUtils.IsChildOf(type, typeof(UnityEngine.ScriptableObject)))
                asset = UnityEngine.ScriptableObject.CreateInstance(type);

            if (type == typeof(UnityEngine.Material))
                asset = new UnityEngine.Material(UnityEngine.Shader.Find("Standard"));

            if (type == typeof(UnityEngine.Texture2D))
                asset = new UnityEngine.Texture2D(0,0);

            if (asset != null)
            {
                // The name is set here so every supported branch gets it, not only one.
                asset.name = name;
                return asset;
            }
            throw new NotSupportedException($"Asset type {type.Name} is not supported by the asset factory.");
        }
    }
}
