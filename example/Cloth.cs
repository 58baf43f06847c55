// 002: a cloth with its companion and collider children, as a user would set them up in the editor.
using System;
using System.Linq;
using MagicaCloth2;
using RaltaRix.External.MagicaCloth2;
using UnityEngine;

static partial class Program
{
    static void BuildCloth()
    {
        var cloth = Make("Cloth");
        var magica = cloth.AddComponent<MagicaCloth>();
        var companion = cloth.AddComponent<MagicaClothCompanion>();
        // The editor sends Reset when a component is added: the companion picks up the cloth beside it.
        EngineHost.Send(companion, "Reset");
        Make("ColliderA", cloth.transform).AddComponent<ClothSphereCollider>();
        var b = Make("ColliderB", cloth.transform);
        b.AddComponent<ClothSphereCollider>();
        b.SetActive(false);
        var c = Make("ColliderC", cloth.transform);
        c.AddComponent<ClothSphereCollider>();
        c.AddComponent<MagicaClothEvents>();

        var last = "";
        afterCommand += () =>
        {
            var state = $"Cloth colliders: [{string.Join(", ", magica.SerializeData.colliderCollisionConstraint.colliderList.Select(x => x.name))}], data updates: {magica.Process.dataUpdateCount}";
            if (state != last) Console.WriteLine(last = state);
        };
    }
}
