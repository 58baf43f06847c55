// 003: a UI on a canvas, driven by a Lugh event system with a gamepad and a mouse module fed by the legacy input,
// with two buttons and a toggle whose events print.
using System;
using System.Collections.Generic;
using RaltaRix.Lugh;
using UnityEngine;
using UnityEngine.UI;

static partial class Program
{
    static GameObject canvas;

    static RectTransform UiObject(string name, Transform parent, Vector2 position, Vector2 size, params Type[] components)
    {
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        var go = Make(name, null, types.ToArray());
        var rt = (RectTransform)go.transform;
        rt.SetParent(parent, false);
        rt.anchoredPosition = position;
        rt.sizeDelta = size;
        return rt;
    }

    static T Control<T>(string name, Vector2 position) where T : LughControl
    {
        var control = UiObject(name, canvas.transform, position, new Vector2(200, 50), typeof(Image)).gameObject.AddComponent<T>();
        control.onHighlightOn.AddListener(() => Console.WriteLine($"{name}: highlight on"));
        control.onHighlightOff.AddListener(() => Console.WriteLine($"{name}: highlight off"));
        return control;
    }

    static void BuildUi()
    {
        canvas = Make("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));

        // As a scene loads: the event system's parts are in place before it wakes.
        var eventSystem = Make("EventSystem");
        eventSystem.SetActive(false);
        var input = eventSystem.AddComponent<LughLegacyInputSource>();
        input.actionMappings.Add(new ActionMapping { input = "Submit", action = "Submit" });
        input.actionMappings.Add(new ActionMapping { input = "Cancel", action = "Cancel" });
        input.actionMappings.Add(new ActionMapping { input = "Fire1", action = "Click" });
        var gamepad = eventSystem.AddComponent<LughGamepadModule>();
        gamepad.input = input;
        gamepad.focusActions.Add("Submit");
        gamepad.broadcastActions.Add("Cancel");
        var mouse = eventSystem.AddComponent<LughMouseModule>();
        mouse.input = input;
        EngineHost.Set(mouse, "focusActions", new List<string> { "Click" });
        var system = eventSystem.AddComponent<LughEventSystem>();
        system.modules.Add(gamepad);
        system.modules.Add(mouse);
        eventSystem.SetActive(true);

        Control<LughButton>("ButtonA", new Vector2(0, 100)).onTrigger.AddListener(() => Console.WriteLine("ButtonA: trigger"));
        Control<LughButton>("ButtonB", new Vector2(0, 0)).onTrigger.AddListener(() => Console.WriteLine("ButtonB: trigger"));
        Control<LughToggle>("Toggle", new Vector2(0, -100)).onToggle.AddListener(v => Console.WriteLine($"Toggle: {(v ? "on" : "off")}"));

        ILughInputModule last = null;
        afterFrame += () =>
        {
            if (system.activeModule == last) return;
            last = system.activeModule;
            Console.WriteLine($"EventSystem: input module {last?.GetType().Name ?? "none"}");
        };
    }
}
