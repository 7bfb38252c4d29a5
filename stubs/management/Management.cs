// Stand-in for Windows' System.Management (WMI) under Mono, whose own throws
// NotImplementedException. Only the members the client calls. A machine here has no
// Windows Plug and Play devices, USB hubs or stations to report, so every query finds none.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object this[string propertyName] => GetPropertyValue(propertyName);

        public object GetPropertyValue(string propertyName) => properties[propertyName];
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementObjectCollection : ICollection, IDisposable
    {
        private readonly List<ManagementBaseObject> objects = new List<ManagementBaseObject>();

        public int Count => objects.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => objects;
        public void CopyTo(Array array, int index) => ((ICollection)objects).CopyTo(array, index);
        public IEnumerator GetEnumerator() => objects.GetEnumerator();
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        /// <summary>Runs the query: no device here matches any.</summary>
        public ManagementObjectCollection Get() => new ManagementObjectCollection();

        public void Dispose() { }
    }
}
