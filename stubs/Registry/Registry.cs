// Stand-in for the Windows registry (Microsoft.Win32.Registry), which Linux lacks: a machine hive
// that presents a Windows 10 installation. Compiled into the programs that read it, where it takes
// the place of the framework's Windows-only type.
using System.Collections.Generic;

namespace Microsoft.Win32
{
    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey(new Dictionary<string, Dictionary<string, object>>
        {
            { "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", new Dictionary<string, object> { { "ProductName", "Windows 10 Pro" } } },
        });
    }

    public class RegistryKey
    {
        private readonly Dictionary<string, Dictionary<string, object>> _subKeys;
        private readonly Dictionary<string, object> _values;

        internal RegistryKey(Dictionary<string, Dictionary<string, object>> subKeys, Dictionary<string, object> values = null)
        {
            _subKeys = subKeys;
            _values = values ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Null when the hive has no such key.
        /// </summary>
        public RegistryKey OpenSubKey(string name)
        {
            return _subKeys.TryGetValue(name, out var values) ? new RegistryKey(new Dictionary<string, Dictionary<string, object>>(), values) : null;
        }

        public object GetValue(string name)
        {
            return _values.TryGetValue(name, out var value) ? value : null;
        }
    }
}
