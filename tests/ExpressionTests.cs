/*
 * Checks ExpressionEvaluatorImpl, which evaluates boolean expressions over named float, bool and
 * int variables and throws on malformed text.
 */
using System;
using UnityEngine;
using Xunit;

public class ExpressionTests : EngineTest
{
    [Fact]
    public void TestComponentLogsItsThreeResultsFromTheContextMenu()
    {
        var go = new GameObject("Test");
        go.AddComponent<Test>();

        Assert.True(EngineHost.ContextMenu(go, "TEST"));

        // The Test component logs each of its three results as a bool string.
        Assert.Equal(new[] { "False", "True", "True" }, log);
    }

    [Theory]
    [InlineData("102 == 25", false)]
    [InlineData("!(health < 50.0)", true)]
    [InlineData("speed >= 2.5 || dead", true)]
    [InlineData("speed < 2.5", false)]
    [InlineData("name == \"x\"", false)]
    [InlineData("\"a\" == \"a\"", true)]
    [InlineData("dead != false", false)]
    [InlineData("unknown", false)]
    [InlineData("isAlive && !dead && lives <= 3", true)]
    [InlineData("speed > 2", true)]
    [InlineData("health == 100 && lives < 3.5", true)]
    [InlineData("speed == lives && health > speed && dead != isAlive", true)]
    public void EvaluatesAgainstVariables(string expression, bool expected)
    {
        // Only speed, dead and lives are set here. The expectations also show health reading 100
        // and isAlive reading true, and an unknown name evaluating false. "speed == lives"
        // compares 3f against the int 3 and comes out true.
        var evaluator = new ExpressionEvaluatorImpl();
        evaluator._floatVars["speed"] = 3f;
        evaluator._boolVars["dead"] = false;
        evaluator._intVars["lives"] = 3;

        Assert.Equal(expected, evaluator.EvaluateExpression(expression));
    }

    [Theory]
    [InlineData("health > 1.2.3")]
    [InlineData("health = 5")]
    [InlineData("(isAlive")]
    [InlineData("isAlive && ")]
    [InlineData("a # b")]
    public void RejectsMalformedExpressions(string expression)
    {
        var evaluator = new ExpressionEvaluatorImpl();

        // Any exception type counts as a rejection.
        Assert.ThrowsAny<Exception>(() => evaluator.EvaluateExpression(expression));
    }
}
