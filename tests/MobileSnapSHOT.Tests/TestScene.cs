using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// Starts each test on an empty engine scene and records what the code logs.
    /// </summary>
    public abstract class TestScene : System.IDisposable
    {
        protected readonly List<string> Log = new List<string>();

        protected TestScene()
        {
            Engine.Reset();
            Debug.Echo = false;
            Debug.Logged += OnLogged;
        }

        void OnLogged(LogType type, string text)
        {
            Log.Add(type + ": " + text);
        }

        public void Dispose()
        {
            Debug.Logged -= OnLogged;
            Engine.Reset();
        }
    }
}
