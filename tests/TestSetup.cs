using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in keeps static state, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    // The tests keep their PlayerPrefs file apart from the example's.
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("APP_DATA_DIR", Path.Combine(Path.GetTempPath(), "app-tests-" + Environment.ProcessId));
    }
}
