/*
 * Checks engine helpers: the Safe Animator extensions that skip missing parameters through a
 * parameter cache, AssetFactory building named assets by type, and RuntimeSettings singletons
 * loaded from Resources. The two nested settings types differ only in the SettingsFile attribute
 * that gives a storage key.
 */
using System;
using RaltaRix;
using UnityEngine;
using Xunit;

public class EngineUtilTests : EngineTest
{
    class Settings : RuntimeSettings<Settings>
    {
        public int volume = 3;
        protected override string dialogPath => "Settings";
        protected override string dialogLabel => "Settings";
    }

    [SettingsFile(storageKey = "Game/Settings")]
    class StoredSettings : RuntimeSettings<StoredSettings>
    {
        public int volume = 3;
        protected override string dialogPath => "Settings";
        protected override string dialogLabel => "Settings";
    }

    [Fact]
    public void AnimatorParametersAreSetOnlyWhenTheyExist()
    {
        AnimatorX.Clear();
        var go = new GameObject("Actor");
        var animator = go.AddComponent<Animator>();
        animator.AddParameter("Open", AnimatorControllerParameterType.Bool);
        animator.AddParameter("Speed", AnimatorControllerParameterType.Float);

        animator.SetBoolSafe("Open", true);
        animator.SetFloatSafe("Speed", 2.5f);
        // A missing name is skipped without logging, and the getter returns the given default, 7.
        animator.SetBoolSafe("Missing", true);
        Assert.True(animator.GetBoolSafe("Open"));
        Assert.Equal(2.5f, animator.GetFloatSafe("Speed"));
        Assert.Equal(7, animator.GetIntegerSafe("Missing", 7));
        Assert.Empty(log);

        // A parameter added after the cache was filled stays invisible until RefreshParameterCache
        // runs.
        animator.AddParameter("Count", AnimatorControllerParameterType.Int);
        Assert.False(animator.HasParameter("Count"));
        animator.RefreshParameterCache();
        animator.SetIntegerSafe("Count", 4);
        Assert.Equal(4, animator.GetIntegerSafe("Count"));

        var idle = new GameObject("Idle");
        idle.SetActive(false);
        var sleeping = idle.AddComponent<Animator>();
        sleeping.AddParameter("Open", AnimatorControllerParameterType.Bool);
        // On an inactive object the getter returns the supplied default, true.
        Assert.True(sleeping.GetBoolSafe("Open", true));
        idle.SetActive(true);
        sleeping.SetTriggerSafe("Open");
        Assert.True(sleeping.GetBool("Open"));
        idle.SetActive(false);
        // Resetting a trigger while the object is inactive leaves it set.
        sleeping.ResetTriggerSafe("Open");
        Assert.True(sleeping.GetBool("Open"));
    }

    [Fact]
    public void AssetFactoryBuildsNamedAssets()
    {
        var settings = AssetFactory.Build(typeof(Settings), "Defaults");
        Assert.IsType<Settings>(settings);
        Assert.Equal("Defaults", settings.name);
        Assert.IsType<Material>(AssetFactory.Build(typeof(Material), "Mat"));
        Assert.Equal("Tex", AssetFactory.Build(typeof(Texture2D), "Tex").name);
        // GameObject is not a supported type, so Build throws.
        Assert.Throws<NotSupportedException>(() => AssetFactory.Build(typeof(GameObject), "Go"));
    }

    [Fact]
    public void RuntimeSettingsLoadTheirFileFromResources()
    {
        Assert.Null(StoredSettings.I);
        var asset = ScriptableObject.CreateInstance<StoredSettings>();
        asset.volume = 8;
        EngineHost.AddResource("Game/Settings", asset);

        Assert.Same(asset, StoredSettings.I);
        Assert.Equal(8, StoredSettings.I.volume);
        Assert.Throws<NullReferenceException>(() => Settings.I);
    }
}
