/*
 * Holds one named value with an optional default, a maximum, a point between the two ("divide"
 * value), a Range and a list of allowed choices, and also acts as a list of child Parameter
 * objects. Assigning Value, MaxValue or DivideValue passes the new value through the Range, if one
 * is set, and then keeps the divide value between Value and MaxValue. The typed getters convert
 * the stored object and fall back to the defaults, which throw ParameterException when they are
 * missing. CreateXmlNode and ReadXmlNode write and read the whole tree recursively. Because
 * ReadXmlNode and the copy constructor assign ValueRange last, the values they load are not
 * clamped by the range.
 */
using System;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// Parameter contains a value that is being communicated from a method to a device.
	/// </summary>
	[Serializable]
	public class Parameter : CollectionBase
	{
		// Member Variables
		string name = string.Empty;
		/// <summary>
		/// Type recorded for the value; StringValue, CreateXmlNode and ReadValueByType decide how
		/// to format or parse by comparing against it.
		/// </summary>
		Type valueType;
		/// <summary>
		/// Also serves as the minimum of a min/max pair: MinValue, MinIntValue and MinDoubleValue
		/// all read this field.
		/// </summary>
		object value;
		object defaultValue;
		/// <summary>
		/// Upper end of the min/max pair; kept no lower than value when a Range is present.
		/// </summary>
		object maxvalue;
		object defaultMaxValue;
		/// <summary>
		/// OptionalField lets serialized data that lacks these fields still deserialize, leaving
		/// them at their default. dividevalue is kept inside [value, maxvalue] by
		/// ConstrainDivideValue.
		/// </summary>
		[OptionalField] object dividevalue;
		[OptionalField] Range range;
		[OptionalField] ArrayList selectionValues;
		[OptionalField] bool readOnly;
		[OptionalField] object tag;
		[OptionalField] bool needsInitialization;
		string displayName = string.Empty;
		string description = string.Empty;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Parameter()
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="src"></param>
		public Parameter(Parameter src)
		{
			// ValueRange is assigned last, so range is still null while Value, MaxValue and
			// DivideValue are set and they are copied without range clamping. The DivideValue
			// setter still clamps into [Value, MaxValue]. Tag, NeedsInitialization and the child
			// parameters are not copied.
			ReadOnly = src.ReadOnly;
			DataType = src.DataType;
			DefaultValue = src.DefaultValue;
			Value = src.Value;
			Description = src.Description;
			DisplayName = src.DisplayName;
			Name = src.Name;
			MaxValue = src.MaxValue;
			DefaultMaxValue = src.DefaultMaxValue;
			DivideValue = src.DivideValue;

			if (src.SelectionValues != null)
			{
				// A new list, so adding to or removing from one parameter's choices does not
				// affect the other; the elements themselves are the same objects.
				SelectionValues = new ArrayList();
				SelectionValues.AddRange(src.SelectionValues);
			}
			if (src.ValueRange != null)
			{
				ValueRange = new Range(src.ValueRange);
			}
		}

		/// <summary>
		/// Copy the values from the specified src parameters.
		/// </summary>
		public void CopyValues(Parameter copyParam)
		{
			// A null source leaves this parameter unchanged.
			if (copyParam == null)
			{
                return;
			}

			// Only the value is taken from the source, and it still goes through this parameter's
			// own Range. MaxValue and DivideValue are not copied.
			Value = copyParam.Value;
            // Children are matched by case-insensitive name and copied recursively. Children here
            // with no match in the source keep their values, and source children with no match
            // here are ignored.
            foreach (Parameter item in base.InnerList)
			{
                if (copyParam.Contains(item.Name))
				{
                    item.CopyValues(copyParam[item.Name]);
				}
			}
		}

		/// <summary>
		/// Update the fields of this parameter (excluding the value field)
		/// </summary>
		/// <param name="param"></param>
		public void Update(Parameter param)
		{
			// copy the fields of the source Param
			DefaultValue = param.DefaultValue;
			// Value, MaxValue, DivideValue and Name are left as they are; only the descriptive
			// fields, defaults, type, range and choices are replaced.
			DefaultMaxValue = param.DefaultMaxValue;
			DisplayName = param.DisplayName;
			Description = param.Description;
			ReadOnly = param.ReadOnly;
			DataType = param.DataType;
			// Replacing the range does not re-check the values already stored.
			if (param.ValueRange != null)
				ValueRange = new Range(param.ValueRange);
			else
				ValueRange = null;

			if (param.SelectionValues != null)
			{
				SelectionValues = new ArrayList();

				foreach (Object selectionVal in param.SelectionValues)
					SelectionValues.Add(selectionVal);
			}
			else
				SelectionValues = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name"></param>
		public Parameter(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public Parameter(string name, object value)
		{
			this.name = name;
			this.value = value;
		}

		/// <summary>
		/// Parameter name.
		/// </summary>
		public string Name
		{
			get {return name;}
			set {name = value;}
		}

		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Parameter data type.
		/// </summary>
		public Type DataType
		{
			get {return valueType;}
			set {valueType = value;}
		}

		/// <summary>
		/// Parameter value.
		/// </summary>
		public object Value
		{
			get
			{
				return this.value;
			}
			// The new value is stored first because DoubleValue and MaxDoubleValue read the
			// fields. The result from the Range replaces it, so the stored object may no longer be
			// the one passed in.
			set 
			{
				// Apply our ranges.
                this.value = value;
				// A null value skips the range but still reaches the divide check below, where
				// ConstrainDivideValue returns at once because value is null.
				if (range != null && this.value != null)
				{
                    // With a maximum present the value is constrained as the lower end of the
                    // pair, using the current maximum.
                    if (maxvalue != null)
					{
                        this.value = range.ConstrainMinValue(DoubleValue, MaxDoubleValue);
					}
					else
					{
                        this.value = range.ConstrainValue(DoubleValue);
					}
				}

                //if the divide value isn't null recompute it
                if (dividevalue != null)
				{
                    ConstrainDivideValue();
				}
			}
		}

		/// <summary>
		/// Range parameter minimum value.
		/// </summary>
		public object MinValue
		{
			// MinValue is another name for Value; reading or writing it goes through the Value
			// property and its range handling.
			get 
			{
				return Value;
			}
			set 
			{
				Value = value;
			}
		}

		/// <summary>
		/// Parameter default value.
		/// </summary>
		public object DefaultValue
		{
			get 
			{
				return defaultValue;
			}
			set 
			{
				defaultValue = value;
			}
		}

		/// <summary>
		/// Range Parameter maximum value.
		/// </summary>
		public object MaxValue
		{
			get 
			{
				return maxvalue;
			}
			// Mirror of the Value setter: with a current value the maximum is constrained as the
			// upper end of the pair; without one it is only constrained by the range alone.
			set 
			{
                maxvalue = value;
				
                // Apply our ranges.
				if (range != null && maxvalue != null)
				{
                    if (this.value != null)
					{
						maxvalue = range.ConstrainMaxValue(MaxDoubleValue, DoubleValue);
					}
					else
					{
						maxvalue = range.ConstrainValue(MaxDoubleValue);
					}
				}

                //if the divide value isn't null recompute it
                if (dividevalue != null)
                {
                    ConstrainDivideValue();
                }
			}
		}

		public object DefaultMaxValue
		{
			get 
			{
				return defaultMaxValue;
			}
			set
			{
				defaultMaxValue = value;
			}
		}

		public object DivideValue
		{
			get 
			{
				return dividevalue;
			}
			// When a range exists and null is assigned, DivideDoubleValue creates a default (the
			// midpoint, or -1) before constraining, so the field does not stay null.
			set 
			{
                dividevalue = value;

				if (range != null)
				{
					dividevalue = range.ConstrainValue(DivideDoubleValue);
				}

                // Clamps into [Value, MaxValue] and then into the range; it returns early if the
                // divide value, the maximum or the value is null.
                ConstrainDivideValue();
			}
		}

		/// <summary>
		/// Get/set parameter range.
		/// </summary>
		public Range ValueRange
		{
			get
			{
				return range;
			}

			// Assigning a range does not re-apply it to the value, maximum or divide value; it
			// only takes effect on their next assignment.
			set
			{
				range = value;
			}
		}

		/// <summary>
		/// Parameter value selection.
		/// </summary>
		public ArrayList SelectionValues
		{
			get 
			{
				return selectionValues;
			}
			set 
			{
				selectionValues = value;
			}
		}

		/// <summary>
		/// ReadOnly (immutable).
		/// </summary>
		public bool ReadOnly
		{
			get 
			{
				return readOnly;
			}
			set 
			{
				readOnly = value;
			}
		}

		/// <summary>
		/// Object associated with this parameter.
		/// </summary>
		public object Tag
		{
			get 
			{
				return tag;
			}
			set 
			{
				tag = value;
			}
		}
		/// <summary>
		/// Does the parameter need to be initialized to its value.
		/// </summary>
		public bool NeedsInitialization
		{
			get
			{
				return needsInitialization;
			}
			set
			{
				needsInitialization = value;
			}
		}

		/// <summary>
		/// Validate the value against our range validator.
		/// </summary>
		public void ValidateValueToRange(double value)
		{
			// The stored value must exist, but it is the argument, not the stored value, that is
			// checked against the range.
			if (!ValueValid)
				throw new ParameterException("No value defined");

			if ((ValueRange != null) && !ValueRange.InRange(value))
			{
				throw new ParameterException(ValueRange.RangeErrorString);
			}
		}

		/// <summary>
		/// Validate the value against our range validator.
		/// </summary>
		public void ValidateMinRangeValue(double value)
		{
			// Checks a candidate minimum: a maximum must exist and the candidate may not exceed
			// it; e.g. with a maximum of 10 a candidate of 12 throws "Minimum must be <= maximum".
			if (!MaxValueValid)
				throw new ParameterException("No maximum value defined");

			if (value > MaxDoubleValue)
				throw new ParameterException("Minimum must be <= maximum");

			if ((ValueRange != null) && !ValueRange.InRange(value))
			{
				throw new ParameterException(ValueRange.RangeErrorString);
			}
		}

		/// <summary>
		/// Validate the value against our range validator.
		/// </summary>
		public void ValidateMaxRangeValue(double value)
		{
			// Checks a candidate maximum: a value must exist and the candidate may not be below
			// it; e.g. with a value of 5 a candidate of 3 throws.
			if (!ValueValid)
				throw new ParameterException("No minimum value defined");

			if (value < DoubleValue)
				throw new ParameterException("Maximum must be >= minimum");

			if ((ValueRange != null) && !ValueRange.InRange(value))
			{
				throw new ParameterException(ValueRange.RangeErrorString);
			}
		}

		/// <summary>
		/// Is our parameter value valid (not null).
		/// </summary>
		public bool ValueValid
		{
			get{return value != null;}
		}

		public bool MinValueValid 
		{
			get{ return ValueValid;}
		}

		public bool MaxValueValid
		{
			get{ return maxvalue != null;}
		}

		public bool DivideValueValid
		{
			get{ return dividevalue != null; }
		}

		/// <summary>
		/// Get a sub-parameter by name (case-insensitive).
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Parameter this[string name]
		{
			// Linear search over the children using case-insensitive comparison of upper-cased
			// names. A null name matches a child whose name is null. Returns the first match, or
			// null when none is found.
			get 
			{
				foreach (Parameter param in this.List)
				{
					if (param.Name == null && name == null)
					{
						return param;
					}
					else if (param.Name != null && name != null && param.Name.ToUpper() == name.ToUpper())
					{
						return param;
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Looks up the child whose name equals the argument's ToString() text, with the same
		/// case-insensitive rules.
		/// </summary>
		public Parameter this[BaseParameters paramName]
		{
			get 
			{
				return this[paramName.ToString()];
			}
		}

		public Parameter this[int i]
		{
			get 
			{
				// An out-of-range index throws from the underlying list rather than returning
				// null.
				return this.List[i] as Parameter;
			}
		}

		/// <summary>
		/// Returns the index where the child was placed; OnValidate runs first.
		/// </summary>
		public int Add(Parameter value)
		{
			return List.Add(value);
		}

		public bool Contains(string name)
		{
			// Uses the same null-name and case-insensitive rules as the string indexer, so both
			// agree on what counts as present.
			foreach (Parameter param in this.List)
			{
				if (param.Name == null && name == null)
				{
					return true;
				}
				else if (param.Name != null && name != null && param.Name.ToUpper() == name.ToUpper())
				{
					return true;
				}
			}
			return false;
		}
		
		public int IndexOf(Parameter value)
		{
			return List.IndexOf(value);
		}
		public void Insert(int index, Parameter value)
		{
			List.Insert(index, value);
		}
		public void Remove(Parameter value)
		{
			List.Remove(value);
		}
		public bool Contains(Parameter value)
		{
			return List.Contains(value);
		}

		protected override void OnInsert(int index, object value)
		{
		}

		protected override void OnRemove(int index, object value)
		{
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
		}

		/// <summary>
		/// Requires the exact type Parameter; instances of a type derived from Parameter are
		/// rejected with ArgumentException.
		/// </summary>
		protected override void OnValidate(Object value)
		{
			if (value.GetType() != typeof(Parameter))
			{
				throw new ArgumentException("value must be of type Parameter.", "value");
			}
		}

		/// <summary>
		/// Get Int Value.
		/// </summary>
		public int IntValue
		{
			get 
			{
				// With no value it falls back to the default, which throws ParameterException if
				// that is also null. Convert.ToInt32 rounds non-integral numbers to even, e.g. 2.5
				// gives 2 and 3.5 gives 4.
				if (value == null)
					return IntDefaultValue;
				else
					return Convert.ToInt32(value);
			}
		}

		public int MinIntValue
		{
			get
			{
				return IntValue;
			}
		}

		public int MaxIntValue
		{
			get 
			{ 
				// Same fallback pattern against the maximum and the default maximum.
				if (maxvalue == null)
					return IntMaxDefaultValue;
				else
					return Convert.ToInt32(maxvalue);
			}
		}

		/// <summary>
		/// Get double value.
		/// </summary>
		public double DoubleValue
		{
			get 
			{
				if (value == null)
					return DoubleDefaultValue;
				else
				{
                    // A string value is first parsed with the current culture, and that result is
                    // kept only if formatting it back gives the same text. E.g. "1.5" under a
                    // culture that uses '.' for grouping parses to 15, which prints as "15", so
                    // the en-US parse is used and gives 1.5. Text neither parse accepts yields 0.
                    if (value is string)
					{
                        string stringValue = value as string;
						double d = 0;
						if (double.TryParse(stringValue, out d) && (d.ToString() == stringValue))
						{
							return d;
						}
						if (double.TryParse(stringValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out d))
						{
							return d;
						}
                        return 0;
					}
                    // Non-string values are converted directly, so a boolean gives 1 or 0.
                    return Convert.ToDouble(value);
				}
			}
		}

		public double MinDoubleValue
		{
			get 
			{ 
				return DoubleValue;
			}
		}

		public decimal DecimalValue
		{
			get
			{
				// Unlike DoubleValue there is no special string handling; a string value is
				// converted with the current culture.
				if (value == null)
				{
                    return Convert.ToDecimal(DoubleDefaultValue);
				}
				else
				{
					return Convert.ToDecimal(value);
				}
			}
		}

		public double MaxDoubleValue
		{
			get 
			{ 
				// No string handling here either, so a string maximum is converted with the
				// current culture.
				if (maxvalue == null)
					return DoubleMaxDefaultValue;
				else
					return Convert.ToDouble(maxvalue);
			}
		}

		public void CreateDefaultDivideValue()
		{
			if ((MaxValueValid) && (ValueValid))
			{
                // Midpoint of value and maximum; e.g. value 2 and maximum 10 give (10 - 2) / 2 + 2
                // = 6.
                dividevalue = ((MaxDoubleValue - DoubleValue) / 2) + DoubleValue;
			}
			else
			{
				// Without both ends the divide value becomes the int -1.
				dividevalue = -1;
			}
		}

		public void ConstrainDivideValue()
		{
			//no value, good to go
			if (this.dividevalue == null)
				return;

			if (this.maxvalue == null)
			{
				return;
			}

			if (this.value == null)
			{
				return;
			}

			// Clamps into [value, maxvalue] by copying the boundary object itself. E.g. value 2,
			// maximum 10: a divide of 12 becomes 10 and a divide of 1 becomes 2. If value exceeds
			// the maximum, the lower check runs second and wins.
			if (DivideDoubleValue > this.MaxDoubleValue)
				dividevalue = maxvalue;

			if (DivideDoubleValue < this.DoubleValue)
			{
				dividevalue = this.value;
			}

			if (range != null)
			{
				dividevalue = range.ConstrainValue(this.DivideDoubleValue);
			}	
		}

		/// <summary>
		/// Reading this has a side effect: a null divide value is filled by
		/// CreateDefaultDivideValue before conversion.
		/// </summary>
		public double DivideDoubleValue
		{
			get 
			{
				if (dividevalue == null)
					CreateDefaultDivideValue();

				return Convert.ToDouble(dividevalue);
			}
		}
		/// <summary>
		/// Get string value.
		/// </summary>
		public string StringValue
		{
			get 
			{
				if (value == null)
					return StringDefaultValue;
				else
				{
                    // For double and float types the text comes from DoubleValue, so a string
                    // value is normalized through its parse rules and then printed in the current
                    // culture.
                    if (this.DataType == typeof(double))
						return this.DoubleValue.ToString();
                    else if (this.DataType == typeof(float))
                        return this.DoubleValue.ToString();
					return value.ToString();
				}

			} 
		}

		/// <summary>
		/// Get bool value.
		/// </summary>
		public bool BoolValue
		{
			// Conversion of a string accepts only "True" or "False", ignoring case; any other text
			// throws FormatException.
			get 
			{
				if (value == null)
					return BoolDefaultValue;
				else
					return Convert.ToBoolean(value);
			}
		}

		/// <summary>
		/// Get int default value.
		/// </summary>
		public int IntDefaultValue
		{
			get 
			{
				// All default getters throw instead of returning a fallback, so the typed value
				// getters throw when both value and default are null.
				if (defaultValue == null)
				{
					throw new ParameterException("Default value not defined");
				}

				return Convert.ToInt32(defaultValue);
			}
		}

		public int IntMaxDefaultValue
		{
			get
			{
				if (defaultMaxValue == null)
				{
					throw new ParameterException("Default max value not defined");
				}
				return Convert.ToInt32(defaultMaxValue);
			}
		}

		/// <summary>
		/// Get double default value.
		/// </summary>
		public double DoubleDefaultValue
		{
			get 
			{
				if (defaultValue == null)
				{
					throw new ParameterException("Default value not defined");
				}
				else
				{
					// Same two-step string parse as DoubleValue, applied to the default.
					if (defaultValue is string)
					{
                        string stringValue = defaultValue as string;
						double d = 0;

						if (double.TryParse(stringValue, out d) && (d.ToString() == stringValue))
						{
							return d;
						}
						if (double.TryParse(stringValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out d))
						{
							return d;
						}

                        return 0;
					}

                    return Convert.ToDouble(defaultValue);
				}
			}
		}

		public double DoubleMaxDefaultValue
		{
			get 
			{
				if (defaultMaxValue == null)
				{
					throw new ParameterException("Default max value not defined");
				}
				return Convert.ToDouble(defaultMaxValue);
			}
		}

		/// <summary>
		/// Get string default value.
		/// </summary>
		public string StringDefaultValue
		{
			get 
			{
				if (defaultValue == null)
				{
					throw new ParameterException("Default value not defined");
				}
				return defaultValue.ToString();
			}
		}

		/// <summary>
		/// Get bool default value.
		/// </summary>
		public bool BoolDefaultValue
		{
			get 
			{
				if (defaultValue == null)
				{
					throw new ParameterException("Default value not defined");
				}

				return Convert.ToBoolean(defaultValue);
			}
		}

		/// <summary>
		/// Create xml node.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public XmlNode CreateXmlNode(XmlDocument doc)
		{
			// Name, Description, DisplayName and ReadOnly are always written; every other
			// attribute appears only when its field is non-null.
			XmlElement paramNode = doc.CreateElement("Parameter");

			XmlAttribute att = doc.CreateAttribute("Name");
			att.Value = name;
			paramNode.Attributes.Append(att);

			att = doc.CreateAttribute("Description");
			att.Value = description;
			paramNode.Attributes.Append(att);

			att = doc.CreateAttribute("DisplayName");
			att.Value = displayName;
			paramNode.Attributes.Append(att);

			att = doc.CreateAttribute("ReadOnly");
			att.Value = readOnly.ToString();
			paramNode.Attributes.Append(att);

			if (value != null)
			{
				att = doc.CreateAttribute("Value");
                // Doubles and floats are written with the invariant culture, which is the first
                // format ReadValueByType tries when reading them back.
                if (value.GetType() == typeof(double) || value.GetType() == typeof(float))
				{
					try
					{
						att.Value = Convert.ToDouble(value).ToString(CultureInfo.InvariantCulture);
					}
					catch
					{
						att.Value = Convert.ToDouble(value).ToString(CultureInfo.GetCultureInfo("en-US"));
					}
				}
				else
				{
					// Other types use their own ToString, so number formats follow the current
					// culture.
					att.Value = value.ToString();
				}
				paramNode.Attributes.Append(att);
			}

			if (defaultValue != null)
			{
				att = doc.CreateAttribute("DefaultValue");
                if (defaultValue.GetType() == typeof(double) || defaultValue.GetType() == typeof(float))
				{
					try
					{
						att.Value = Convert.ToDouble(defaultValue).ToString(CultureInfo.InvariantCulture);
					}
					catch
					{
						att.Value = Convert.ToDouble(defaultValue).ToString(CultureInfo.GetCultureInfo("en-US"));
					}
				}
				else
				{
					att.Value = defaultValue.ToString();
				}
				paramNode.Attributes.Append(att);
			}

			if (this.valueType != null)
			{
				att = doc.CreateAttribute("DataType");
				// Type.ToString gives names such as "System.Double", "System.Int32" and
				// "System.Boolean", which ReadXmlNode recognizes by the substrings DOUBLE, INT and
				// BOOL.
				att.Value = valueType.ToString();
				paramNode.Attributes.Append(att);
			}

			if (maxvalue != null)
			{
				att = doc.CreateAttribute("MaxValue");
				if ((maxvalue.GetType() == typeof(double)) || (maxvalue.GetType() == typeof(float)))
				{
					try
					{
						att.Value = Convert.ToDouble(maxvalue).ToString(CultureInfo.InvariantCulture);
					}
					catch
					{
						att.Value = Convert.ToDouble(maxvalue).ToString(CultureInfo.GetCultureInfo("en-US"));
					}
				}
				else
				{
					att.Value = maxvalue.ToString();
				}
				paramNode.Attributes.Append(att);
			}

			if (defaultMaxValue != null)
			{
				att = doc.CreateAttribute("DefaultMaxValue");
				if (this.defaultMaxValue.GetType() == typeof(double) || this.defaultMaxValue.GetType() == typeof(float))
				{
					try
					{
						att.Value = Convert.ToDouble(this.defaultMaxValue).ToString(CultureInfo.InvariantCulture);
					}
					catch
					{
						att.Value = Convert.ToDouble(this.defaultMaxValue).ToString(CultureInfo.GetCultureInfo("en-US"));
					}
				}
				else
				{
					att.Value = this.defaultMaxValue.ToString();
				}
				paramNode.Attributes.Append(att);
			}

			if (dividevalue != null)
			{
				att = doc.CreateAttribute("DivideValue");
				if ((this.dividevalue.GetType() == typeof(double)) || (this.dividevalue.GetType() == typeof(float)))
				{
					try
					{
						att.Value = Convert.ToDouble(this.dividevalue).ToString(CultureInfo.InvariantCulture);
					}
					catch
					{
						att.Value = Convert.ToDouble(this.dividevalue).ToString(CultureInfo.GetCultureInfo("en-US"));
					}
				}
				else
				{
					att.Value = this.dividevalue.ToString();
				}
				paramNode.Attributes.Append(att);
			}

            if (range != null)
            {
                // Written under the element name "ValidRange", the name ReadXmlNode looks for.
                paramNode.AppendChild(range.CreateXmlNode("ValidRange", doc));
            }

			if (this.selectionValues != null)
			{
				XmlElement optionsNode = doc.CreateElement("SelectionValues");
				foreach (object s in this.selectionValues)
				{
					// Null choices are dropped.
					if (s != null)
					{
						XmlElement e = doc.CreateElement("Option");
						string typeAsString = null;

						// Only Int32 and Boolean choices carry a type tag; choices of any other
						// type, doubles included, are read back as strings.
						if (s is System.Int32)
							typeAsString = "INT";
						else if (s is System.Boolean)
							typeAsString = "BOOL";

						if (!string.IsNullOrWhiteSpace(typeAsString))
						{
							XmlAttribute dataTypeAttr = doc.CreateAttribute("DataType");
							dataTypeAttr.Value = typeAsString;
							e.Attributes.Append(dataTypeAttr);
						}

						XmlAttribute att1 = doc.CreateAttribute("Value");
						att1.Value = s.ToString();
						e.Attributes.Append(att1);

						optionsNode.AppendChild(e);
					}
				}
				paramNode.AppendChild(optionsNode);
			}

			// Children are written after this parameter's own data as nested "Parameter" elements,
			// which ReadXmlNode reads back recursively.
			for (int i = 0; i < List.Count; i++)
			{
				XmlNode subParametersNode = (List[i] as Parameter).CreateXmlNode(doc);
				paramNode.AppendChild(subParametersNode);
			}

			return paramNode;
		}

		public static object ReadValueByType(string value, Type type)
		{
			// Blank text yields an empty string, not null, whatever the requested type.
			if (string.IsNullOrWhiteSpace(value))
				return string.Empty;

			else
			{
				// Only double and float are parsed; for any other type, including int and bool,
				// the text is returned unchanged and converted later by the typed getters.
				object returnValue = value;

				if (type == typeof(Double))
				{
					// Tried in order: invariant culture, current culture, then en-US with the
					// Number style, which also allows thousands separators. If none succeeds the
					// original string is returned.
					Double tmp = -1;
					//if its parsable with the default culture just leave that number
					if (Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out tmp) || Double.TryParse(value, out tmp))
					{
						returnValue = tmp;
					}
					else if (Double.TryParse(value, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out tmp))
						returnValue = tmp;
				}
				else if (type == typeof(float))
				{
					float tmp = -1;
					//if its parsable with the default culture just leave that number
					if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out tmp) || float.TryParse(value, out tmp))
					{
						returnValue = tmp;
					}
					else if (float.TryParse(value, NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out tmp))
						returnValue = tmp;
				}


				return returnValue;

			}

		}

		/// <summary>
		/// Read xml node.
		/// </summary>
		/// <param name="paramNode"></param>
		/// <returns></returns>
		public static Parameter ReadXmlNode(XmlNode paramNode)
		{
			// DataType is set before any value is read, because ReadValueByType parses according
			// to it; without a DataType attribute everything is read as string.
			Parameter xParameter = new Parameter();

			//added for backwards compatibility
			//if there is no datatype defined then fall back on the
			//original implimentation
			xParameter.DataType = typeof(string);

			if (paramNode.Attributes["DataType"] != null)
			{
				string dataTypeDescriptor = paramNode.Attributes["DataType"].Value;
				// The descriptor is matched by substring after upper-casing, in this order; a
				// descriptor matching none leaves the type as string.
				if (dataTypeDescriptor.ToUpper().Contains("STRING"))
					xParameter.DataType = typeof(string);
				else if (dataTypeDescriptor.ToUpper().Contains("DOUBLE"))
					xParameter.DataType = typeof(Double);
				else if (dataTypeDescriptor.ToUpper().Contains("FLOAT") || dataTypeDescriptor.ToUpper().Contains("SINGLE"))
					xParameter.DataType = typeof(float);
				else if (dataTypeDescriptor.ToUpper().Contains("INT"))
					xParameter.DataType = typeof(int);
				else if (dataTypeDescriptor.ToUpper().Contains("BOOL"))
					xParameter.DataType = typeof(bool);
			}

			if (paramNode.Attributes["Name"] != null)
			{
				xParameter.Name = paramNode.Attributes["Name"].Value;
			}
			
			if (paramNode.Attributes["Description"] != null)
			{
				xParameter.Description = paramNode.Attributes["Description"].Value;
			}

			if (paramNode.Attributes["DisplayName"] != null)
			{
				xParameter.DisplayName = paramNode.Attributes["DisplayName"].Value;
			}

			// range is still null here, so the loaded value is stored unclamped.
			if (paramNode.Attributes["Value"] != null)
			{
				xParameter.Value = ReadValueByType(paramNode.Attributes["Value"].Value, xParameter.DataType);
			}
			
			if (paramNode.Attributes["ReadOnly"] != null)
			{
				// Text other than "true" or "false" (any case) makes Convert.ToBoolean throw.
				xParameter.ReadOnly = Convert.ToBoolean(paramNode.Attributes["ReadOnly"].Value);
			}
			
			if (paramNode.Attributes["DefaultValue"] != null)
			{
				xParameter.DefaultValue = ReadValueByType(paramNode.Attributes["DefaultValue"].Value, xParameter.DataType);
			}
			
			if (paramNode.Attributes["MaxValue"] != null)
			{
				xParameter.MaxValue = ReadValueByType(paramNode.Attributes["MaxValue"].Value, xParameter.DataType);
			}

			if (paramNode.Attributes["DefaultMaxValue"] != null)
			{
				xParameter.DefaultMaxValue = ReadValueByType(paramNode.Attributes["DefaultMaxValue"].Value, xParameter.DataType);
			}

			if (paramNode.Attributes["DivideValue"] != null)
			{
				// Read after Value and MaxValue so that the setter's ConstrainDivideValue can
				// clamp it into [Value, MaxValue] when both exist.
				xParameter.DivideValue = ReadValueByType(paramNode.Attributes["DivideValue"].Value, xParameter.DataType);
			}

			// Only a direct child element named ValidRange is found; the range is attached after
			// all values have been assigned.
			XmlNode rangeNode = paramNode.SelectSingleNode("ValidRange");

			if (rangeNode != null)
			{
                xParameter.ValueRange = Range.ReadXmlNode(rangeNode);
			}
			XmlNode selectionValuesNode = paramNode.SelectSingleNode("SelectionValues");

			if (selectionValuesNode != null)
			{
				xParameter.SelectionValues = new ArrayList();

				foreach (XmlNode selectValNode in selectionValuesNode.SelectNodes("Option"))
				{
					string optionType = string.Empty;

					if (selectValNode.Attributes["DataType"] != null)
					{
						optionType = selectValNode.Attributes["DataType"].Value;
					}

					if (selectValNode.Attributes["Value"] != null)
					{
						// Type names are compared case-insensitively, and "INT32" and "BOOLEAN"
						// are also accepted. Text that does not fit the named type throws, and the
						// double and float choices are parsed with the current culture.
						if (optionType.ToUpper() == "INT" || optionType.ToUpper() == "INT32")
							xParameter.SelectionValues.Add(Int32.Parse(selectValNode.Attributes["Value"].Value));

						else if (optionType.ToUpper() == "DOUBLE")
							xParameter.SelectionValues.Add(Double.Parse(selectValNode.Attributes["Value"].Value));

						else if (optionType.ToUpper() == "FLOAT")
							xParameter.SelectionValues.Add(float.Parse(selectValNode.Attributes["Value"].Value));

						else if (optionType.ToUpper() == "BOOLEAN" || optionType.ToUpper() == "BOOL")
							xParameter.SelectionValues.Add(Boolean.Parse(selectValNode.Attributes["Value"].Value));

						else //fall through to string
							xParameter.SelectionValues.Add(selectValNode.Attributes["Value"].Value);
					}
				}
			}
			// Each direct child "Parameter" element is read recursively and added as a child.
			foreach (XmlNode paramNode2 in paramNode.SelectNodes("Parameter"))
			{
                Parameter param2 = Parameter.ReadXmlNode(paramNode2);

                if (param2 != null)
                {
                    xParameter.Add(param2);
                }
			}

			return xParameter;
		}
    }

}
