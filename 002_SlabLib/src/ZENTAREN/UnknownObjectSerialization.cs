/*
 * Turns a serializable object into text and back with BinaryFormatter. Serialize writes the binary
 * stream as decimal byte values separated by spaces. Deserialize parses that text back into bytes
 * and rebuilds the object through KnownTypesBinder. Null in gives null out on both sides, and
 * blank text also deserializes to null.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

namespace ZENTAREN
{
    public class UnknownObjectSerialization
    {
        public static object Deserialize(string obj)
        {
            if (String.IsNullOrWhiteSpace(obj))
                return null;
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new KnownTypesBinder();
            MemoryStream stream = GetMemoryStream(obj);
            object o = formatter.Deserialize(stream);
            stream.Close();
            return o;
        }
        /// <summary>
        /// Bytes 0, 1 and 255 become "0 1 255".
        /// </summary>
        static string ToByteString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i > 0)
                    sb.Append(" ");
                sb.Append((int)bytes[i]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// No binder is set when writing, so an object can serialize and still fail to read back if
        /// its graph holds a type the binder refuses.
        /// </summary>
        public static string Serialize(object obj)
        {
            if (obj == null)
                return null;
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, obj);
            string currentContent = GetString(stream);
            stream.Close();
            return currentContent;
        }

        public static string GetString(MemoryStream m)
        {
            return (ToByteString(m.ToArray()));
        }
        /// <summary>
        /// Lets Deserialize build only plain values, their arrays and collections, and this
        /// library's own types: no delegate or other type that runs code while it is built.
        /// </summary>
        class KnownTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the assembly-qualified name. If the type cannot be loaded or is not
            /// allowed, it throws SerializationException, which aborts Deserialize.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !Allowed(type))
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }

            /// <summary>
            /// Arrays are judged by their element type and generic types by every type argument, so
            /// List&lt;int&gt; passes while a list of delegates is refused. Core-library types pass
            /// only if they are in System.Collections or System.Collections.Generic.
            /// </summary>
            static bool Allowed(Type type)
            {
                if (type.IsArray)
                    return Allowed(type.GetElementType());
                if (typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType && !type.GetGenericArguments().All(Allowed))
                    return false;
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                    || type.Assembly == typeof(object).Assembly && (type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic")
                    || type.Assembly == typeof(UnknownObjectSerialization).Assembly;
            }
        }
        /// <summary>
        /// Splits on single spaces and drops empty pieces, so repeated or trailing spaces are
        /// tolerated. Each piece must parse as an integer, or Convert throws FormatException. In an
        /// unchecked context the byte cast keeps the low eight bits, so "256" becomes 0.
        /// </summary>
        public static MemoryStream GetMemoryStream(string s)
        {
            var bytes = (new Regex(" ").Split(s)).Where(i => i != String.Empty).Select(i => (byte)Convert.ToInt32(i)).ToArray();
            return new MemoryStream(bytes);
        }
    }
}
