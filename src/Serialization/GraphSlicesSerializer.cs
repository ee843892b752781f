/*
 * Keeps a per-symbol map of byte snapshots of the graph slices handler's state and saves the whole
 * map to one binary file. UpdateMap captures the handler's current state under a symbol.
 * UpdateSlices clears the handler and then restores that symbol's snapshot, or the handler's
 * default if none exists. Serialize writes the map to disk, and Deserialize replaces it from the
 * file, accepting only a fixed set of types. Errors during either step are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using AnalyzerInterface;

namespace PTAnalyzer.Serialization
{
    public class GraphSlicesSerializer
    {
        /// <summary>
        /// Keyed by symbol, each value holding the bytes written by graphSlicesHandler.ToStream;
        /// starts empty and is replaced as a whole by Deserialize.
        /// </summary>
        private Dictionary<string, byte[]> map;
        private string _serializationFile;
        private GraphSlicesHandler graphSlicesHandler;

        public GraphSlicesSerializer(string serializationPath, GraphSlicesHandler gh)
        {
            _serializationFile = serializationPath;
            graphSlicesHandler = gh;
            map = new Dictionary<string, byte[]>();
        }

        public void Serialize()
        {
            // A null or empty path turns persistence off: nothing is written and nothing is
            // logged.
            if (string.IsNullOrEmpty(_serializationFile))
            {
                return;
            }
            try
            {
                string serializationDirectory = Path.GetDirectoryName(_serializationFile);

                // GetDirectoryName gives an empty string for a bare file name, so the file goes to
                // the current directory and no folder is created.
                if (!string.IsNullOrEmpty(serializationDirectory) && !Directory.Exists(serializationDirectory))
                {
                    Directory.CreateDirectory(serializationDirectory);
                }

                // FileMode.Create truncates an existing file, so the file holds only the current
                // map.
                using (var destination = new FileStream(_serializationFile, FileMode.Create))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(destination, map);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so callers cannot tell whether the write succeeded.
                LogHelper.For(this).Error(@"Exception serializing graph slices", ex);
            }
        }

        internal void Deserialize()
        {
            if (string.IsNullOrEmpty(_serializationFile))
            {
                return;
            }
            // With no file yet, the map keeps its current contents, which is empty on a first run.
            if (!File.Exists(_serializationFile))
            {
                return;
            }
            try
            {
                using (var source = new FileStream(_serializationFile, FileMode.Open))
                {
                    // The binder throws SerializationException for any type outside its list; that
                    // is caught below and the map is left unchanged.
                    var formatter = new BinaryFormatter { Binder = new SlicesMapBinder() };
                    map = (Dictionary<string, byte[]>)formatter.Deserialize(source);
                }
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error(@"Exception deserializing graph slices", ex);
            }
        }

        internal void UpdateMap(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                return;
            }
            var stream = new MemoryStream();
            graphSlicesHandler.ToStream(stream);
            // Overwrites any earlier snapshot for the same symbol; ToArray copies the whole stream
            // regardless of its position.
            map[symbol] = stream.ToArray();
        }

        internal void UpdateSlices(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                return;
            }
            // Cleared before either branch so the restored or default state is not mixed with the
            // previous symbol's slices.
            graphSlicesHandler.RemoveAll();
            if (map.ContainsKey(symbol))
            {
                graphSlicesHandler.FromStream(new MemoryStream(map[symbol]));
            }
            else
            {
                graphSlicesHandler.ResetToDefault();
            }
        }

        private sealed class SlicesMapBinder : SerializationBinder
        {
            /// <summary>
            /// The types a Dictionary&lt;string, byte[]&gt; needs when serialized, including the
            /// runtime type of the default string comparer, which the dictionary stores with its
            /// entries.
            /// </summary>
            private static readonly HashSet<Type> AllowedTypes = new HashSet<Type>
            {
                typeof(Dictionary<string, byte[]>),
                typeof(KeyValuePair<string, byte[]>),
                typeof(KeyValuePair<string, byte[]>[]),
                typeof(string),
                typeof(byte[]),
                EqualityComparer<string>.Default.GetType()
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false, an unresolvable name yields null, which is rejected the
                // same way as a type not in the list.
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !AllowedTypes.Contains(type))
                {
                    throw new SerializationException("Unexpected type in graph slices file");
                }
                return type;
            }
        }
    }
}
