using UnityEngine;
using System.Linq;
using System;
using System.IO;


using Rennotra.Math;


#pragma warning disable CS0618

public class Helpers : MonoBehaviour
{
	public static Color ModifyColor(Color color, float hue = 1, float saturation = 1, float value = 1)
    {
        // Get Vecor3 HSV from COlor RGB
        Vector3 HSVColor;
         Color.RGBToHSV(color, out HSVColor.x, out HSVColor.y, out HSVColor.z);
        // Adjust that HDV color to what you see fit
        HSVColor.x = hue * HSVColor.x;
        HSVColor.y = saturation * HSVColor.y;
        HSVColor.z = value * HSVColor.z;
        // now return changed HSV
        color = Color.HSVToRGB(HSVColor.x, HSVColor.y, HSVColor.z);
        return color;
    }

    public static class BinaryFormatterExtensions
    {
        /// <summary>
        /// Serializes an object to a string
        /// </summary>
        /// <typeparam name="T">The Type of the object</typeparam>
        /// <param name="value">the object to serialize</param>
        public static String SerializeToString<T>(T value)
        {
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, value);
                ms.Flush();
                return System.Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Deserializes an object from a string
        /// </summary>
        /// <typeparam name="T">The Type of the object</typeparam>
        /// <param name="data">the data that contains the object</param>
        public static T DeserializeFromString<T>(String data)
        {
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            bf.Binder = new RestrictedBinder(typeof(T).Assembly);
            using (var ms = new MemoryStream(System.Convert.FromBase64String(data)))
            {
                return (T)bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// Only lets the formatter create types from the game, the core library or the requested type's assembly
        /// </summary>
        private sealed class RestrictedBinder : System.Runtime.Serialization.SerializationBinder
        {
            private readonly System.Reflection.Assembly requestedAssembly;

            public RestrictedBinder(System.Reflection.Assembly requestedAssembly)
            {
                this.requestedAssembly = requestedAssembly;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);

                if (type == null
                    || typeof(Delegate).IsAssignableFrom(type)
                    || typeName.StartsWith("System.DelegateSerializationHolder", StringComparison.Ordinal))
                    throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);

                if (type.Assembly != requestedAssembly
                    && type.Assembly != typeof(Helpers).Assembly
                    && type.Assembly != typeof(object).Assembly)
                    throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);

                return type;
            }
        }
    }
}
