// The host of the example: it plays Unity's part. It builds one scene from the project's components, joined as a
// user would join them in the editor, then reads commands from stdin and prints what the components log or raise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

static partial class Program
{
    static readonly Dictionary<string, GameObject> objects = new();
    /// Assets that the scene's objects reference, by name, as the project window lists them.
    static readonly Dictionary<string, UnityEngine.Object> assets = new();
    static readonly Dictionary<string, Action<string[]>> commands = new();
    /// Runs after each command: prints what changed in the parts' state.
    static event Action afterCommand;

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        objects[name] = go;
        return go;
    }

    static GameObject Named(string name)
        => objects.TryGetValue(name, out var go) && go != null ? go : throw new ArgumentException($"no object named '{name}'");

    static Component ComponentOf(string name, string type)
        => Named(name).GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == type) ?? throw new ArgumentException($"{name} has no {type}");

    /// A registered asset of that type, or else the object's component.
    static UnityEngine.Object Target(string name, string type)
        => assets.TryGetValue(name, out var asset) && asset.GetType().Name == type ? asset : ComponentOf(name, type);

    static void BuildScene()
    {
        // 001: the expression evaluator's test component.
        Make("Test").AddComponent<Test>();
        BuildCloth();
        BuildWater();
        BuildReflections();
        BuildUi();
        BuildGameUi();
    }

    static void Main()
    {
        commands["frame"] = a =>
        {
            var dt = a.Length > 1 ? float.Parse(a[1], CultureInfo.InvariantCulture) : 1f / 60f;
            for (var i = 0; i < (a.Length > 0 ? int.Parse(a[0]) : 1); i++)
            {
                EngineHost.Frame(dt);
                afterFrame?.Invoke();
            }
        };
        commands["press"] = a => Input.SetButton(a[0], true);
        commands["release"] = a => Input.SetButton(a[0], false);
        commands["axis"] = a => Input.SetAxis(a[0], float.Parse(a[1], CultureInfo.InvariantCulture));
        commands["mouse"] = a => Input.mousePosition = new Vector3(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture));
        // The mouse's left button, as Unity's default input settings name it.
        commands["mousedown"] = a => Input.SetButton("Fire1", true);
        commands["mouseup"] = a => Input.SetButton("Fire1", false);
        commands["scroll"] = a => Input.Scroll(new Vector2(0, float.Parse(a[0], CultureInfo.InvariantCulture)));
        commands["active"] = a => Named(a[0]).SetActive(a[1] == "on");
        commands["set"] = a => EngineHost.Set(Target(a[0], a[1]), a[2], string.Join(" ", a.Skip(3)));
        commands["call"] = a =>
        {
            var component = Target(a[0], a[1]);
            var method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == a[2] && m.GetParameters().Length == a.Length - 3)
                ?? throw new ArgumentException($"{a[1]} has no public method {a[2]} taking {a.Length - 3} argument(s)");
            // An object's name stands for its component of the parameter's type, as an inspector reference would.
            var args = method.GetParameters().Select((p, i) => typeof(Component).IsAssignableFrom(p.ParameterType)
                ? Named(a[3 + i]).GetComponent(p.ParameterType)
                : EngineHost.Convert(a[3 + i], p.ParameterType)).ToArray();
            var result = method.Invoke(component, args);
            if (method.ReturnType != typeof(void)) Console.WriteLine($"{a[2]} returned {result}");
        };
        commands["menu"] = a =>
        {
            if (!EngineHost.ContextMenu(Named(a[0]), string.Join(" ", a.Skip(1))))
                Console.WriteLine($"{a[0]} has no menu item '{string.Join(" ", a.Skip(1))}'");
        };
        BuildScene();
        Console.WriteLine("commands: " + string.Join(", ", commands.Keys.Append("quit")));
        afterCommand?.Invoke();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            Console.WriteLine("> " + line);
            if (parts[0] == "quit") break;
            if (!commands.TryGetValue(parts[0], out var command))
            {
                Console.WriteLine($"unknown command '{parts[0]}'");
                continue;
            }
            try
            {
                command(parts.Skip(1).ToArray());
                afterCommand?.Invoke();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e is System.Reflection.TargetInvocationException ? e.InnerException : e).Message);
            }
        }
    }
}
