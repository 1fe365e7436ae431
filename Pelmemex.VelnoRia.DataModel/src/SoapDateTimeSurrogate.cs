using System;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Lets the SOAP formatter read DateTime fields under Mono, whose SOAP reader parses the value and
    /// then passes it to DateTime's serialization constructor without data, which throws. Set
    /// CreateSelector() as the formatter's SurrogateSelector before Deserialize; the parsed value is kept.
    /// </summary>
    internal sealed class SoapDateTimeSurrogate : ISerializationSurrogate
    {
        public static ISurrogateSelector CreateSelector()
        {
            SurrogateSelector selector = new SurrogateSelector();
            selector.AddSurrogate(typeof(DateTime), new StreamingContext(StreamingContextStates.All), new SoapDateTimeSurrogate());
            selector.AddSurrogate(typeof(ChipDefinition.ChamberInfo.BlockInfo), new StreamingContext(StreamingContextStates.All), new SoapStructSurrogate());
            return selector;
        }

        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ticks", ((DateTime)obj).Ticks);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            if (info == null)
            {
                return obj;
            }
            return new DateTime(info.GetInt64("ticks"));
        }
    }
}
