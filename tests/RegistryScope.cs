using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Xunit;

// The tests share the registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeldaNix.Tests
{
    /// <summary>
    /// Opens a key for a test with the named values removed, and puts the key and those values
    /// back as they were on Dispose. A key that the path lacked is removed from its first missing
    /// part down.
    /// </summary>
    internal sealed class RegistryScope : IDisposable
    {
        private readonly RegistryKey hive;
        private readonly string path;
        private readonly string firstMissingPath;
        private readonly Dictionary<string, Tuple<object, RegistryValueKind>> saved = new Dictionary<string, Tuple<object, RegistryValueKind>>();

        public RegistryKey Key { get; }

        public RegistryScope(RegistryKey hive, string path, params string[] valueNames)
        {
            this.hive = hive;
            this.path = path;
            var parts = path.Split('\\');
            for (var count = 1; count <= parts.Length && firstMissingPath == null; count++)
            {
                var partPath = string.Join("\\", parts, 0, count);
                using (var key = hive.OpenSubKey(partPath))
                {
                    if (key == null)
                        firstMissingPath = partPath;
                }
            }

            Key = hive.CreateSubKey(path);
            foreach (var name in valueNames)
            {
                var value = Key.GetValue(name);
                saved[name] = value == null ? null : Tuple.Create(value, Key.GetValueKind(name));
                Key.DeleteValue(name, false);
            }
        }

        /// <summary>
        /// Reads through a new handle: under Mono, once a handle on the path has closed, Key no
        /// longer sees what later handles write.
        /// </summary>
        public object GetValue(string name)
        {
            using (var key = hive.OpenSubKey(path))
            {
                return key.GetValue(name);
            }
        }

        public void Dispose()
        {
            Key.Dispose();
            if (firstMissingPath != null)
            {
                hive.DeleteSubKeyTree(firstMissingPath, false);
                return;
            }

            using (var key = hive.CreateSubKey(path))
            {
                foreach (var pair in saved)
                {
                    if (pair.Value == null)
                        key.DeleteValue(pair.Key, false);
                    else
                        key.SetValue(pair.Key, pair.Value.Item1, pair.Value.Item2);
                }
            }
        }
    }
}
