/*
 * Gives each test a fresh copy of Lugh's static state, then offers builders for the scene and
 * input that the tests drive. The constructor empties every static dictionary and list on three
 * Lugh types, resets the message bus and clears the suspended flag. BuildEventSystem creates the
 * canvas and an event system whose gamepad and mouse modules read legacy input. Control places new
 * controls under that canvas, so it must be called after BuildEventSystem unless a parent is
 * given. Press, Release and Click set a button and advance frames. Recorder and Probe let a test
 * observe event handling and the Update phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using RaltaRix.Lugh;
using UnityEngine;
using UnityEngine.UI;

/// A play session with Lugh's static state cleared, as a domain reload would, and the scene parts the tests join.
public abstract class LughTest : EngineTest
{
    protected LughTest()
    {
        // Collections are cleared in place, so the same instances stay in the static fields;
        // fields holding anything else, or null, are left as they are.
        foreach (var type in new[] { typeof(LughSystem), typeof(DataBinder), typeof(LughSelectableRegister) })
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.GetValue(null) is IDictionary dictionary) dictionary.Clear();
                else if (field.GetValue(null) is IList list) list.Clear();
        ((RaltaRix.Messaging.MessageBus)typeof(LughSystem).GetField("messageBus", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Reset();
        // The suspended flag is not a collection, so the loop above does not reset it.
        LughSystem.suspended = false;
    }

    protected GameObject canvas;
    protected LughEventSystem system;
    protected LughGamepadModule gamepad;
    protected LughMouseModule mouse;
    protected LughLegacyInputSource input;

    /// A canvas and an event system with a gamepad and a mouse module on the legacy input, as the example builds them.
    protected void BuildEventSystem(Action<GameObject> beforeWake = null)
    {
        canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        var go = new GameObject("EventSystem");
        // The object stays inactive while its components are added and wired, so they wake only at
        // SetActive(true), with mappings, actions and modules already set; beforeWake is the last
        // chance to change them.
        go.SetActive(false);
        input = go.AddComponent<LughLegacyInputSource>();
        input.actionMappings.Add(new ActionMapping { input = "Submit", action = "Submit" });
        input.actionMappings.Add(new ActionMapping { input = "Cancel", action = "Cancel" });
        input.actionMappings.Add(new ActionMapping { input = "Fire1", action = "Click" });
        gamepad = go.AddComponent<LughGamepadModule>();
        gamepad.input = input;
        gamepad.focusActions.Add("Submit");
        gamepad.broadcastActions.Add("Cancel");
        mouse = go.AddComponent<LughMouseModule>();
        mouse.input = input;
        EngineHost.Set(mouse, "focusActions", new List<string> { "Click" });
        system = go.AddComponent<LughEventSystem>();
        system.modules.Add(gamepad);
        system.modules.Add(mouse);
        beforeWake?.Invoke(go);
        go.SetActive(true);
    }

    protected RectTransform UiObject(string name, Transform parent, Vector2 position, Vector2 size, params Type[] components)
    {
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        var rt = (RectTransform)new GameObject(name, types.ToArray()).transform;
        // With the default anchors and pivot of 0.5, anchorReference is the parent rect's position
        // plus half its size, which is the parent's centre, so position is an offset from that
        // centre.
        rt.SetParent(parent, false);
        rt.anchoredPosition = position;
        // With equal anchors, anchorMax minus anchorMin is zero, so sizeDelta is the whole size:
        // 200 x 50 gives a rect of (-100, -25, 200, 50).
        rt.sizeDelta = size;
        return rt;
    }

    /// A control with an image, 200 x 50, at a position relative to the screen's centre (960, 540).
    protected T Control<T>(string name, Vector2 position, Transform parent = null) where T : LughControl
    {
        var control = UiObject(name, parent ?? canvas.transform, position, new Vector2(200, 50), typeof(Image)).gameObject.AddComponent<T>();
        // These go into the same log that Dispose checks, so a test can assert the order of
        // highlight changes among the logged messages.
        control.onHighlightOn.AddListener(() => log.Add($"{name} highlight on"));
        control.onHighlightOff.AddListener(() => log.Add($"{name} highlight off"));
        return control;
    }

    /// A catalog of tag assets with the given names.
    protected static RaltaRix.TagCatalog Catalog(params string[] names)
    {
        var catalog = ScriptableObject.CreateInstance<RaltaRix.TagCatalog>();
        foreach (var n in names)
        {
            var tag = ScriptableObject.CreateInstance<RaltaRix.TagAsset>();
            tag.name = n;
            catalog.assets.Add(tag);
        }
        return catalog;
    }

    protected static T Tags<T>(RaltaRix.TagCatalog catalog, params string[] names) where T : RaltaRix.MultiTag, new()
    {
        var tags = new T { catalog = catalog };
        foreach (var n in names) tags[n] = true;
        return tags;
    }

    protected static RaltaRix.SingleTag Tag(RaltaRix.TagCatalog catalog, string name)
    {
        var tag = new RaltaRix.SingleTag { catalog = catalog };
        tag[name] = true;
        return tag;
    }

    /// A serialized field's value, as the inspector shows it.
    protected static T Serialized<T>(object target, string field)
    {
        // GetField does not return private fields declared on a base type, so each type is
        // searched with DeclaredOnly; the most derived declaration of the name wins.
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is { } f)
                return (T)f.GetValue(target);
        throw new MissingFieldException(field);
    }

    protected void Press(string button, int frames = 1)
    {
        // The button stays down across the frames until Release sets it up again.
        Input.SetButton(button, true);
        EngineHost.Frames(frames);
    }

    protected void Release(string button, int frames = 1)
    {
        Input.SetButton(button, false);
        EngineHost.Frames(frames);
    }

    protected void Click(string button = "Fire1")
    {
        // Click is one frame down, then one frame up.
        Press(button);
        Release(button);
    }
}

/// Records the events of type T that reach its object, and answers them with a fixed result.
public class Recorder<T> : MonoBehaviour, RaltaRix.Lugh.ILughEventHandler<T> where T : struct
{
    public readonly List<T> events = new();
    public bool result = true;
    public System.Action<T> onHandle;

    public bool Handle(T eventData)
    {
        // The event is recorded before onHandle runs, so the callback already sees it in the list;
        // result is returned whatever the callback does.
        events.Add(eventData);
        onHandle?.Invoke(eventData);
        return result;
    }

    bool RaltaRix.Lugh.ILughEventHandler<T>.enabled => enabled;
}

/// Runs a check during the frame's Update, where the components read their input.
public class Probe : MonoBehaviour
{
    public System.Action onUpdate;
    void Update() => onUpdate?.Invoke();
}
