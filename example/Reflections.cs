// 004: the reflections effect on the camera, and a profile asset that applies its settings to the effect and copies
// them back. After a command that changes them, the settings that changed are printed.
using System;
using System.Globalization;
using System.Linq;
using ShinyScreenSpaceRaytracedReflections;
using UnityEngine;

static partial class Program
{
    static void BuildReflections()
    {
        var effect = Named("Camera").AddComponent<ShinySSRR>();
        var profile = ScriptableObject.CreateInstance<ShinyProfile>();
        profile.name = "Profile";
        assets[profile.name] = profile;
        WatchSettings("Camera ShinySSRR", effect);
        WatchSettings("Profile", profile);
    }

    static void WatchSettings(string label, object settings)
    {
        var fields = settings.GetType().GetFields();
        string[] Read() => fields.Select(f => Convert.ToString(f.GetValue(settings), CultureInfo.InvariantCulture)).ToArray();
        var last = Read();
        afterCommand += () =>
        {
            var now = Read();
            var changed = fields.Select((f, i) => now[i] == last[i] ? null : $"{f.Name} {now[i]}").Where(c => c != null).ToList();
            if (changed.Count > 0) Console.WriteLine($"{label}: {string.Join(", ", changed)}");
            last = now;
        };
    }
}
