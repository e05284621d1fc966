using System;
using System.IO;
using NUnit.Framework;

/// <summary>
/// Runs once before any test: points Mono's registry at a fresh temporary folder, so no
/// test reads or writes the machine's registry. Mono reads MONO_REGISTRY_PATH when the
/// registry is first used, so setting it here in the process is enough. It stands outside any
/// namespace so that it also comes before the first commit's tests (Melvator.* namespaces).
/// </summary>
[SetUpFixture]
public class TestEnvironment
{
    public static string RegistryPath { get; private set; }

    [OneTimeSetUp]
    public void SetUpRegistry()
    {
        RegistryPath = Path.Combine(Path.GetTempPath(), "security-tests-registry-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(RegistryPath);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryPath);
    }

    [OneTimeTearDown]
    public void RemoveRegistry()
    {
        System.IO.Directory.Delete(RegistryPath, true);
    }
}
