/*
 * Stores typed values for script variables. A ScriptVariable keeps its value as text in XML and
 * converts it through AttributeValueFactory into an AttributeValue typed by its dataType
 * attribute. DataType must be set before Value, because the setter reads it.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Pelmemex.Apps.VelnoriaX.Presets
{
    public static class AttributeValueFactory
    {
        public static AttributeValue Create(string value, string dataType = "string")
        {
            AttributeValue result = null;
            // The type name is matched regardless of case, and a null or unknown type falls to the
            // default branch and throws NotImplementedException. For example, INTEGER with "20"
            // gives the int 20, and DURATION with "PT20S" gives 20 seconds.
            switch (dataType?.ToUpper())
            {                
                case "INTEGER":
                    result = new AttributeValue<int>() { Value = XmlConvert.ToInt32(value) };
                    break;
                case "STRING":
                    result = new AttributeValue<string>() { Value = value };
                    break;
                case "DECIMAL":
                    result = new AttributeValue<decimal>() { Value = XmlConvert.ToDecimal(value) };
                    break;
                case "DURATION":
                    result = new AttributeValue<TimeSpan>() { Value = XmlConvert.ToTimeSpan(value) };
                    break;
                default:                    
                    throw new NotImplementedException("Data type " + dataType + " is not supported, cound not convert " + value);
            }

            return result;
        }
    }

    public abstract class AttributeValue
    {
        public abstract object GetValue();
    }

    public class AttributeValue<T> : AttributeValue
    {
        public T Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }
    }
             
    public class ScriptVariable
    {           
        public String DisplayName { get; set; }
        public String Key { get; set; }

        [XmlAttribute("dataType")]
        public String DataType { get; set; }

        [XmlIgnore]
        public AttributeValue DataValue { get; set; }

        public String Value
        {
            get
            {
                // Durations go back out as xs:duration text so they round-trip, while other types
                // use ToString. Reading while DataType or DataValue is still null throws.
                if (DataType.ToUpper() == "DURATION")
                {
                    return XmlConvert.ToString((TimeSpan)Convert.ChangeType(DataValue.GetValue(), typeof(TimeSpan)));
                }
                else
                    return DataValue.GetValue().ToString();
            }
            set => DataValue = AttributeValueFactory.Create(value, DataType);
        }

        
    }
}
