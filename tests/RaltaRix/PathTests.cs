/*
 * Checks CmdLineArgs lookups and AssetPath parsing, joining and disk checks. Each AssetPath fact
 * first points Application.dataPath at a fresh temporary folder, because system paths are resolved
 * against the folder above it.
 */
using System;
using System.IO;
using RaltaRix;
using RaltaRix.Editors;
using UnityEngine;
using Xunit;

public class PathTests : EngineTest
{
    [Fact]
    public void CommandLineSwitches()
    {
        // The program path is the first argument, so it is always present, and trimming dashes
        // turns it into a switch name.
        var program = Environment.GetCommandLineArgs()[0].TrimStart('-');

        Assert.True(CmdLineArgs.Has(program));
        // No value follows the switch, so the string is null and the number is 0.
        Assert.Null(CmdLineArgs.GetString(program));
        Assert.Equal(0, CmdLineArgs.GetInt(program));
        Assert.False(CmdLineArgs.Has("no-such-switch"));
        Assert.Equal(0f, CmdLineArgs.GetFloat("no-such-switch"));
    }

    [Fact]
    public void AssetPathsSplitJoinAndCheckTheDisk()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        Application.dataPath = Path.Combine(root, "Assets");
        Directory.CreateDirectory(Path.Combine(root, "Assets", "Tex"));
        File.WriteAllText(Path.Combine(root, "Assets", "Tex", "a.png"), "");

        AssetPath path = "Assets/Tex/a.png";
        // The extension is split off without its dot.
        Assert.Equal(("Assets/Tex", "a", "png"), (path.dir, path.name, path.ext));
        Assert.True(path.isFile);
        Assert.True(path.Exists());
        Assert.False(path.WithExt(".jpg").Exists());
        Assert.Equal("Assets/Tex/b.jpg", (string)path.WithName("b").WithExt(".jpg"));
        Assert.Equal(root + "/Assets/Tex/a.png", path.ToSystemPath());
        Assert.Equal("Assets/Tex/a.png", (string)new AssetPath(root + "/Assets/Tex/a.png"));
        // AsDir yields the containing folder, which is why AsFile then places c.txt inside
        // Assets/Tex.
        var dir = path.AsDir();
        Assert.True(dir.isDir);
        Assert.Equal("Assets/Tex/c.txt", (string)dir.AsFile("c", "txt"));
        // AsFile needs a directory path and AsDir needs a file path; the wrong kind throws
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => path.AsFile("c", "txt"));
        Assert.Throws<InvalidOperationException>(() => dir.AsDir());
        // A null string falls back to the Assets root.
        Assert.Equal("Assets/", (string)new AssetPath((string)null));
    }

    [Fact]
    public void ToParentGivesTheContainingDirectory()
    {
        Application.dataPath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Assets");
        AssetPath path = "Assets/Tex/a.png";

        // The parent of a file is its folder, written with a trailing slash.
        path.ToParent();
        Assert.True(path.isDir);
        Assert.Equal("Assets/Tex/", (string)path);

        path.ToParent();
        Assert.True(path.isDir);
        Assert.Equal("Assets/", (string)path);
    }
}
