using System;
using System.IO;
using CyroNix.Utility;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace JalnoVik.Tests
{
    /// <summary>
    /// The engine stand-in is one static world, so every test starts it afresh in its own data
    /// folder and runs alone.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataPath;

        protected EngineTest()
        {
            Engine.Reset();
            Messenger.Cleanup();
            dataPath = Path.Combine(Path.GetTempPath(), "jalnovik-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            Engine.PersistentDataPath = dataPath;
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            Messenger.Cleanup();
        }

        /// <summary>
        /// Sets a serialized field the way a scene file would.
        /// </summary>
        protected static void SetSerialized(object target, string field, object value)
        {
            JalnoVik.Host.Device.SetSerialized(target, field, value);
        }
    }
}
