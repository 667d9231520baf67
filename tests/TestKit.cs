using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is global static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ArtColoringBook.Tests
{
    /// <summary>
    /// Shared test steps: a fresh engine with its own data folder, and colour comparison.
    /// </summary>
    internal static class TestKit
    {
        /// <summary>
        /// Resets the engine and points persistentDataPath at a new empty temp folder.
        /// </summary>
        public static string FreshEngine()
        {
            Runtime.Reset();
            string dir = Path.Combine(Path.GetTempPath(), "acb-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Runtime.DataPath = dir;
            return dir;
        }

        public static void SameColor(Color expected, Color actual, float tolerance = 0.002f)
        {
            bool close = Math.Abs(expected.r - actual.r) <= tolerance && Math.Abs(expected.g - actual.g) <= tolerance
                && Math.Abs(expected.b - actual.b) <= tolerance && Math.Abs(expected.a - actual.a) <= tolerance;
            Assert.True(close, "expected " + expected + " but got " + actual);
        }
    }
}
