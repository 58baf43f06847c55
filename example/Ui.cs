// 003: a UI on a canvas, driven by a Lugh event system with a gamepad and a mouse module fed by the legacy input,
// with two buttons and a toggle whose events print.
using System;
using System.Collections.Generic;
using RaltaRix;
using RaltaRix.Lugh;
using UnityEngine;
using UnityEngine.UI;

static partial class Program
{
    /// <summary>
    /// Shared with BuildGameUi, which parents its panels to this canvas, so BuildUi has to run
    /// first, as BuildScene orders it.
    /// </summary>
    static GameObject canvas;

    /// <summary>
    /// Builds a UI object that Make registers under its name, placed at position and sized within
    /// parent. Parent may be null, as for the item prefab in BuildGameUi, which leaves the object
    /// at the scene root.
    /// </summary>
    static RectTransform UiObject(string name, Transform parent, Vector2 position, Vector2 size, params Type[] components)
    {
        // RectTransform goes first into the component list so the new object's transform is a
        // RectTransform, which the cast below relies on.
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        var go = Make(name, null, types.ToArray());
        var rt = (RectTransform)go.transform;
        // With worldPositionStays false, the anchored position and size set next are taken
        // relative to the new parent, not converted from world space.
        rt.SetParent(parent, false);
        rt.anchoredPosition = position;
        rt.sizeDelta = size;
        return rt;
    }

    /// <summary>
    /// Every control is a 200 by 50 Image on the canvas whose highlight events print; callers add
    /// their own trigger or toggle listeners to the returned control.
    /// </summary>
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
        // Fire1 is what the mousedown and mouseup commands press, so mouse clicks reach the event
        // system as the Click action.
        input.actionMappings.Add(new ActionMapping { input = "Fire1", action = "Click" });
        var gamepad = eventSystem.AddComponent<LughGamepadModule>();
        gamepad.input = input;
        gamepad.focusActions.Add("Submit");
        gamepad.broadcastActions.Add("Cancel");
        var mouse = eventSystem.AddComponent<LughMouseModule>();
        mouse.input = input;
        // The mouse module's focus actions are replaced by field name through EngineHost.Set,
        // whereas the gamepad's list is added to directly.
        EngineHost.Set(mouse, "focusActions", new List<string> { "Click" });
        var system = eventSystem.AddComponent<LughEventSystem>();
        // Modules are added gamepad first, then mouse; the frame watch at the end of this method
        // prints whenever the system's activeModule changes.
        system.modules.Add(gamepad);
        system.modules.Add(mouse);
        eventSystem.SetActive(true);

        Control<LughButton>("ButtonA", new Vector2(0, 100)).onTrigger.AddListener(() => Console.WriteLine("ButtonA: trigger"));
        Control<LughButton>("ButtonB", new Vector2(0, 0)).onTrigger.AddListener(() => Console.WriteLine("ButtonB: trigger"));
        var toggle = Control<LughToggle>("Toggle", new Vector2(0, -100));
        toggle.onToggle.AddListener(v => Console.WriteLine($"Toggle: {(v ? "on" : "off")}"));

        // A shortcut on the broadcast action Cancel.
        var shortcut = Make("CancelShortcut").AddComponent<LughActionTrigger>();
        shortcut.action = "Cancel";
        shortcut.onTrigger.AddListener(() => Console.WriteLine("CancelShortcut: trigger"));

        // UI flags: the project's settings asset, found by Resources under "Lugh", lists them. The toggle opens the
        // menu panel, which raises the flag Menu while open; the hint panel opens while the flag is set.
        var flags = ScriptableObject.CreateInstance<TagCatalog>();
        var menuFlag = ScriptableObject.CreateInstance<TagAsset>();
        // The asset's name is the flag's key: menu.flags and the hint's filter below both index it
        // as "Menu".
        menuFlag.name = "Menu";
        flags.assets.Add(menuFlag);
        var settings = ScriptableObject.CreateInstance<LughSettings>();
        settings.uiFlags = flags;
        // Registered before pattern.filter.LoadCatalog runs below, while the menu panel takes the
        // catalog directly instead.
        EngineHost.AddResource("Lugh", settings);

        var menu = UiObject("MenuPanel", canvas.transform, new Vector2(400, 0), new Vector2(300, 300)).gameObject.AddComponent<LughPanel>();
        menu.flags.catalog = settings.uiFlags;
        menu.flags["Menu"] = true;
        // TransitionOpen and TransitionClose are added as method-group listeners, so toggling on
        // opens the menu and toggling off closes it.
        toggle.onToggleOn.AddListener(menu.TransitionOpen);
        toggle.onToggleOff.AddListener(menu.TransitionClose);
        var hintObject = UiObject("MenuHint", canvas.transform, new Vector2(-400, 0), new Vector2(300, 100)).gameObject;
        hintObject.SetActive(false);
        var hint = hintObject.AddComponent<LughPanel>();
        hint.keepActive = true;
        var flagControl = hintObject.AddComponent<LughFlagPanelControl>();
        flagControl.panel = hint;
        flagControl.defaultOpen = LughFlagPanelControl.State.OFF;
        var pattern = new LughFlagPanelControl.Record { filter = new UiFlags() };
        pattern.filter.LoadCatalog();
        pattern.filter["Menu"] = true;
        pattern.open = LughFlagPanelControl.State.ON;
        flagControl.patterns = new List<LughFlagPanelControl.Record> { pattern };
        hintObject.SetActive(true);
        foreach (var panel in new[] { menu, hint })
        {
            // The name is read once here, so each message carries the panel's object name,
            // MenuPanel or MenuHint.
            var panelName = panel.name;
            panel.onOpened.AddListener(() => Console.WriteLine($"{panelName}: opened"));
            panel.onClosed.AddListener(() => Console.WriteLine($"{panelName}: closed"));
        }

        // Starts null, so nothing prints until the event system first reports an active module,
        // and "none" prints if it later goes back to null.
        ILughInputModule last = null;
        // Runs after every simulated frame, after the water report, since BuildWater subscribes to
        // afterFrame earlier.
        afterFrame += () =>
        {
            if (system.activeModule == last) return;
            last = system.activeModule;
            Console.WriteLine($"EventSystem: input module {last?.GetType().Name ?? "none"}");
        };
    }
}
