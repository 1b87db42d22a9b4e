// Stand-in for the platform's Windows.Storage.ApplicationData: the app package's local folder and its
// LocalSettings (values, containers, composite values), kept under the phone root so that a later start
// and the background-task host see what an earlier run saved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeviceHub.Stubs;
using Newtonsoft.Json.Linq;
using Windows.Foundation.Collections;

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object>
    {
    }
}

namespace Windows.Storage
{
    public enum ApplicationDataCreateDisposition
    {
        Always = 0,
        Existing = 1,
    }

    public sealed class ApplicationData
    {
        private static readonly object Lock = new object();
        private static ApplicationData _current;
        private readonly string _settingsFile;

        private ApplicationData(string root)
        {
            Root = root;
            _settingsFile = Path.Combine(PhoneRoot.Folder("AppData"), "settings.json");
            LocalSettings = new ApplicationDataContainer(null, "LocalSettings", Save);
            if (File.Exists(_settingsFile))
            {
                LocalSettings.Load(JObject.Parse(File.ReadAllText(_settingsFile)));
            }
        }

        private string Root { get; }

        /// <summary>The data of the phone root in force (DEVICEHUB_PHONE_ROOT), read from it when that root changes.</summary>
        public static ApplicationData Current
        {
            get
            {
                lock (Lock)
                {
                    if (_current == null || _current.Root != PhoneRoot.Path)
                    {
                        _current = new ApplicationData(PhoneRoot.Path);
                    }
                    return _current;
                }
            }
        }

        public ApplicationDataContainer LocalSettings { get; }

        public StorageFolder LocalFolder => new StorageFolder(PhoneRoot.Folder("AppData", "LocalState"));

        private void Save()
        {
            lock (Lock)
            {
                // Settings kept from a phone root that has since been removed (one test's phone) stay in memory only.
                if (!Directory.Exists(Root)) return;
                // Written through a temporary file, so another process (the task host) never reads half a file.
                var temp = _settingsFile + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(temp, LocalSettings.ToJson().ToString());
                File.Move(temp, _settingsFile, true);
            }
        }

        /// <summary>The local path behind an ms-appx:/// or ms-appdata:///local/ address.</summary>
        internal static string LocalPathOf(Uri uri)
        {
            var path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            switch (uri.Scheme)
            {
                case "ms-appx":
                    return Path.Combine(AppContext.BaseDirectory, path);
                case "ms-appdata":
                    if (path.StartsWith("local/", StringComparison.OrdinalIgnoreCase))
                    {
                        return Path.Combine(Current.LocalFolder.Path, path.Substring("local/".Length));
                    }
                    break;
            }
            throw new ArgumentException("Value does not fall within the expected range.", nameof(uri));
        }
    }

    public sealed class ApplicationDataContainer : IDisposable
    {
        private readonly Dictionary<string, ApplicationDataContainer> _containers = new Dictionary<string, ApplicationDataContainer>();
        private readonly Action _save;

        internal ApplicationDataContainer(ApplicationDataContainer parent, string name, Action save)
        {
            Name = name;
            _save = save;
            Values = new PropertySet(save);
        }

        public string Name { get; }

        public IPropertySet Values { get; }

        public IReadOnlyDictionary<string, ApplicationDataContainer> Containers
        {
            get
            {
                lock (_containers)
                {
                    return new Dictionary<string, ApplicationDataContainer>(_containers);
                }
            }
        }

        public ApplicationDataContainer CreateContainer(string name, ApplicationDataCreateDisposition disposition)
        {
            lock (_containers)
            {
                if (!_containers.TryGetValue(name, out var container))
                {
                    if (disposition == ApplicationDataCreateDisposition.Existing) return null;
                    container = new ApplicationDataContainer(this, name, _save);
                    _containers.Add(name, container);
                }
                return container;
            }
        }

        public void DeleteContainer(string name)
        {
            lock (_containers)
            {
                _containers.Remove(name);
            }
            _save();
        }

        public void Dispose()
        {
        }

        internal JObject ToJson()
        {
            var containers = new JObject();
            lock (_containers)
            {
                foreach (var pair in _containers) containers[pair.Key] = pair.Value.ToJson();
            }
            return new JObject { ["values"] = ((PropertySet)Values).ToJson(), ["containers"] = containers };
        }

