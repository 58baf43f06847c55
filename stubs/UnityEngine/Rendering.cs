// Stand-in for Unity's rendering API as the project calls it: compute shaders, render textures, command buffers
// and Graphics. Calls are recorded, not executed; the values the code reads back (a render texture's size,
// kernel indices, property ids) are real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RFloat = 14, RGFloat = 12, RHalf = 15 }

    public struct RenderTextureDescriptor
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureDimension dimension { get; set; }
        public int volumeDepth { get; set; }
        public RenderTextureFormat colorFormat { get; set; }
        public bool enableRandomWrite { get; set; }
        public int msaaSamples { get; set; }
        public int mipCount { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(RenderTextureDescriptor desc) => descriptor = desc;
        public RenderTextureDescriptor descriptor { get; }
        /// <summary>
        /// The width and height setters discard the value, unlike Unity, where they resize a render
        /// texture that has not been created yet.
        /// </summary>
        public override int width { get => descriptor.width; set { } }
        public override int height { get => descriptor.height; set { } }
        private bool created;
        public bool IsCreated() => created;
        /// <summary>
        /// Nothing is allocated here, so Create always succeeds and returns true.
        /// </summary>
        public bool Create() => created = true;
        public void Release() => created = false;
    }

    public class ComputeShader : Object
    {
        private readonly List<string> kernels = new();

        /// Stand-in: a compute shader asset with this name.
        public ComputeShader(string name) => this.name = name;

        /// Stable and distinct per shader: the same kernel name always gives the same index.
        public int FindKernel(string kernelName)
        {
            // Any kernel name gets an index, added the first time it is looked up. Unity instead
            // reports an error when the shader has no kernel with that name.
            var index = kernels.IndexOf(kernelName);
            if (index >= 0) return index;
            kernels.Add(kernelName);
            return kernels.Count - 1;
        }

        public string KernelName(int index) => index >= 0 && index < kernels.Count ? kernels[index] : $"kernel {index}";
    }

    public readonly struct LocalKeyword
    {
        public LocalKeyword(ComputeShader shader, string name)
        {
            this.shader = shader;
            this.name = name;
        }
        public ComputeShader shader { get; }
        public string name { get; }
    }

    public struct RenderParams
    {
        public RenderParams(Material mat) => material = mat;
        public Material material { get; set; }
    }

    public static class Graphics
    {
        /// What was asked to be drawn, in order; the host reads and clears it.
        public static readonly List<(Material material, Mesh mesh, int submesh, Matrix4x4 matrix)> renderedMeshes = new();

        public static void RenderMesh(ref RenderParams rparams, Mesh mesh, int submeshIndex, Matrix4x4 objectToWorld)
            => renderedMeshes.Add((rparams.material, mesh, submeshIndex, objectToWorld));
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }

    /// EngineHost.Reset calls these methods, as the engine does when a play session starts.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;
        public RuntimeInitializeLoadType loadType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) => componentMenu = menuName;
        public AddComponentMenu(string menuName, int order) : this(menuName) => componentOrder = order;
        public string componentMenu { get; }
        public int componentOrder { get; }
    }
}

