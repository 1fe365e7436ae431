/*
 * Resolves type names while chip-run data is deserialized. The names of ParameterCollection, Range
 * and Parameter are sent to the types compiled here, whatever assembly name the stream gives.
 * Every other type is resolved from the stream's names and returned only if it passes a recursive
 * check against a set of data types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    public class ChipRunSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Compares case-insensitively by upper-casing both names, and ignores assemblyName for
            // these three types.
            if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.ParameterCollection".ToUpper())
            {
                return typeof(ParameterCollection);
            }
            else if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.Range".ToUpper())
            {
                return typeof(Range);
            }
            else if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.Parameter".ToUpper())
            {
                return typeof(Parameter);
            }
            else
            {
                // Resolves the name from the stream's own type and assembly names. A name that
                // fails to resolve is refused with SerializationException instead of returning
                // null.
                Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
                if (type == null || !IsDataType(type))
                {
                    throw new SerializationException("The file holds a type that is not data: " + typeName);
                }
                return type;
            }
        }

        // The types that data files hold: the product's own types, values, and the collections,
        // drawing structures and type references that their fields use. Any other type in a file is refused.
        private static bool IsDataType(Type type)
        {
            // Arrays are judged by their element type, and closed generics by their definition and
            // every type argument. So List<Point> passes, while Dictionary<string, int> fails
            // because its generic definition is not listed.
            if (type.IsArray)
            {
                return IsDataType(type.GetElementType());
            }
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                return IsDataType(type.GetGenericTypeDefinition()) && Array.TrueForAll(type.GetGenericArguments(), IsDataType);
            }
            // Any primitive and any enum passes, as does any type from an assembly whose name
            // begins with the prefix checked here.
            return type.IsPrimitive || type.IsEnum || type.Assembly.GetName().Name.StartsWith("Pelmemex.") || DataTypes.Contains(type);
        }

        /// <summary>
        /// List&lt;&gt; is stored as the open definition because closed generics are checked
        /// through GetGenericTypeDefinition.
        /// </summary>
        private static readonly HashSet<Type> DataTypes = new HashSet<Type>
        {
            typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid),
            typeof(ArrayList), typeof(Hashtable), typeof(List<>),
            typeof(Color), typeof(Point), typeof(PointF), typeof(Size), typeof(SizeF), typeof(Rectangle), typeof(RectangleF),
            Type.GetType("System.UnitySerializationHolder")
        };
    }
}
