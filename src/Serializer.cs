using System;
using System.IO;
using System.Linq;

using PelvoZa.libSvDTO;

using System.Runtime.Serialization;

namespace PelvoZa.libServiceBusinessRules
{
    /// <summary>
    /// Uses DataContractSerializer, so serialized types must be data contracts or otherwise
    /// serializable by it.
    /// </summary>
    class Serializer
    {
        /// <summary>
        /// Serializes an object
        /// </summary>
        /// <param name="objectToSerialize">the object to be serialized</param>
        /// <returns>serialized object as a binary array</returns>
        public static byte[] Serialize(object objectToSerialize)
        {
            // Uses the runtime type, so a derived object is written with its own contract; a null
            // argument throws here.
            Type objectType = objectToSerialize.GetType();
            DataContractSerializer formatter = new DataContractSerializer(objectType);

            MemoryStream stream = new MemoryStream();
            formatter.WriteObject(stream, objectToSerialize);
            // ToArray copies only the bytes written, not the stream's spare buffer capacity.
            return stream.ToArray();
        }
    }
}
