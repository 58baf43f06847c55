/*
 * Exercises ReflectionUtils queries, Plugins and Extensions discovery, value access by name and
 * the string helpers, using small nested types. The scans run over this assembly, so the nested
 * types declared here are what they find. The expected list records their order call by call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RaltaRix;
using Xunit;

public class ReflectionTests
{
    public class Base<T> { public int baseField; public static int shared; public int BaseProp { get; set; } }
    public class Derived : Base<string> { public int own; public static int counter = 4; }
    public interface IThing<A, B> { }
    public class Thing : IThing<int, string> { }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)] public class MarkAttribute : Attribute { public string tag; }
    /// <summary>
    /// Both the class and its static method carry the attribute, which lets the class scan and the
    /// method scan be told apart.
    /// </summary>
    [Mark(tag = "plugin")] public class Marked { [Mark(tag = "static")] static void Run() { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class TagAttribute : Attribute { }
    [Tag, Tag] public class Twice { }
    public abstract class AbstractThing { }
    public class Concrete : AbstractThing { }
    public class Titled { public virtual string Title { get; set; } }
    public class Retitled : Titled { public override string Title { get; set; } }

    [Fact]
    public void TypeContractsAndPluginDiscovery()
    {
        Assert.True(ReflectionUtils.Is(typeof(Derived), TypePatterns.CONCRETE, false));
        Assert.True(ReflectionUtils.Is(typeof(AbstractThing), TypePatterns.ABSTRACT, false));
        Assert.True(ReflectionUtils.Is(typeof(ReflectionUtils), TypePatterns.STATIC, false));
        Assert.False(ReflectionUtils.Is(typeof(IThing<,>), TypePatterns.INTERFACE, false));
        // Validate throws ArgumentException when the type does not fit the pattern.
        Assert.Throws<ArgumentException>(() => ReflectionUtils.Validate(typeof(Derived), TypePatterns.ATTRIBUTE, false, "no"));
        Assert.True(ReflectionUtils.IsChildOfRawGeneric(typeof(Derived), typeof(Base<>), out var impl, out var args));
        // The match is the closed Base<string>, and its type arguments come back as an array.
        Assert.Equal((typeof(Base<string>), typeof(string)), (impl, args[0]));
        // A type does not count as its own child.
        Assert.False(ReflectionUtils.IsChildOf(typeof(Derived), typeof(Derived)));
        Assert.True(ReflectionUtils.HasRawGenericContract(typeof(Thing), typeof(IThing<,>), out _, out args));
        Assert.Equal(new[] { typeof(int), typeof(string) }, args);
        Assert.Equal(typeof(string), typeof(Derived).GetRawArg(typeof(Base<>), 0));
        // The chain starts with the type itself and ends with object.
        Assert.Equal(new[] { typeof(Derived), typeof(Base<string>), typeof(object) }, ReflectionUtils.BuildInheritanceChain(typeof(Derived)));
        Assert.Contains("own", ReflectionUtils.BuildTypeMap(typeof(Derived), TypeMaps.UNITY).Keys);
        Assert.Equal("plugin", typeof(Marked).GetAttribute<MarkAttribute>().tag);

        var assembly = typeof(ReflectionTests).Assembly;
        var found = new List<Type>();
        // Only the concrete subclass is reported, not the abstract parent.
        Plugins.ByParent(typeof(AbstractThing), found.Add, assembly);
        // The value passed as b is string, taken from IThing<int, string>.
        Plugins.ByGenericInterface(typeof(IThing<,>), (t, a, b, c) => found.Add(b), assembly);
        // The class scan does not report the attribute placed on the Run method.
        Plugins.ByAttribute<MarkAttribute>((t, a) => found.Add(t), assembly);
        // Twice carries the attribute twice but is reported once.
        Plugins.ByAttribute<TagAttribute>((t, a) => found.Add(t), assembly);
        Assert.Equal(new[] { typeof(Concrete), typeof(string), typeof(Marked), typeof(Twice) }, found);
        var methods = new List<string>();
        // The method scan finds the non-public static Run.
        Extensions.ByAttribute<MarkAttribute>((m, a) => methods.Add(m.Name + ":" + a.tag), assembly);
        Assert.Equal(new[] { "Run:static" }, methods);
        // Passing a class where an interface is expected throws ArgumentException.
        Assert.Throws<ArgumentException>(() => Plugins.ByInterface(typeof(Derived), _ => { }, assembly));
    }

    [Fact]
    public void ValuesByNameAndGenericContainers()
    {
        var d = new Derived { own = 1, baseField = 2 };
        Assert.Equal(2, ReflectionUtils.GetValue<int>(d, "baseField"));
        ReflectionUtils.SetValue(d, "BaseProp", 9);
        Assert.Equal(9, d.BaseProp);
        // Passing a Type reads a static member.
        Assert.Equal(4, ReflectionUtils.GetValue<int>(typeof(Derived), "counter"));
        // An unknown member name throws NotImplementedException.
        Assert.Throws<NotImplementedException>(() => ReflectionUtils.GetValue<int>(d, "missing"));
        Assert.True(ReflectionUtils.HasDataMember(typeof(Derived), "BaseProp", out var canRead, out var canWrite) && canRead && canWrite);
        Assert.IsType<List<int>>(ReflectionUtils.CreateGenericList(typeof(int)));
        var dict = ReflectionUtils.CreateGenericDict(typeof(string), typeof(int));
        Assert.IsType<Dictionary<string, int>>(dict);
    }

    [Fact]
    public void MemberListsDependOnTheFlagsAndHoldEachMemberOnce()
    {
        // FlattenHierarchy brings in the inherited static shared alongside counter.
        var statics = typeof(Derived).GetAllFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
        // Public inherited instance fields appear even without FlattenHierarchy.
        var instance = typeof(Derived).GetAllFields(BindingFlags.Instance | BindingFlags.Public);
        var properties = typeof(Derived).GetAllProperties(BindingFlags.Instance | BindingFlags.Public);

        Assert.Equal(new[] { "counter", "shared" }, statics.Select(f => f.Name).OrderBy(n => n));
        Assert.Equal(new[] { "baseField", "own" }, instance.Select(f => f.Name).OrderBy(n => n));
        Assert.Equal(new[] { "BaseProp" }, properties.Select(p => p.Name));
        var overridden = typeof(Retitled).GetAllProperties(BindingFlags.Instance | BindingFlags.Public);
        // An overridden property appears once, from the overriding class.
        Assert.Equal(typeof(Retitled), Assert.Single(overridden).DeclaringType);
    }

    [Fact]
    public void StringHelpers()
    {
        // Matching ignores case here: assets matches Assets, * covers Art and ? covers e.
        Assert.True("Assets/Art/Hero.png".GlobMatch("assets/*/h?ro.*"));
        Assert.False("Hero.png".GlobMatch("*.jpg"));
        // Upper-case words separated by underscores become capitalised words joined together.
        Assert.Equal("MaxHp", "MAX_HP".ToCamelCase());
        // null gives an empty string.
        Assert.Equal("", ((string)null).ToCamelCase());
        Assert.Equal("Enemy", "Enemy(Clone)".StripClonePostfix());
        Assert.True("".isNOE());
    }
}
