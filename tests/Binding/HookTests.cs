/*
 * Checks that data hooks raise their events only while enabled. A bool hook reports its value on
 * enable and on each change. A mixed hook watching several keys reports a generic change followed
 * by the name of the key that changed.
 */
using System.Collections.Generic;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class HookTests : BindingTest
{
    [Fact]
    public void BoolHooksFireOnEnableAndOnChange()
    {
        var go = new GameObject("Hook");
        // Listeners are attached while the object is inactive, so the event fired on enable is
        // captured too.
        go.SetActive(false);
        var hook = go.AddComponent<BoolDataHook>();
        hook.binding = Binding("sound");
        hook.onChange.AddListener(v => log.Add($"change {v}"));
        hook.onTrue.AddListener(() => log.Add("true"));
        hook.onFalse.AddListener(() => log.Add("false"));
        go.SetActive(true);
        Change("sound", false);
        go.SetActive(false);
        Change("sound", true);

        // The hook fires for the initial true on enable and for the change to false; the change
        // made while disabled adds nothing.
        Assert.Equal(new[] { "change True", "true", "change False", "false" }, log);
    }

    [Fact]
    public void MixedHooksNameTheKeyThatChanged()
    {
        var go = new GameObject("Hook");
        go.SetActive(false);
        var hook = go.AddComponent<MixedDataHook>();
        // An empty path binds the hook to the whole data root, and only the listed keys are
        // watched.
        hook.binding = Binding("");
        hook.keys.AddRange(new[] { "hp", "name" });
        hook.onAnyChange.AddListener(() => log.Add("any"));
        hook.onPointChange.AddListener(k => log.Add(k));
        go.SetActive(true);

        Change("name", "Hal");
        Change("level", 4);
        Change("hp", 1);
        // "level" is not watched, so its change logs nothing; each watched change logs "any"
        // followed by its key.
        Assert.Equal(new[] { "any", "name", "any", "hp" }, log);
    }
}