        internal void Load(JObject json)
        {
            ((PropertySet)Values).Load((JObject)json["values"]);
            foreach (var pair in (JObject)json["containers"])
            {
                var container = new ApplicationDataContainer(this, pair.Key, _save);
                container.Load((JObject)pair.Value);
                _containers[pair.Key] = container;
            }
        }
    }

    public sealed class ApplicationDataCompositeValue : PropertySet
    {
        public ApplicationDataCompositeValue() : base(null)
        {
        }
    }

    /// <summary>A settings dictionary that keeps only the simple types the platform accepts and saves on change.</summary>
    public class PropertySet : IPropertySet
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Action _save;

        internal PropertySet(Action save)
        {
            _save = save;
        }

        private void Changed() => _save?.Invoke();

        private static object Checked(object value)
        {
            // Arrays of the basic types and Point, Size and Rect values, which the platform also
            // stores, are rejected here with ArgumentException.
            if (value == null || value is ApplicationDataCompositeValue || Kinds.ContainsKey(value.GetType())) return value;
            throw new ArgumentException("Data of this type is not supported.", nameof(value));
        }

        public object this[string key]
        {
            get { lock (_values) return _values.TryGetValue(key, out var value) ? value : null; }
            // No limit on a value's size or a key's length is checked, unlike the platform's
            // settings store.
            set { lock (_values) _values[key] = Checked(value); Changed(); }
        }

        public ICollection<string> Keys { get { lock (_values) return _values.Keys.ToList(); } }
        public ICollection<object> Values { get { lock (_values) return _values.Values.ToList(); } }
        public int Count { get { lock (_values) return _values.Count; } }
        public bool IsReadOnly => false;

        public void Add(string key, object value)
        {
            lock (_values) _values.Add(key, Checked(value));
            Changed();
        }

        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);

        public void Clear()
        {
            lock (_values) _values.Clear();
            Changed();
        }

        public bool Contains(KeyValuePair<string, object> item) { lock (_values) return ((ICollection<KeyValuePair<string, object>>)_values).Contains(item); }
        public bool ContainsKey(string key) { lock (_values) return _values.ContainsKey(key); }
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) { lock (_values) ((ICollection<KeyValuePair<string, object>>)_values).CopyTo(array, arrayIndex); }

        public bool Remove(string key)
        {
            bool removed;
            lock (_values) removed = _values.Remove(key);
            Changed();
            return removed;
        }

        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public bool TryGetValue(string key, out object value) { lock (_values) return _values.TryGetValue(key, out value); }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { lock (_values) return _values.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static readonly Dictionary<Type, string> Kinds = new Dictionary<Type, string>
        {
            { typeof(bool), "bool" }, { typeof(byte), "byte" }, { typeof(short), "short" }, { typeof(ushort), "ushort" },
            { typeof(int), "int" }, { typeof(uint), "uint" }, { typeof(long), "long" }, { typeof(ulong), "ulong" },
            { typeof(float), "float" }, { typeof(double), "double" }, { typeof(char), "char" }, { typeof(string), "string" },
            { typeof(Guid), "guid" }, { typeof(DateTimeOffset), "date" }, { typeof(TimeSpan), "time" },
        };

        internal JObject ToJson()
        {
            var json = new JObject();
            lock (_values)
            {
                foreach (var pair in _values)
                {
                    if (pair.Value == null) continue;
                    json[pair.Key] = pair.Value is ApplicationDataCompositeValue composite
                        ? new JArray("composite", composite.ToJson())
                        : new JArray(Kinds[pair.Value.GetType()], Convert.ToString(pair.Value, global::System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            return json;
        }

        internal void Load(JObject json)
        {
            foreach (var pair in json)
            {
                var kind = (string)pair.Value[0];
                object value;
                if (kind == "composite")
                {
                    var composite = new ApplicationDataCompositeValue();
                    composite.Load((JObject)pair.Value[1]);
                    value = composite;
                }
                else
                {
                    var type = Kinds.First(k => k.Value == kind).Key;
                    var text = (string)pair.Value[1];
                    value = type == typeof(Guid) ? Guid.Parse(text)
                        : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, global::System.Globalization.CultureInfo.InvariantCulture)
                        : type == typeof(TimeSpan) ? TimeSpan.Parse(text, global::System.Globalization.CultureInfo.InvariantCulture)
                        : Convert.ChangeType(text, type, global::System.Globalization.CultureInfo.InvariantCulture);
                }
                _values[pair.Key] = value;
            }
        }
    }
}
