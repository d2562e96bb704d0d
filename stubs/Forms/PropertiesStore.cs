// Stand-in for the Xamarin.Forms Android properties store (IDeserializer, registered by
// Forms.Init on Android): keeps Application.Properties in the file PropertyStore.forms of the
// app's private folder, written with DataContractSerializer as on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms.Internals;

namespace Stubs
{
    internal sealed class PropertiesStore : IDeserializer
    {
        private const string FileName = "PropertyStore.forms";
        private static readonly object Sync = new object();

        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), FileName);

        /// <summary>
        /// Reads the stored properties; none when the file is missing or unreadable, as on
        /// Android.
        /// </summary>
        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (Sync)
            {
                string path = FilePath;
                if (!File.Exists(path))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
                try
                {
                    using (var stream = File.OpenRead(path))
                    using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
                    {
                        var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                        return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(reader));
                    }
                }
                catch (Exception e) when (e is IOException || e is SerializationException || e is XmlException)
                {
                    Host.Log($"Could not read {FileName}: {e.Message}");
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }
        }

        /// <summary>
        /// Writes all properties, replacing the file only once the new one is complete.
        /// </summary>
        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (Sync)
            {
                string path = FilePath;
                string temporary = path + ".tmp";
                using (var stream = File.Create(temporary))
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    serializer.WriteObject(writer, new Dictionary<string, object>(properties));
                }
                File.Move(temporary, path, true);
            }
            return Task.CompletedTask;
        }
    }
}
