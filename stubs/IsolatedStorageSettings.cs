// Stand-in for System.IO.IsolatedStorage.IsolatedStorageSettings of Windows Phone 8: the app's settings, kept in a
// file of the app's isolated storage (.NET's real one), so that a value survives a restart.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly DataContractSerializer s_serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(FileName))
                {
                    using (Stream stream = store.OpenFile(FileName, FileMode.Open))
                    {
                        m_values = (Dictionary<string, object>)s_serializer.ReadObject(stream);
                    }
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public object this[string key]
        {
            get { return m_values[key]; }
            // Each set rewrites the whole settings file at once in this stub, unlike Windows
            // Phone's class, which keeps changes in memory until Save is called or the app closes.
            set
            {
                m_values[key] = value;
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (Stream stream = store.CreateFile(FileName))
                {
                    s_serializer.WriteObject(stream, m_values);
                }
            }
        }

        public bool Contains(string key)
        {
            return m_values.ContainsKey(key);
        }
    }
}
