/*
 * Drives a shallow water simulation through whole engine frames and checks the compute dispatches,
 * uniform values and copies recorded in the water renderer's command buffer. It also checks the
 * simulation's registration as an input to the water LODs, and the texture sizes it allocates.
 * Each test builds a simulation through the helper, so its fields are set before the object wakes.
 * Frame deltas are chosen so that step counts, fade weights and velocity limits can be worked out
 * by hand.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using ValbeBex.Crest;
using ValbeBex.Crest.ShallowWater;
using Xunit;

public class ShallowWaterTests : EngineTest
{
    readonly WaterRenderer water;
    readonly Transform camera;

    /// <summary>
    /// The renderer's viewpoint is the camera transform, which the culling test moves to push the
    /// simulation out of range.
    /// </summary>
    public ShallowWaterTests()
    {
        camera = new GameObject("Camera").transform;
        water = new GameObject("Water").AddComponent<WaterRenderer>();
        water.Viewpoint = camera;
    }

    /// As a scene loads it: components in place, fields set, then the object wakes.
    ShallowWaterSimulation Simulation(Action<ShallowWaterSimulation> setup = null, bool probe = true, Vector3 position = default)
    {
        var go = new GameObject("Shallow");
        go.transform.position = position;
        // The object stays inactive while components are added and setup runs, so the simulation
        // only wakes and registers with settings already in place.
        go.SetActive(false);
        if (probe) go.AddComponent<DepthProbe>();
        var sim = go.AddComponent<ShallowWaterSimulation>();
        setup?.Invoke(sim);
        go.SetActive(true);
        return sim;
    }

    CommandBuffer Buffer => water.Buffer;
    /// <summary>
    /// Each simulation step records one height-update dispatch, so counting them gives the steps
    /// taken in the last frame.
    /// </summary>
    int Steps => Buffer.Dispatches.Count(d => d.kernel == "CrestUpdateHeight");
    int[] Kernels(string kernel) => Buffer.Dispatches.Where(d => d.kernel == kernel).Select(d => d.z).ToArray();

    /// <summary>
    /// Finds the last float parameter whose recorded text names this uniform and returns the value
    /// held in its third argument.
    /// </summary>
    float FloatUniform(string name) => (float)Buffer.commands.Last(c => c.name == "SetComputeFloatParam" && c.text.Contains("." + name + " =")).args[2];

    [Fact]
    public void SimulationStepsAndInjectsIntoTheWaterEachFrame()
    {
        var sim = Simulation();

        EngineHost.Frame(0.016f);

        // With the default 0.01 s step, 0.016 s of water time needs two steps, and the delta
        // uniform stays at the fixed step.
        Assert.Equal(2, Steps);
        Assert.Equal((128, 128), (Buffer.Dispatches.First().x, Buffer.Dispatches.First().y));
        Assert.Equal(new[] { 7 }, Kernels("CrestInjectShape"));
        Assert.Equal(new[] { 7 }, Kernels("CrestInjectFlow"));
        Assert.Equal(new[] { 7 }, Kernels("CrestInjectFoam"));
        Assert.Equal(0.01f, FloatUniform("_Crest_SimulationDeltaTime"));
        // The limit equals 0.5 × 0.0625 / time step, which is 3.125 for a 0.01 s step, as the
        // zero-step test also shows.
        Assert.Equal(3.125f, FloatUniform("_Crest_MaximumVelocity"));
        // Initialization is dispatched once on the first frame, and by default the simulation
        // feeds animated waves rather than level.
        Assert.Equal(1, Kernels("CrestInitialize").Length);
        Assert.Contains((MonoBehaviour)sim, AnimatedWavesLod.s_Inputs.Select(i => i.Component));
        Assert.Empty(LevelLod.s_Inputs);
        Assert.Empty(log);
    }

    [Fact]
    public void ResolutionFollowsWidthTexelSizeAndTheCap()
    {
        Assert.Equal(1024, Simulation().Resolution);
        Assert.Equal(100, Simulation(s => { s.Width = 10; s.TexelSize = 0.1f; }).Resolution);
        // A width of 10.05 at one unit per texel rounds up to 11, so a partial texel still counts.
        Assert.Equal(11, Simulation(s => { s.Width = 10.05f; s.TexelSize = 1f; }).Resolution);
        var capped = Simulation(s => s.MaximumResolution = 256);
        Assert.Equal(256, capped.Resolution);
        // The cap applies both to the reported resolution and to the allocated height texture.
        Assert.Equal(256, capped._Height0.width);
    }

    [Fact]
    public void StepsCarryTheDebtOfTheWaterTime()
    {
        Simulation(s => s.TimeStep = 0.01f);
        var steps = new int[4];
        for (var i = 0; i < 4; i++)
        {
            EngineHost.Frame(0.016f);
            steps[i] = Steps;
        }
        // Steps follow accumulated time rounded up: after 0.016, 0.032, 0.048 and 0.064 s the
        // running totals are 2, 4, 5 and 7, which gives 2, 2, 1 and 2 steps per frame.
        Assert.Equal(new[] { 2, 2, 1, 2 }, steps);

        EngineHost.Frame(0f);
        // A frame with no elapsed time takes no steps but still injects the shape.
        Assert.Equal(0, Steps);
        Assert.Contains(Buffer.Dispatches, d => d.kernel == "CrestInjectShape");
    }

    [Fact]
    public void AZeroTimeStepIsClampedBeforeItsUniforms()
    {
        var sim = Simulation(s => s.TimeStep = 0);

        EngineHost.Frame(0.002f);

        // A zero step is raised to 0.001 before any uniform is set, so 0.002 s takes two steps and
        // the property itself is written back.
        Assert.Equal(0.001f, FloatUniform("_Crest_SimulationDeltaTime"));
        Assert.Equal(0.5f * 0.0625f / 0.001f, FloatUniform("_Crest_MaximumVelocity"), 3);
        Assert.Equal(2, Steps);
        Assert.Equal(0.001f, sim.TimeStep);
    }

    [Fact]
    public void WithoutBlurTheEdgedHeightIsInjected()
    {
        var sim = Simulation(s => s.BlurShapeForRender = false);

        EngineHost.Frame();

        // With blur off, the temporary result is copied into the first height texture, and shape
        // injection then reads that texture.
        Assert.Equal("CopyTexture _Crest_Temporary0 -> " + sim._Height0.name, Buffer.commands.Last(c => c.name == "CopyTexture").text);
        Assert.Contains(Buffer.commands, c => c.text == "CrestInjectShape._Crest_HeightSource = " + sim._Height0.name);
    }

    [Fact]
    public void AnOddMaskBlurKeepsItsLastPass()
    {
        var sim = Simulation(s => s.BlurMaskIterations = 3);

        EngineHost.Frame();

        Assert.Equal(3, Kernels("CrestBlur").Length);
        // Three blur passes end in the temporary texture, so one copy back into the mask follows.
        var copy = Buffer.commands.Single(c => c.name == "CopyTexture" && c.text.Contains("_CrestMask"));
        Assert.Equal("CopyTexture _Crest_Temporary0 -> _CrestMask", copy.text);

        sim.BlurMaskIterations = 2;
        sim.DynamicSeabed = true;
        EngineHost.Frame();
        // After switching to two iterations and a dynamic seabed, no copy into the mask is
        // recorded.
        Assert.DoesNotContain(Buffer.commands, c => c.name == "CopyTexture" && c.text.Contains("_CrestMask"));
    }

    [Fact]
    public void PresetsSetInjectionAndMode()
    {
        var sim = Simulation();
        sim.Mode = ShallowWaterSimulationMode.Baked;

        sim.Preset = ShallowWaterSimulationPreset.Stream;
        // Stream switches injection to level but leaves the baked mode alone.
        Assert.Equal(ShallowWaterSimulationInjection.Level, sim.InjectShape);
        Assert.Equal(ShallowWaterSimulationMode.Baked, sim.Mode);

        sim.Preset = ShallowWaterSimulationPreset.Shoreline;
        Assert.Equal((ShallowWaterSimulationInjection.Waves, ShallowWaterSimulationMode.RealTime), (sim.InjectShape, sim.Mode));

        sim.InjectShape = ShallowWaterSimulationInjection.Level;
        sim.Preset = ShallowWaterSimulationPreset.Shoreline;
        // Shoreline is already the preset, so assigning it again leaves the manual level injection
        // in place.
        Assert.Equal(ShallowWaterSimulationInjection.Level, sim.InjectShape);
    }

    [Fact]
    public void ResetAppliesResolutionAndInjection()
    {
        var sim = Simulation();
        EngineHost.Frame();
        sim.Width = 32;
        sim.Preset = ShallowWaterSimulationPreset.Stream;

        // The new width and injection only take effect after the reset: 32 units give 512 texels,
        // initialization runs again, and the input moves from animated waves to level.
        sim.ResetSimulation();
        EngineHost.Frame();

        Assert.Equal(512, sim.Resolution);
        Assert.Equal(512, sim._Height0.width);
        Assert.Equal(1, Kernels("CrestInitialize").Length);
        Assert.Equal(new[] { 7 }, Kernels("CrestInjectLevel"));
        Assert.Empty(AnimatedWavesLod.s_Inputs);
        Assert.Single(LevelLod.s_Inputs);
    }

    [Fact]
    public void InputsJoinTheLodsWhenEnabledAndLeaveWhenDisabled()
    {
        var sim = Simulation(s => { s.InjectShape = ShallowWaterSimulationInjection.Level; s.InjectFoam = false; });
        // Registration happens as the object is enabled, before any frame; with foam off no foam
        // input joins or dispatches.
        Assert.Single(LevelLod.s_Inputs);
        Assert.Single(FlowLod.s_Inputs);
        EngineHost.Frame();
        Assert.Empty(Kernels("CrestInjectFoam"));
        Assert.Single(Kernels("CrestInjectFlow"));

        sim.enabled = false;
        Assert.Empty(LevelLod.s_Inputs.Concat(FlowLod.s_Inputs).Concat(FoamLod.s_Inputs));

        // Without a depth probe nothing is dispatched and its waves input is disabled until direct
        // probe sampling is turned off.
        var unprobed = Simulation(probe: false);
        EngineHost.Frame();
        Assert.Empty(Buffer.Dispatches);
        Assert.False(AnimatedWavesLod.s_Inputs.Single().Enabled);
        unprobed.SampleDepthProbeDirectly = false;
        EngineHost.Frame();
        Assert.NotEmpty(Buffer.Dispatches);
    }

    [Fact]
    public void DistanceCullingFadesTheSimulationOut()
    {
        Simulation(s => s.CullTransitionSpeed = 1f);
        camera.position = new Vector3(200, 0, 0);

        EngineHost.Frame(0.5f);
        // Out of range, the weight falls by transition speed × delta, 1 − 0.5 = 0.5, and it
        // reaches zero on the next frame, when dispatches stop.
        Assert.Equal(0.5f, FloatUniform("_Crest_Weight"));
        EngineHost.Frame(0.5f);
        Assert.Empty(Buffer.Dispatches);

        camera.position = Vector3.zero;
        EngineHost.Frame(0.25f);
        // Back in range, the weight rises from zero by 0.25 in a 0.25 s frame.
        Assert.Equal(0.25f, FloatUniform("_Crest_Weight"));
    }

    [Fact]
    public void BakedModeDrawsTheAssignedTextures()
    {
        var level = new Texture2D(64, 64) { name = "BakedLevel" };
        var flow = new Texture2D(64, 64) { name = "BakedFlow" };
        var sim = Simulation(s =>
        {
            s.Mode = ShallowWaterSimulationMode.Baked;
            s.InjectShape = ShallowWaterSimulationInjection.Level;
            s.LevelTexture = level;
            s.FlowTexture = flow;
        });

        EngineHost.Frame();

        // Baked mode allocates no height texture and issues one draw each for the assigned level
        // and flow textures.
        Assert.Null(sim._Height0);
        Assert.Equal(new[] { ("kernel 0", 32, 32, 7), ("kernel 0", 32, 32, 7) }, Buffer.Dispatches.ToArray());
        Assert.Contains(Buffer.commands, c => c.text == "kernel 0._Crest_Texture = BakedLevel");
        Assert.Contains(Buffer.commands, c => c.text == "kernel 0._Crest_Texture = BakedFlow");
        Assert.Contains(Buffer.commands, c => c.text == "LevelTexture keyword LevelTextureCatmullRom = False");
    }

    [Fact]
    public void BakedWavesHaveNothingToInjectAndDoNotThrow()
    {
        Simulation(s => s.Mode = ShallowWaterSimulationMode.Baked);

        EngineHost.Frame();

        // Baked mode with the default wave injection issues no dispatches and logs nothing.
        Assert.Empty(log);
        Assert.Empty(Buffer.Dispatches);
    }

    [Fact]
    public void FootprintLookupAndTheVisualizer()
    {
        var sim = Simulation(s => { s.Width = 10; s.MaximumDisplacementVertical = 1.5f; }, position: new Vector3(100, 0, 0));
        // The footprint spans x from 95 to 105; a query starting at 104 overlaps it, while one
        // starting exactly at the 105 edge finds nothing.
        Assert.Same(sim, ShallowWaterSimulation.Get(new Rect(104, -1, 2, 2)));
        Assert.Null(ShallowWaterSimulation.Get(new Rect(105, -1, 2, 2)));
        Assert.Equal(new Rect(95, -5, 10, 10), sim.Rect);

        var visualizer = new GameObject("Visualizer");
        visualizer.transform.position = new Vector3(104, 0, 0);
        visualizer.AddComponent<ShallowWaterVisualizer>();
        EngineHost.Frame();

        // A visualizer inside the footprint passes the simulation's vertical displacement to the
        // water and draws one mesh at its own position, bound to the second height texture.
        Assert.Equal(1.5f, water.MaximumVerticalDisplacement);
        var (material, mesh, _, matrix) = Graphics.renderedMeshes.Single();
        Assert.Equal(new Vector3(104, 0, 0), matrix.MultiplyPoint3x4(Vector3.zero));
        Assert.Same(sim._Height1, material.GetTexture(Shader.PropertyToID("_Crest_Height")));
        Assert.Equal(10f, material.GetFloat(Shader.PropertyToID("_Crest_DomainWidth")));
        Assert.Equal(new Vector4(100, -2, 0, 0), material.GetVector(Shader.PropertyToID("_Crest_DomainOrigin")));
        Assert.Equal(1, material.GetInteger(Shader.PropertyToID("_Crest_RenderFinalHeight")));

        visualizer.transform.position = new Vector3(300, 0, 0);
        Graphics.renderedMeshes.Clear();
        EngineHost.Frame();
        // Moved outside every footprint, the visualizer draws nothing.
        Assert.Empty(Graphics.renderedMeshes);
    }
}
