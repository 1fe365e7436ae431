/*
 * Describes a numeric interval with an optional step size, holding all three values as doubles
 * that stay NaN while unset. Callers use it to test values and to clamp and snap them to steps.
 * The bounds round-trip through XML attributes.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public class Range
    {
        /// <summary>
        /// NaN marks an unset bound. IsValid checks for it, and ConstrainValue, ConstrainMinValue
        /// and ConstrainMaxValue return their input unchanged while either bound is NaN.
        /// </summary>
        private double min = double.NaN;	// member variables 
        private double max = double.NaN;
        /// <summary>
        /// OptionalField lets serialized data that lacks this field still deserialize.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private double increment = double.NaN;

        /// <summary>
        /// The constructors store the bounds as given and neither swap nor clamp them; only the
        /// property setters keep min no greater than max.
        /// </summary>
        public Range(int min, int max)
        {
            this.min = min;
            this.max = max;
        }
        public Range(double min, double max)
        {
            this.min = min;
            this.max = max;
        }
        public Range(double min, double max, double increment)
        {
            this.min = min;
            this.max = max;
            this.increment = increment;
        }
        public Range(Range src)
        {
            this.min = src.min;
            this.max = src.max;
            this.increment = src.increment;
        }

        public bool IsValid
        {
            get { return !double.IsNaN(this.min) && !double.IsNaN(this.max); }
        }


        public double Min
        {
            get { return this.min; }
            // Clamps to the current max: with max 5, setting Min to 8 stores 5. When max is NaN
            // the comparison is false, so any value is kept.
            set
            {
                this.min = value;
                if (this.min > this.max)
                    this.min = this.max;
            }
        }
        public double Increment
        {
            get { return this.increment; }
            set
            {
                this.increment = value;
            }
        }
        public double Max
        {
            get { return this.max; }
            set
            {
                this.max = value;
                if (this.max < this.min)
                    this.max = this.min;
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer and sends ties to the even one, so a min
        /// of 2.5 reads as 2 and a min of 3.5 reads as 4.
        /// </summary>
        public int iMin
        {
            get { return Convert.ToInt32(this.min); }
            set
            {
                this.min = value;
                if (this.min > this.max)
                    this.min = this.max;
            }
        }
        public int iMax
        {
            get { return Convert.ToInt32(this.max); }
            set
            {
                this.max = value;
                if (this.max < this.min)
                    this.max = this.min;
            }
        }
        /// <summary>
        /// Inclusive at both ends. With a NaN bound every comparison is false, so the result is
        /// false.
        /// </summary>
        public bool InRange(int value)
        {
            return (value >= this.min) && (value <= this.max);
        }
        public bool InRange(double value)
        {
            return (value >= this.min) && (value <= this.max);
        }
        /// <summary>
        /// Snaps and clamps value, then caps it at maxvalue, so a lower bound cannot pass a
        /// companion upper value. Example: with range 0–10, value 7 and maxvalue 5, the result is
        /// 5.
        /// </summary>
        public double ConstrainMinValue(double value, double maxvalue)
        {
            if (!this.IsValid)
                return value;
            return Math.Min(this.ConstrainValue(value), maxvalue);
        }
        /// <summary>
        /// Snaps to multiples of increment counted from zero, not from min, then clamps. Example:
        /// with increment 0.5, range 0.2–3 and value 1.3, 1.3/0.5 = 2.6 rounds to 3 steps, giving
        /// 1.5. A value of 0.1 rounds to 0 steps and is clamped up to 0.2, which is not a multiple
        /// of the step.
        /// </summary>
        public double ConstrainValue(double value)
        {
            if (!this.IsValid)
                return value;

            double result = value;

            if (!double.IsNaN(increment))
            {
                // Math.Round sends ties to the even number by default, so 1.25/0.5 = 2.5 rounds to
                // 2 steps, giving 1.0.
                int steps = (int)Math.Round(value / increment);
                result = increment * steps;
            }
            result = Math.Max(this.min, result);
            result = Math.Min(this.max, result);
            return result;
        }

        /// <summary>
        /// The mirror of ConstrainMinValue: the constrained value is raised to at least minvalue.
        /// </summary>
        public double ConstrainMaxValue(double value, double minvalue)
        {
            if (!this.IsValid)
                return value;
            return Math.Max(this.ConstrainValue(value), minvalue);
        }

        public string RangeErrorString
        {
            get { return String.Format("Valid range is >= {0} and <= {1}", this.min, this.max); }
        }

        /// <summary>
        /// Writes only Min and Max, in the invariant culture. The increment is not stored, so a
        /// range read back has no step size.
        /// </summary>
        public XmlNode CreateXmlNode(string name, XmlDocument doc)
        {
            // create node
            XmlElement node = doc.CreateElement(name);

            XmlAttribute mint = doc.CreateAttribute("Min");
            mint.Value = this.min.ToString(CultureInfo.InvariantCulture);
            node.Attributes.Append(mint);
            XmlAttribute maxt = doc.CreateAttribute("Max");
            maxt.Value = this.max.ToString(CultureInfo.InvariantCulture);
            node.Attributes.Append(maxt);
            return node;
        }

        /// <summary>
        /// Parses each bound in the invariant culture first and falls back to the current culture.
        /// A value such as 1,5 therefore still loads when the current culture uses a comma as
        /// decimal separator. The result comes from the two-argument constructor, so its increment
        /// is NaN.
        /// </summary>
        public static Range ReadXmlNode(XmlNode node)
        {
            double dmin = Double.MinValue;
            try
            {
                dmin = Double.Parse(node.Attributes["Min"].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch
            {
                dmin = Convert.ToDouble(node.Attributes["Min"].Value);
            }

            double dmax = Double.MaxValue;
            try
            {
                dmax = Double.Parse(node.Attributes["Max"].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch
            {
                dmax = Convert.ToDouble(node.Attributes["Max"].Value);
            }

            return new Range(dmin, dmax);
        }
    }
}
