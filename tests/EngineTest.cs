using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in and the project keep static state, as Unity does within one play session.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts a new play session: the engine is reset and what the components log is collected.
public abstract class EngineTest : IDisposable
{
    protected readonly List<string> log = new();

    protected EngineTest()
    {
        EngineHost.Reset();
        Application.logMessageReceived += OnLog;
    }

    private void OnLog(string message, string stackTrace, LogType type) => log.Add(type == LogType.Log ? message : $"{type}: {message}");

    /// Set by a test that expects an exception to be logged.
    protected bool exceptionsExpected;

    /// An exception that a component threw during the test fails it, as it would show in the console.
    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        if (!exceptionsExpected) Assert.DoesNotContain(log, l => l.StartsWith("Exception:") || l.StartsWith("Error:") && l.Contains("Exception"));
    }
}
