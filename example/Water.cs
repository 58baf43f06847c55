// 005: a Crest water with a viewpoint, a shallow-water simulation on a depth probe, and its visualizer. After each
// frame, what the water asked of the GPU that frame is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using ValbeBex.Crest;
using ValbeBex.Crest.ShallowWater;

static partial class Program
{
    /// <summary>
    /// Raised by the frame command once per simulated frame, right after EngineHost.Frame. Handlers
    /// run in subscription order, so this file's water report precedes the UI's module line.
    /// </summary>
    static event Action afterFrame;

    static void BuildWater()
    {
        // This is the object BuildReflections later finds by name to add its effect, so BuildWater
        // must run before it, as BuildScene orders them.
        var camera = Make("Camera");
        camera.transform.position = new Vector3(0, 10, -20);
        var water = Make("Water").AddComponent<WaterRenderer>();
        water.Viewpoint = camera.transform;

        // As a scene loads: the components are in place before the object wakes.
        var shallow = Make("ShallowWater");
        shallow.SetActive(false);
        shallow.AddComponent<DepthProbe>();
        shallow.AddComponent<ShallowWaterSimulation>();
        shallow.SetActive(true);
        var visualizer = Make("Visualizer");
        visualizer.transform.localScale = new Vector3(8, 8, 8);
        visualizer.AddComponent<ShallowWaterVisualizer>();

        // Empty at first, so the first frame prints every detail line.
        var previous = new string[0];
        afterFrame += () =>
        {
            // Detail lines are printed when they differ from the previous frame's.
            var lines = WaterReport(water).Split('\n');
            Console.WriteLine(lines[0]);
            // A line is skipped if it appears anywhere in the previous frame's report, not only at
            // the same position.
            foreach (var line in lines.Skip(1))
                if (!previous.Contains(line)) Console.WriteLine(line);
            previous = lines;
        };
    }

    /// <summary>
    /// Returns the latest value a SetCompute command gave the named uniform. For a command text
    /// ending in "._Crest_Weight = 1" it gives "_Crest_Weight 1". It returns null if no such
    /// command exists, and WaterReport drops that.
    /// </summary>
    static string Uniform(CommandBuffer buffer, string name)
    {
        var set = buffer.commands.LastOrDefault(c => c.name.StartsWith("SetCompute") && c.text.Contains("." + name + " = "));
        return set == null ? null : name + " " + set.text[(set.text.IndexOf(" = ") + 3)..];
    }

    static string WaterReport(WaterRenderer water)
    {
        var buffer = water.Buffer;
        var groups = new List<(string text, int count)>();
        // Consecutive equal dispatches are merged with a count: A, A, B prints as "A x2 | B",
        // while A, B, A stays three groups.
        foreach (var (kernel, x, y, z) in buffer.Dispatches)
        {
            var text = $"{kernel} ({x}, {y}, {z})";
            if (groups.Count > 0 && groups[^1].text == text) groups[^1] = (text, groups[^1].count + 1);
            else groups.Add((text, 1));
        }
        // Each CrestUpdateHeight dispatch counts as one simulation step.
        var steps = buffer.Dispatches.Count(d => d.kernel == "CrestUpdateHeight");
        var uniforms = new[] { "_Crest_Resolution", "_Crest_SimulationDeltaTime", "_Crest_MaximumVelocity", "_Crest_TexelSize", "_Crest_DomainOrigin", "_Crest_Weight" }
            .Select(n => Uniform(buffer, n)).Where(u => u != null);
        // Each LOD's type name loses "Lod", so AnimatedWavesLod is listed as AnimatedWaves,
        // followed by its inputs' object names.
        var inputs = water.Lods.Select(l => $"{l.GetType().Name.Replace("Lod", "")} [{string.Join(", ", l.Inputs.Select(i => i.Component.name))}]");
        // Applying each matrix to the origin yields its translation, the position printed for each
        // drawn mesh.
        var drawn = Graphics.renderedMeshes.Select(d => $"{d.mesh.name} at {d.matrix.MultiplyPoint3x4(Vector3.zero)}").ToList();
        // Clearing after reading means each report lists only the meshes drawn since the previous
        // report.
        Graphics.renderedMeshes.Clear();
        return $"Water frame {Time.frameCount} (dt {Time.deltaTime.ToString("0.####", CultureInfo.InvariantCulture)} s): {steps} simulation step(s), {buffer.Dispatches.Count()} dispatch(es)\n"
            + (groups.Count > 0 ? "  " + string.Join(" | ", groups.Select(g => g.count > 1 ? $"{g.text} x{g.count}" : g.text)) + "\n" : "")
            + (uniforms.Any() ? "  " + string.Join(", ", uniforms) + "\n" : "")
            + $"  LOD inputs: {string.Join(", ", inputs)}; max vertical displacement {water.MaximumVerticalDisplacement}"
            + (drawn.Count > 0 ? $"\n  drawn: {string.Join(", ", drawn)}" : "");
    }
}
