using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WELSANIA.Core.Depot
{
    public static class DeepCopy
    {
        /// <summary>
        /// Copies the whole object graph by a BinaryFormatter round trip, so the type and
        /// everything it references must be [Serializable]. Null gives null.
        /// </summary>
        public static T CreateCopy<T>(T obj)
        {
            if (obj == null)
                return default;

            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
