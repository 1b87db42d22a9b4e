/*
 * Stores key/value settings in a named local-settings container and raises a property-change
 * notification named after each key that Set writes. The container is opened lazily by the first
 * Set, Get or ContainsKey through InitIfNeeded under a per-instance lock; once Delete marks the
 * instance, those methods skip storage and return false or the default. Enum values are stored as
 * their int values.
 */
namespace Common.Utils
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Windows.Storage;

    public class ObservableSettings : global::Utils.NotifyPropertyChanged
    {
        internal ApplicationDataContainer Container;
        internal readonly string Name;
        private readonly object _lock = new object();
        private bool _init;
        internal bool IsDeleted;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        protected static readonly IDictionary<string, ObservableSettings> Instances = new Dictionary<string, ObservableSettings>();

        protected ObservableSettings()
        {
        }

        protected ObservableSettings(string name)
        {
            this.Name = name;
        }

        public void Init()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            Container = localSettings.CreateContainer(Name, ApplicationDataCreateDisposition.Always);
        }

        internal bool InitIfNeeded()
        {
            lock (_lock)
            {
                // The deleted check comes before the init flag, so a deleted instance reports
                // false even after it was opened.
                if (IsDeleted) return false;

                if (_init) return true;
                Init();
                _init = true;

                return true;
            }
        }

        public void Delete()
        {
            IsDeleted = true;

            // IsDeleted is already set, so this call returns false without opening a container
            // before the delete by name.
            InitIfNeeded();

            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.DeleteContainer(Name);
        }
        
        public void Set(string key, object value )
        {
            if (!InitIfNeeded()) return;
        	
            var val = value as System.Enum;

            if (val != null)
            {
                // Unboxing to int succeeds only for enums whose underlying type is int.
                value = (int) value; 
            }
        
            if (!Container.Values.ContainsKey(key))
            {
                Container.Values.Add(key, value);
                OnPropertyChanged(key);
            }

            // Both operands are typed object, so this compares references, not values.
            if (Container.Values[key] != value)
            {
                Container.Values[key] = value;
                OnPropertyChanged(key);
            }
	}

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public object Get(string key, object defaultValue = null)
	{
            if (!InitIfNeeded()) return defaultValue;

            try
            {
                // A failed read is traced and falls through to the default handling below.
                if (Container.Values.ContainsKey(key))
                    return Container.Values[key];
            }
            catch
        	{
                Tracer.Trace("Failed to read property " + key);
                Tracer.Trace("returning default value " + defaultValue);
            }

            if (defaultValue != null)
            {
                var type = defaultValue as System.Enum;

                if (type != null)
                {
                    defaultValue = (int) defaultValue;
                }
                // A non-null default is saved so later reads return it; a null default is returned
                // without writing.
                Container.Values.Add(key, defaultValue);
            }

        	return defaultValue;
        }
        
        public bool ContainsKey(string key)
        {
            if (!InitIfNeeded()) return false;
            
            return Container.Values.ContainsKey(key);
        }
    }
}
