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

    public virtual void Dispose() => Application.logMessageReceived -= OnLog;
}
