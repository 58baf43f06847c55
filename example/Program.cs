// The host of the example: it plays Unity's part. It builds one scene from the project's components, joined as a
// user would join them in the editor, then reads commands from stdin and prints what the components log or raise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class Program
{
    static readonly Dictionary<string, GameObject> objects = new();
    static readonly Dictionary<string, Action<string[]>> commands = new();

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        objects[name] = go;
        return go;
    }

    static GameObject Named(string name)
        => objects.TryGetValue(name, out var go) && go != null ? go : throw new ArgumentException($"no object named '{name}'");

    static void BuildScene()
    {
        // 001: the expression evaluator's test component.
        Make("Test").AddComponent<Test>();
    }

    static void Main()
    {
        BuildScene();
        commands["frame"] = a => EngineHost.Frames(a.Length > 0 ? int.Parse(a[0]) : 1);
        commands["menu"] = a =>
        {
            if (!EngineHost.ContextMenu(Named(a[0]), string.Join(" ", a.Skip(1))))
                Console.WriteLine($"{a[0]} has no menu item '{string.Join(" ", a.Skip(1))}'");
        };
        Console.WriteLine("commands: " + string.Join(", ", commands.Keys.Append("quit")));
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
            }
            catch (Exception e) when (e is ArgumentException or FormatException or IndexOutOfRangeException or MissingMemberException)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }
}
