// Stand-in for the Crest water system's support code that the shallow-water add-on calls: its resources
// (compute shaders, shaders, keywords), helpers, the compute property wrapper (recorded into the command buffer),
// the depth probe, the managed behaviour base and extensions.
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace ValbeBex.Crest
{
    public sealed class WaterResources : Utility.ScriptableSingleton<WaterResources>
    {
        public sealed class ComputeShaders
        {
            public ComputeShader _UpdateSWS = new("UpdateSWS");
            public ComputeShader _LevelTexture = new("LevelTexture");
            public ComputeShader _FlowTexture = new("FlowTexture");
            public ComputeShader _FoamTexture = new("FoamTexture");
        }

        public sealed class ShaderAssets
        {
            public Shader _ShallowWaterSimulationVisualizer = Shader.Find("ShallowWaterSimulationVisualizer");
        }

        public sealed class KeywordSet
        {
            public LocalKeyword LevelTextureCatmullRom;
        }

        public ComputeShaders Compute { get; } = new();
        public ShaderAssets Shaders { get; } = new();
        public KeywordSet Keywords { get; private set; }

        void Awake() => Keywords = new KeywordSet { LevelTextureCatmullRom = new LocalKeyword(Compute._LevelTexture, "LevelTextureCatmullRom") };
    }

    public static class Helpers
    {
        public static Mesh SphereMesh { get; } = new() { name = "Sphere" };

        /// Creates the render texture, or recreates it when the descriptor changed.
        public static void SafeCreateRenderTexture(string name, ref RenderTexture texture, RenderTextureDescriptor descriptor)
        {
            if (texture == null || !texture.descriptor.Equals(descriptor))
            {
                Destroy(texture);
                texture = new RenderTexture(descriptor) { name = name };
            }
            if (!texture.IsCreated()) texture.Create();
        }

        public static void Destroy(UnityEngine.Object @object)
        {
            if (@object == null) return;
            if (@object is RenderTexture texture) texture.Release();
            UnityEngine.Object.Destroy(@object);
        }
    }

    /// Sets a compute kernel's properties and dispatches it, through the command buffer.
    public readonly struct PropertyWrapperCompute
    {
        readonly CommandBuffer _Buffer;
        readonly ComputeShader _Shader;
        readonly int _Kernel;

        public PropertyWrapperCompute(CommandBuffer buffer, ComputeShader shader, int kernel)
        {
            _Buffer = buffer;
            _Shader = shader;
            _Kernel = kernel;
        }

        public void SetTexture(int id, RenderTargetIdentifier value) => _Buffer.SetComputeTextureParam(_Shader, _Kernel, id, value);
        public void SetInteger(int id, int value) => _Buffer.SetComputeIntParam(_Shader, id, value);
        public void SetFloat(int id, float value) => _Buffer.SetComputeFloatParam(_Shader, id, value);
        public void SetVector(int id, Vector4 value) => _Buffer.SetComputeVectorParam(_Shader, id, value);
        public void SetBoolean(int id, bool value) => _Buffer.SetComputeIntParam(_Shader, id, value ? 1 : 0);
        public void SetKeyword(ref LocalKeyword keyword, bool value) => _Buffer.SetKeyword(_Shader, keyword, value);
        public void Dispatch(int x, int y, int z) => _Buffer.DispatchCompute(_Shader, _Kernel, x, y, z);
    }

    /// Captures the depth of the terrain below the water; binds its texture to the shaders that sample it.
    public class DepthProbe : MonoBehaviour
    {
        public static class ShaderIDs
        {
            public static readonly int s_DepthProbe = Shader.PropertyToID("_Crest_DepthProbe");
        }

        [SerializeField] internal Texture _Texture;

        void Awake()
        {
            if (_Texture == null) _Texture = new Texture2D(512, 512) { name = "DepthProbe" };
        }

        public void Bind(PropertyWrapperCompute wrapper) => wrapper.SetTexture(ShaderIDs.s_DepthProbe, _Texture);
    }
}

namespace ValbeBex.Crest.Utility
{
    /// One shared instance of the asset, created when first asked for.
    public abstract class ScriptableSingleton<T> : ScriptableObject where T : ScriptableSingleton<T>
    {
        static T s_Instance;
        public static T Instance => s_Instance != null ? s_Instance : s_Instance = CreateInstance<T>();
    }
}

namespace ValbeBex.Crest.Internal
{
    /// A behaviour managed by T: initialized when enabled, with a late-update callback that T runs each frame.
    public abstract class ManagedBehaviour<T> : MonoBehaviour
    {
        static event Action<T> s_OnLateUpdate;

        internal static void RunLateUpdate(T manager) => s_OnLateUpdate?.Invoke(manager);

        private protected virtual Action<T> OnLateUpdateMethod => null;

        private protected virtual void Initialize() { }

        private protected virtual void OnEnable()
        {
            Initialize();
            if (OnLateUpdateMethod != null) s_OnLateUpdate += OnLateUpdateMethod;
        }

        private protected virtual void OnDisable()
        {
            if (OnLateUpdateMethod != null) s_OnLateUpdate -= OnLateUpdateMethod;
        }
    }

    public static class Extensions
    {
        public static Vector2 XZ(this Vector3 v) => new(v.x, v.z);
        public static void SetBoolean(this Material material, int id, bool value) => material.SetInteger(id, value ? 1 : 0);
    }
}
