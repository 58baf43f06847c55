// Stand-in for the Crest water system's LODs (level of detail data: waves, level, flow, foam) and their inputs,
// written from the shallow-water add-on's calls. Each LOD draws its enabled inputs in queue order.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace ValbeBex.Crest
{
    public interface ILodInput
    {
        bool Enabled { get; }
        bool IsCompute { get; }
        int Queue { get; }
        int Pass { get; }
        Rect Rect { get; }
        MonoBehaviour Component { get; }
        float Filter(WaterRenderer water, int slice);
        void Draw(Lod lod, CommandBuffer buffer, RenderTexture target, int pass = -1, float weight = 1f, int slice = -1);

        static void Attach(ILodInput input, List<ILodInput> inputs)
        {
            inputs.Remove(input);
            inputs.Add(input);
        }

        static void Detach(ILodInput input, List<ILodInput> inputs) => inputs.Remove(input);
    }

    public abstract class Lod
    {
        protected Lod(WaterRenderer water, string name)
        {
            Water = water;
            Target = new RenderTexture(new RenderTextureDescriptor
            {
                width = Resolution, height = Resolution, volumeDepth = SliceCount, dimension = TextureDimension.Tex2DArray, enableRandomWrite = true,
            }) { name = name };
        }

        public WaterRenderer Water { get; }
        /// <summary>
        /// Fixed at 256 in this stub, while Crest's LODs take their resolution from a per-LOD
        /// setting.
        /// </summary>
        public int Resolution => 256;
        /// <summary>
        /// Fixed at 7 in this stub, while in Crest the slice count follows the water renderer's LOD
        /// count.
        /// </summary>
        public int SliceCount => 7;
        public bool Enabled { get; set; } = true;
        public RenderTexture Target { get; }
        public abstract List<ILodInput> Inputs { get; }

        /// Draws the enabled inputs in queue order; compute inputs get the slice count as their last argument.
        internal void BuildCommandBuffer(CommandBuffer buffer)
        {
            foreach (var input in Inputs.OrderBy(i => i.Queue).ToList())
                if (input.Enabled)
                    input.Draw(this, buffer, Target, input.Pass, input.Filter(Water, 0), input.IsCompute ? SliceCount : 0);
        }
    }

    public sealed class AnimatedWavesLod : Lod
    {
        public interface IShapeUpdatable
        {
            void UpdateShape(WaterRenderer water, CommandBuffer buffer);
        }

        internal static readonly List<IShapeUpdatable> s_ShapeUpdatables = new();
        public static readonly List<ILodInput> s_Inputs = new();
        public AnimatedWavesLod(WaterRenderer water) : base(water, "_Crest_AnimatedWavesLod") { }
        public override List<ILodInput> Inputs => s_Inputs;

        public static void Attach(IShapeUpdatable updatable)
        {
            s_ShapeUpdatables.Remove(updatable);
            s_ShapeUpdatables.Add(updatable);
        }

        public static void Detach(IShapeUpdatable updatable) => s_ShapeUpdatables.Remove(updatable);
    }

    public sealed class LevelLod : Lod
    {
        public static readonly List<ILodInput> s_Inputs = new();
        public LevelLod(WaterRenderer water) : base(water, "_Crest_LevelLod") { }
        public override List<ILodInput> Inputs => s_Inputs;
    }

    public sealed class FlowLod : Lod
    {
        public static readonly List<ILodInput> s_Inputs = new();
        public FlowLod(WaterRenderer water) : base(water, "_Crest_FlowLod") { }
        public override List<ILodInput> Inputs => s_Inputs;
    }

    public sealed class FoamLod : Lod
    {
        public static readonly List<ILodInput> s_Inputs = new();
        public FoamLod(WaterRenderer water) : base(water, "_Crest_FoamLod") { }
        public override List<ILodInput> Inputs => s_Inputs;
    }

    public static class LodInput
    {
        public static class ShaderIDs
        {
            public static readonly int s_Weight = Shader.PropertyToID("_Crest_Weight");
        }
    }

    public static class ShaderIDs
    {
        public static readonly int s_Resolution = Shader.PropertyToID("_Crest_Resolution");
        public static readonly int s_Target = Shader.PropertyToID("_Crest_Target");
        public static readonly int s_Texture = Shader.PropertyToID("_Crest_Texture");
        public static readonly int s_TextureSize = Shader.PropertyToID("_Crest_TextureSize");
        public static readonly int s_TexturePosition = Shader.PropertyToID("_Crest_TexturePosition");
        public static readonly int s_TextureRotation = Shader.PropertyToID("_Crest_TextureRotation");
        public static readonly int s_FeatherWidth = Shader.PropertyToID("_Crest_FeatherWidth");
        public static readonly int s_Blend = Shader.PropertyToID("_Crest_Blend");
        public static readonly int s_NegativeValues = Shader.PropertyToID("_Crest_NegativeValues");
    }
}
