using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Lets the SOAP formatter read structs kept in arrays under Mono, whose SOAP reader drops their
    /// reference-type fields: a chip definition's BlockInfoArray came back without its sample and
    /// reagent mappings. Registered by SoapDateTimeSurrogate.CreateSelector(); every serialized
    /// field is filled from the data read.
    /// </summary>
    internal sealed class SoapStructSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            foreach (MemberInfo member in FormatterServices.GetSerializableMembers(obj.GetType()))
            {
                info.AddValue(member.Name, ((FieldInfo)member).GetValue(obj));
            }
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            if (info == null)
            {
                return obj;
            }
            foreach (MemberInfo member in FormatterServices.GetSerializableMembers(obj.GetType()))
            {
                FieldInfo field = (FieldInfo)member;
                // enum values are read as their names
                object value = info.GetValue(field.Name, field.FieldType.IsEnum ? typeof(string) : field.FieldType);
                field.SetValue(obj, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, (string)value) : value);
            }
            return obj;
        }
    }
}
