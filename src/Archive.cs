/*
 * Keeps the program's quotes and quote collections in one shared in-memory object and moves that
 * object to and from a binary file in the Data folder beside the executable. WhenDeserialized
 * reads the file if it exists and passes the stored object to AppendDataAsync of the live data.
 * ImportAsync feeds other data in the same way and then raises a change for IsEmpty. Serialize
 * writes the live data back and overwrites the file. A nested binder limits which types the
 * formatter will create while reading.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Diagnostics.Contracts;

using Kindler.Data;

namespace Kindler
{
    public sealed class Archive : INotifyPropertyChanged
    {
        /// <summary>
        /// Created when the type is initialized, so the file path and formatter are set before any
        /// static member uses them.
        /// </summary>
        private static readonly Archive _singleton = new Archive();

        private readonly DataTransferObject _data;
        private readonly string _SourceLocation;
        private readonly BinaryFormatter _binaryFormatter;
        
        private Archive()
        {
            // RootFolder ends in a backslash, so this gives the root folder, then
            // Data\data.kindler.
            _SourceLocation = string.Format("{0}Data\\data.kindler", App.RootFolder);
            _binaryFormatter = new BinaryFormatter { Binder = new ArchiveSerializationBinder() };

            _data = new DataTransferObject(
                new Dictionary<string, Quote>(),
                new ObservableCollection<QuotesCollection>()
                );
        }
        public static Archive Singleton => _singleton;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static DataTransferObject Data => _singleton._data;

        /// <summary>
        /// Reads the singleton's data, not this instance's, and only ImportAsync raises a change
        /// for it.
        /// </summary>
        public bool IsEmpty => _singleton._data.QuotesData.Count == 0;

        public static void Serialize()
        {
            var directory = string.Format("{0}Data", App.RootFolder);

            // File.Create fails when the folder is missing, so the folder is made first.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (FileStream fs = File.Create(_singleton._SourceLocation))
            {
                _singleton._binaryFormatter.Serialize(fs, _singleton._data);
            }
        }
        public static async Task WhenDeserialized()
        {
            if (File.Exists(_singleton._SourceLocation))
            {
                using (FileStream deserializationStream = File.OpenRead(_singleton._SourceLocation))
                {
                    // A file that holds another root type makes this cast throw
                    // InvalidCastException. A missing file is skipped above and leaves the data as
                    // it was.
                    var dataObject = (DataTransferObject)_singleton._binaryFormatter.Deserialize(deserializationStream);

                    if (dataObject.IsNotNull())
                    {
                        await _singleton._data.AppendDataAsync(dataObject);
                    }
                    else throw new SerializationException();
                }
            }
        }
        public static async Task ImportAsync(DataTransferObject toBeImportedData)
        {
            await Data.AppendDataAsync(toBeImportedData);
            _singleton.OnPropertyChanged("IsEmpty");
        }

        [ContractInvariantMethod]
        private void ObjectInvariant()
        {
            Contract.Invariant(_data.IsNotNull());
            Contract.Invariant(_data.QuotesData.IsNotNull());
            Contract.Invariant(_data.CollectionsData.IsNotNull());
        }

        private sealed class ArchiveSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), false);

                var elementType = type;
                // Arrays are judged by their innermost element type, so string[][] passes just as
                // string does.
                while (elementType.IsNotNull() && elementType.IsArray)
                {
                    elementType = elementType.GetElementType();
                }

                // Accepts this assembly's types, primitives, string, DateTime and any type in the
                // two collection namespaces, which covers Dictionary<string, Quote> and
                // ObservableCollection<QuotesCollection>. A name that does not resolve leaves
                // elementType null and reaches the throw.
                if (elementType.IsNotNull() &&
                    (elementType.Assembly == typeof(Archive).Assembly
                     || elementType.IsPrimitive
                     || elementType == typeof(string)
                     || elementType == typeof(DateTime)
                     || elementType.Namespace == "System.Collections.Generic"
                     || elementType.Namespace == "System.Collections.ObjectModel"))
                {
                    return type;
                }

                throw new SerializationException(string.Format("Type {0} is not allowed in the archive.", typeName));
            }
        }
    }
}