namespace UnityEngine.Rendering
{
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5 }

    /// A render target: a render texture, a texture or a temporary named by a property id. Equal when they name
    /// the same target.
    public readonly struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        private readonly int nameID;
        private readonly Texture texture;

        public RenderTargetIdentifier(int nameID)
        {
            this.nameID = nameID;
            texture = null;
        }

        public RenderTargetIdentifier(Texture tex)
        {
            nameID = -1;
            texture = tex;
        }

        public static implicit operator RenderTargetIdentifier(int nameID) => new(nameID);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new(tex);
        public static bool operator ==(RenderTargetIdentifier a, RenderTargetIdentifier b) => a.Equals(b);
        public static bool operator !=(RenderTargetIdentifier a, RenderTargetIdentifier b) => !a.Equals(b);
        public bool Equals(RenderTargetIdentifier other) => nameID == other.nameID && ReferenceEquals(texture, other.texture);
        public override bool Equals(object obj) => obj is RenderTargetIdentifier other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(nameID, texture);
        public override string ToString() => ReferenceEquals(texture, null) ? Shader.NameOf(nameID) : texture.name;
    }

    /// One recorded command: its name, its arguments, and a readable form.
    public sealed class RecordedCommand
    {
        internal RecordedCommand(string name, string text, object[] args)
        {
            this.name = name;
            this.text = text;
            this.args = args;
        }

        public string name { get; }
        public string text { get; }
        public object[] args { get; }
        public override string ToString() => text;
    }

    /// Records what it is asked to do, in order.
    public class CommandBuffer
    {
        public string name { get; set; }
        public readonly List<RecordedCommand> commands = new();

        private void Record(string command, string text, params object[] args) => commands.Add(new RecordedCommand(command, text, args));
        private static string F(float v) => v.ToString("0.####", CultureInfo.InvariantCulture);
        private static string P(int id) => Shader.NameOf(id);

        public void Clear() => commands.Clear();
        public void BeginSample(string sampleName) => Record("BeginSample", "BeginSample " + sampleName, sampleName);
        public void EndSample(string sampleName) => Record("EndSample", "EndSample " + sampleName, sampleName);
        public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc)
            => Record("GetTemporaryRT", $"GetTemporaryRT {P(nameID)} {desc.width}x{desc.height}", nameID, desc);
        public void ReleaseTemporaryRT(int nameID) => Record("ReleaseTemporaryRT", $"ReleaseTemporaryRT {P(nameID)}", nameID);
        public void CopyTexture(RenderTargetIdentifier src, RenderTargetIdentifier dst) => Record("CopyTexture", $"CopyTexture {src} -> {dst}", src, dst);
        /// <summary>
        /// The element and mip arguments are left out of both the recorded text and the args, so
        /// this command reads the same as a whole-texture copy. In Unity they pick the slice and
        /// mip level to copy.
        /// </summary>
        public void CopyTexture(RenderTargetIdentifier src, int srcElement, int srcMip, RenderTargetIdentifier dst, int dstElement, int dstMip)
            => Record("CopyTexture", $"CopyTexture {src} -> {dst}", src, dst);
        public void GenerateMips(RenderTexture rt) => Record("GenerateMips", "GenerateMips " + rt.name, rt);
        public void SetComputeTextureParam(ComputeShader computeShader, int kernelIndex, int nameID, RenderTargetIdentifier rt)
            => Record("SetComputeTextureParam", $"{computeShader.KernelName(kernelIndex)}.{P(nameID)} = {rt}", computeShader, kernelIndex, nameID, rt);
        public void SetComputeIntParam(ComputeShader computeShader, int nameID, int val)
            => Record("SetComputeIntParam", $"{computeShader.name}.{P(nameID)} = {val}", computeShader, nameID, val);
        public void SetComputeFloatParam(ComputeShader computeShader, int nameID, float val)
            => Record("SetComputeFloatParam", $"{computeShader.name}.{P(nameID)} = {F(val)}", computeShader, nameID, val);
        public void SetComputeVectorParam(ComputeShader computeShader, int nameID, Vector4 val)
            => Record("SetComputeVectorParam", $"{computeShader.name}.{P(nameID)} = ({F(val.x)}, {F(val.y)}, {F(val.z)}, {F(val.w)})", computeShader, nameID, val);
        public void SetKeyword(ComputeShader computeShader, in LocalKeyword keyword, bool value)
            => Record("SetKeyword", $"{computeShader.name} keyword {keyword.name} = {value}", computeShader, keyword, value);
        public void DispatchCompute(ComputeShader computeShader, int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
            => Record("DispatchCompute", $"Dispatch {computeShader.KernelName(kernelIndex)} ({threadGroupsX}, {threadGroupsY}, {threadGroupsZ})",
                computeShader, kernelIndex, threadGroupsX, threadGroupsY, threadGroupsZ);

        /// The recorded dispatches as (kernel name, x, y, z).
        public IEnumerable<(string kernel, int x, int y, int z)> Dispatches
            => commands.Where(c => c.name == "DispatchCompute")
                .Select(c => (((ComputeShader)c.args[0]).KernelName((int)c.args[1]), (int)c.args[2], (int)c.args[3], (int)c.args[4]));
    }
}
