using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Xunit;

// The tests share process-wide state (environment, registry, WinForms): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestEnv
{
    /// <summary>
    /// Points the agent's data (HOME, XDG_CONFIG_HOME) and the Mono registry at a fresh temp dir.
    /// </summary>
    public static string Isolate()
    {
        string dir = Path.Combine(Path.GetTempPath(), "vpro-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("HOME", dir);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, ".config"));
        // Mono reads HOME once at start-up, so its registry stores are moved by hand.
        Type keys = typeof(object).Assembly.GetType("Microsoft.Win32.KeyHandler");
        if (keys != null)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            keys.GetField("user_store", flags).SetValue(null, Path.Combine(dir, "user-registry"));
            keys.GetField("machine_store", flags).SetValue(null, Path.Combine(dir, "machine-registry"));
            ((Hashtable)keys.GetField("key_to_handler", flags).GetValue(null)).Clear();
            ((Hashtable)keys.GetField("dir_to_handler", flags).GetValue(null)).Clear();
        }
        return dir;
    }
}
