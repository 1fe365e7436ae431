/*
 * Holds color settings that the XML serializer can persist. SerializableColor turns a Color into
 * text ("NamedColor:name" or "ARGBColor:a:r:g:b") and back, and every other type here stores its
 * colors through it. ColorLookupScheme keeps named color variables, a spectrum definition, a
 * default color and a list of ColorLookupTable objects, and reads or writes the whole scheme as
 * one XML file. ColorLookupTable maps one value of a first variable, or a pair of values of two
 * variables, to a color. It finds values by name, turns their list positions into an integer key,
 * and resolves that key through a Hashtable cache that each mutating member rebuilds.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;

using System.Windows.Forms;
using System.Xml.Serialization;


namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Class used to serialize colors
    /// </summary>
    [Serializable()]
    public class SerializableColor
    {
        /// <summary>
        /// Tags the text form; the member name is written as the first colon-separated field and
        /// parsed back without regard to case.
        /// </summary>
        public enum ColorFormat
        {
            NamedColor,
            ARGBColor
        };

        /// <summary>
        /// The XML serializer skips this field and writes XmlColor instead, which is computed from
        /// it on every read.
        /// </summary>
        [XmlIgnore()]
        public Color color = Color.Black;

        /// <summary>
        /// Constructor assuming a value.
        /// </summary>
        /// <param name="clr">The color number to be used.</param>
        public SerializableColor(Color clr)
        {
            color = clr;
        }

        /// <summary>
        /// Constructor assuming color black.
        /// </summary>
        public SerializableColor()
        {
            // The field initializer already holds black, so nothing is set here; the XML
            // serializer needs this parameterless constructor to create instances.
            ;
        }

        /// <summary>
        /// Serializes color member into a string
        /// </summary>
        /// <param name="color">The color object to serialize</param>
        /// <returns>The serialized color in string format</returns>
        public string SerializeColor(Color color)
        {
            // The parameter hides the field of the same name, so this formats whatever is passed
            // in. Named colors keep their name, e.g. Color.Red gives "NamedColor:Red". Any other
            // color is written as four byte components, e.g. "ARGBColor:128:10:20:30", and that
            // includes one built with Color.FromArgb whose value equals a named color.
            if (color.IsNamedColor)
            {
                // if the color is predefined in the Color structure, store
                // the name
                return string.Format("{0}:{1}", ColorFormat.NamedColor, color.Name);
            }
            else
            {
                // if the color is not defined in the Color structure, store
                // each component 
                return string.Format("{0}:{1}:{2}:{3}:{4}",
                                         ColorFormat.ARGBColor,
                                         color.A, color.R, color.G, color.B);
            }
        }

        /// <summary>
        /// Converts a serialized color back into a Color object.
        /// </summary>
        /// <param name="color">The serialized color to extract</param>
        /// <returns>A deserialized Color value.</returns>	
        public Color DeserializeColor(string color)
        {
            // Part 0 is the tag; a named color adds one more part and an ARGB color four, so
            // "ARGBColor:128:10:20:30" splits into five parts. Fewer parts than the tag needs
            // throw IndexOutOfRangeException.
            string[] colorParts = color.Split(new char[] { ':' });
            // Enum.Parse ignores case and throws ArgumentException for text that is neither a
            // member name nor a number, so a malformed tag raises an exception rather than
            // returning Color.Empty.
            ColorFormat format = (ColorFormat)Enum.Parse(
                typeof(ColorFormat), colorParts[0], true);

            switch (format)
            {
                case ColorFormat.NamedColor:
                    return Color.FromName(colorParts[1]);
                case ColorFormat.ARGBColor:
                    byte a, r, g, b;
                    // byte.Parse throws for text that is not a number or falls outside 0 to 255.
                    a = byte.Parse(colorParts[1]);
                    r = byte.Parse(colorParts[2]);
                    g = byte.Parse(colorParts[3]);
                    b = byte.Parse(colorParts[4]);
                    return Color.FromArgb(a, r, g, b);
                // Reached only when the tag is numeric text whose value matches neither member,
                // such as "5".
                default:
                    //Invalid color definition
                    return Color.Empty;
            }
        }

        /// <summary>
        /// The XML element "Color" round-trips through this string: reading the property serializes
        /// the current color, and writing it parses the text and replaces the color.
        /// </summary>
        [XmlElement("Color")]
        public string XmlColor
        {
            get
            {
                return SerializeColor(color);
            }

            set
            {
                color = this.DeserializeColor(value);
            }
        }
    }


    [Serializable()]
    public class ColorLookupScheme
    {
        /// <summary>
        /// Pairs a name with a color; the scheme's lookups compare names exactly and
        /// case-sensitively.
        /// </summary>
        [Serializable()]  
        public class ColorLookupSchemeVariable
        {
            private SerializableColor color;
            private string name = "";

            /// <summary>
            /// Leaves the color null; SetColorVariable and AddColorVariable assign one right after
            /// construction.
            /// </summary>
            public ColorLookupSchemeVariable()
            { ;}
            
            public ColorLookupSchemeVariable(string strName, Color clrColor)
            {
                name = strName;
                color = new SerializableColor(clrColor);
            }

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public SerializableColor Color
            {
                get { return color; }
                set { color = value; }
            }
        }

        /// <summary>
        /// Groups an interpolation mode, a color for invalid expressions and a list of
        /// SerializableColor entries. The scheme only stores and persists these settings, and its
        /// lookups never read them.
        /// </summary>
        [Serializable()]
        public class ColorSpectrumDefinition
        {
            // If 'true' then colors will be blended using HSL representation of the color
            private bool hslInterpolation;
            private SerializableColor invalidColor;
            private ArrayList arColorVariables = new ArrayList();
            

            public ColorSpectrumDefinition()
            { ;}

            // If 'true' then colors will be blended using HSL representation of the color.
            // Otherwise they will be blended by RGB representation.
            public bool HSLInterpolation
            {
                get { return hslInterpolation; }
                set { hslInterpolation = value; }
            }

            // Mask color for invalid expression
            public SerializableColor InvalidColor
            {
                get { return invalidColor; }
                set { invalidColor = value; }
            }

            /// <summary>
            /// With no setter, the XML serializer loads this list by adding items to the instance
            /// the getter returns; XmlArrayItem names the item type, which an ArrayList cannot
            /// convey.
            /// </summary>
            [XmlArrayItem(typeof(SerializableColor))] 
            public ArrayList ColorVariables
            {
                get { return arColorVariables; }
            }
        }

        /// <summary>
        /// Optional so formatter-based deserialization accepts streams that lack it; the XML
        /// serializer ignores this attribute and leaves the property null when its element is
        /// absent.
        /// </summary>
        [OptionalField()] 
        private ColorSpectrumDefinition spectrumDefinition;

        private ArrayList arColorVariables = new ArrayList();
        private ArrayList arColorLookupTables = new ArrayList();
        private SerializableColor defaultColor = new SerializableColor(Color.Black);

        /// <summary>
        /// Clear replaces the two lists the field initializers already created; defaultColor and
        /// spectrumDefinition keep their initial values.
        /// </summary>
        public ColorLookupScheme()
        {
            Clear();
        }

        /// <summary>
        /// Resets only the variable and table lists; the default color and spectrum definition
        /// survive. A list reference a caller held from before no longer reflects the scheme.
        /// </summary>
        public void Clear()
        {
            arColorVariables = new ArrayList();
            arColorLookupTables = new ArrayList();
        }

        // Properties
        [XmlArrayItem(typeof(ColorLookupScheme.ColorLookupSchemeVariable))]          
        public ArrayList ColorVariables
        {
            // Returned by reference, so callers can add or remove entries directly; lookups skip
            // any item that is not a ColorLookupSchemeVariable.
            get { return arColorVariables; }
        }

        public ColorSpectrumDefinition SpectrumDefinition
        {
            get { return spectrumDefinition; }
            set { spectrumDefinition = value; }
        }

        /// <summary>
        /// Same get-only pattern as ColorVariables: on load the XML serializer adds
        /// ColorLookupTable items to this existing list.
        /// </summary>
        [XmlArrayItem(typeof(ColorLookupTable))]
        public ArrayList ColorLookupTables
        {
            get { return arColorLookupTables; }
        }

        /// <summary>
        /// GetVariableColor returns this whenever a name is not found; it starts as black.
        /// </summary>
        public SerializableColor DefaultColor
        {
            get { return defaultColor; }
            set { defaultColor = value; }
        }

        /// <summary>
        /// Linear scan that returns the first variable whose name equals strName exactly, or null.
        /// Entries of other types are skipped, and with duplicate names the later entries are never
        /// reached.
        /// </summary>
        private ColorLookupSchemeVariable GetColorVariable(string strName)
        {
            for (int ndx = 0; ndx < ColorVariables.Count; ndx++)
            {
                ColorLookupSchemeVariable var = ColorVariables[ndx] as ColorLookupSchemeVariable;
                if (var != null)
                {
                    if (var.Name == strName)
                    {
                        return var;
                    }
                }
            }
            return null;
        }

        public bool GetVariableColor(string strName, out Color clr)
        {
            // Preset to the default so the out value is still meaningful when the name is missing
            // and false is returned.
            clr = defaultColor.color;
            ColorLookupSchemeVariable var = GetColorVariable(strName);
            if (var != null)
            {
                clr = var.Color.color;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same lookup without the found flag, so here a missing name cannot be told apart from a
        /// variable whose color equals the default.
        /// </summary>
        public Color GetVariableColor(string strName)
        {
            Color clr = defaultColor.color;
            ColorLookupSchemeVariable var = GetColorVariable(strName);
            if (var != null)
            {
                clr = var.Color.color;       
            }
            return clr;
        }

        /// <summary>
        /// Updates an existing variable in place and keeps its list position; only an unknown name
        /// appends a new entry.
        /// </summary>
        public void SetColorVariable(string strName, Color clrColor)
        {
            ColorLookupSchemeVariable var = GetColorVariable(strName);
            if (var != null)
            {
                // A new wrapper replaces the old one, so a reference a caller held to the previous
                // SerializableColor keeps the old color.
                var.Color = new SerializableColor(clrColor);
            }
            else
            {
                ColorLookupSchemeVariable new_var = new ColorLookupSchemeVariable();
                new_var.Name = strName;
                new_var.Color = new SerializableColor(clrColor);
                ColorVariables.Add(new_var);
            }
        }

        /// <summary>
        /// Unlike SetColorVariable, an existing variable is removed and a new one appended, so the
        /// name moves to the end of the list. For example, adding B to [A, B, C] gives [A, C, B].
        /// </summary>
        public void AddColorVariable(string strName, Color clrColor)
        {
            ColorLookupSchemeVariable var = GetColorVariable(strName);
            if (var != null)
            {
                ColorVariables.Remove(var);
            }
            ColorLookupSchemeVariable new_var = new ColorLookupSchemeVariable();
            new_var.Name = strName;
            new_var.Color = new SerializableColor(clrColor);
            ColorVariables.Add(new_var);
        }

        /// <summary>
        /// Returns the first table whose Name matches exactly, or null; the cast skips list entries
        /// of any other type.
        /// </summary>
        public ColorLookupTable GetLookupTable(string strName)
        {
            for (int ndx = 0; ndx < ColorLookupTables.Count; ndx++)
            {
                ColorLookupTable var = ColorLookupTables[ndx] as ColorLookupTable;
                if (var != null)
                {
                    if (var.Name == strName)
                    {
                        return var;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null on any failure, whether the file is missing, unreadable or not valid XML
        /// for this type, so callers must check the result. Unlike SaveToFile, no message is shown.
        /// </summary>
        public static ColorLookupScheme ReadFromFile(string strXMLFile)
        {
            ColorLookupScheme scheme = null;
            try
            {
                using (FileStream File = new FileStream(strXMLFile, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer x = new XmlSerializer(typeof(ColorLookupScheme));
                    scheme = (ColorLookupScheme)x.Deserialize(File);
                    File.Close();
                }
            }
            catch
            {
                scheme = null;
            }
            return scheme;
        }

        /// <summary>
        /// StreamWriter creates or truncates the file before serialization starts, so a failure
        /// midway can leave it empty or partly written. Any exception is shown in a message box and
        /// turned into a false result.
        /// </summary>
        public bool SaveToFile(string strXMLFile)
        {
            try
            {
                using (TextWriter write = new StreamWriter(strXMLFile))
                {
                    XmlSerializer x = new XmlSerializer(typeof(ColorLookupScheme));
                    x.Serialize(write, this);
                    write.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "File Save", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }
    }


    /// <summary>
    /// Holds one or two lookup variables, each a named list of values with a base color, plus
    /// explicit per-cell colors in DefinedColors. A cell's key is the first variable's value index
    /// times MAXVARIABLES plus the second variable's value index. For example, indexes 2 and 3 give
    /// 2 × 16 + 3 = 35, and with no second variable the key is just index × 16.
    /// </summary>
    [Serializable()]
    public class ColorLookupTable
    {
        /// <summary>
        /// One value of a lookup variable; its BaseColor becomes the starting color of that value's
        /// cells. A new instance is named "Value" until renamed.
        /// </summary>
        [Serializable()]
        public class ColorLookupTableValue
        {
            private string name = "Value";
            private SerializableColor baseColor;

            // Properties
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public SerializableColor BaseColor
            {
                get { return baseColor; }
                set { baseColor = value; }
            }
        }

        /// <summary>
        /// A lookup variable is a name plus its ordered values. A value's position in Variables,
        /// not its name, goes into the cell key.
        /// </summary>
        [Serializable()]
        public class ColorLookupTableVariable
        {
            private string name = "Var";
            private ArrayList arVariables = new ArrayList();

            // Properties
            public string Name
            {
                get { return name; }
                set { name = value; }
            }


            [XmlArrayItem(typeof(ColorLookupTable.ColorLookupTableValue))]
            public ArrayList Variables
            {
                get { return arVariables; }
            }
        }

        /// <summary>
        /// An explicit color for one cell, stored with the key GetLookupKey built; a new instance
        /// holds -1 until a key is assigned.
        /// </summary>
        [Serializable()]
        public class ColorLookupTableColor
        {
            private int key = -1;
            private SerializableColor color;

            // Properties
            public int Key
            {
                get { return key; }
                set { key = value; }
            }

            public SerializableColor Color
            {
                get { return color; }
                set { color = value; }
            }
        }

        /// <summary>
        /// Row stride of the key: first-variable value i owns keys i × 16 through i × 16 + 15,
        /// which leaves room for 16 second-variable values per row.
        /// </summary>
        private const int MAXVARIABLES = 16;

        // The resulting colors 
        [XmlIgnore()]
        private Hashtable colorLookupTable;

        // Actual color values defined
        private ArrayList arDefinedColors = new ArrayList();

        // Variable 1
        private ColorLookupTableVariable var1 = new ColorLookupTableVariable();

        // Variable 2
        private ColorLookupTableVariable var2;

        private string name = "Color Table";
        private string labelColor = "Color";

        /// <summary>
        /// Used for cells whose base color is missing and for keys absent from the cache. It has no
        /// public property, so the XML never carries it.
        /// </summary>
        private Color DEFAULTCOLOR = Color.Black;
        /// <summary>
        /// Leaves the cache null. GetLookupColor reads the cache, so a Variable1 or Variable2
        /// assignment or a mutating member must run GenerateLookupTable first.
        /// </summary>
        public ColorLookupTable()
        { ; }

        /// <summary>
        /// Rebuilds the whole key-to-Color cache from scratch. First each cell gets its row's base
        /// color from the first variable, then each DefinedColors entry overwrites its key.
        /// Example: values A (red) and B (blue) with second values x and y give keys 0 and 1 red
        /// and 16 and 17 blue; a defined entry with key 17 and green then turns B/y green.
        /// </summary>
        private void GenerateLookupTable()
        {
            colorLookupTable = new Hashtable();
            if (var1 != null)
            {
                for (int ndx1 = 0; ndx1 < var1.Variables.Count; ndx1++)
                {
                    ColorLookupTableValue lookup_var1 = var1.Variables[ndx1] as ColorLookupTableValue;
                    if (lookup_var1 != null)
                    {
                        // Base colors of the second variable are not read; every cell in a row
                        // starts with the first variable's color. If the second variable has no
                        // values, the row gets no cells at all.
                        if (var2 != null)
                        {
                            for (int ndx2 = 0; ndx2 < var2.Variables.Count; ndx2++)
                            {
                                // A value without a BaseColor falls back to DEFAULTCOLOR.
                                if (lookup_var1.BaseColor == null)
                                {
                                    colorLookupTable[ndx1 * MAXVARIABLES + ndx2] = DEFAULTCOLOR;
                                }
                                else
                                {
                                    colorLookupTable[ndx1 * MAXVARIABLES + ndx2] = lookup_var1.BaseColor.color;
                                }
                            }
                        }
                        else
                        {
                            // Without a second variable each value owns a single cell at index ×
                            // 16.
                            if (lookup_var1.BaseColor == null)
                            {
                                colorLookupTable[ndx1 * MAXVARIABLES] = DEFAULTCOLOR;
                            }
                            else
                            {
                                colorLookupTable[ndx1 * MAXVARIABLES] = lookup_var1.BaseColor.color;
                            }
                        }
                    }
                }
            }


            // Defined colors are applied last so they win over base colors. With duplicate keys
            // the later entry wins, and an entry whose key matches no current cell is still added.
            for (int ndx = 0; ndx < DefinedColors.Count; ndx++)
            {
                ColorLookupTableColor lookup_color = DefinedColors[ndx] as ColorLookupTableColor;
                if(lookup_color != null)
                {
                    colorLookupTable[lookup_color.Key] = lookup_color.Color.color;
                }
            }
        }

        // Properties
        [XmlArrayItem(typeof(ColorLookupTable.ColorLookupTableColor))] 
        public ArrayList DefinedColors
        {
            // Returned by reference; changes made directly through it reach the cache only at the
            // next rebuild.
            get { return arDefinedColors; }
        }

        public ColorLookupTableVariable Variable1
        {
            get { return var1; }
            set 
            {
                // Assigning a variable rebuilds the cache right away, so lookups see the new
                // variable's values.
                var1 = value;
                GenerateLookupTable();
            }
        }

        public ColorLookupTableVariable Variable2
        {
            get { return var2; }
            set 
            {
                // Setting this to null turns the table back into a one-variable table on rebuild.
                var2 = value;
                GenerateLookupTable();
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string ColorLabel
        {
            get { return labelColor; }
            set { labelColor = value; }
        }


        // Class methods
        public void Clear()
        {
            // Drops both variables and every defined color, leaving an empty cache. AddVar1Value
            // and GetLookupColor then throw until SetLookupVar1 runs again.
            var1 = null;
            var2 = null;
            DefinedColors.Clear();
            GenerateLookupTable();
        }

        /// <summary>
        /// Replaces the first variable with an empty one of the given name. Existing DefinedColors
        /// keep their keys, so they apply to whatever values later take the same positions.
        /// </summary>
        public void SetLookupVar1(string strName)
        {
            if (strName == null)
            {
                throw new Exception("Variable name cannot be null");
            }
            var1 = new ColorLookupTableVariable();
            var1.Name = strName;
            GenerateLookupTable();
        }

        /// <summary>
        /// Same as SetLookupVar1 for the second variable; once it is set, every lookup must supply
        /// a second value.
        /// </summary>
        public void SetLookupVar2(string strName)
        {
            if (strName == null)
            {
                throw new Exception("Variable name cannot be null");
            }
            var2 = new ColorLookupTableVariable();
            var2.Name = strName;
            GenerateLookupTable();
        }

        /// <summary>
        /// Appends a value to the first variable. A name already present is ignored: its original
        /// base color stays and the cache is not rebuilt.
        /// </summary>
        public void AddVar1Value(string strValue, Color baseColor)
        {
            if (var1 == null)
            {
                throw new Exception("Variable not defined");
            }
            for (int ndx = 0; ndx < var1.Variables.Count; ndx++)
            {
                ColorLookupTableValue v1 = var1.Variables[ndx] as ColorLookupTableValue;
                if (v1 != null)
                {
                    if (v1.Name == strValue)
                    {
                        return;
                    }
                }
            }

            ColorLookupTableValue var = new ColorLookupTableValue();
            var.Name = strValue;
            var.BaseColor = new SerializableColor(baseColor);
            var1.Variables.Add(var);
            GenerateLookupTable();
        }

        /// <summary>
        /// Mirror of AddVar1Value for the second variable; the base color is stored, but
        /// GenerateLookupTable does not use it.
        /// </summary>
        public void AddVar2Value(string strValue, Color baseColor)
        {
            if (var2 == null)
            {
                throw new Exception("Variable not defined");
            }
            for (int ndx = 0; ndx < var2.Variables.Count; ndx++)
            {
                ColorLookupTableValue v1 = var2.Variables[ndx] as ColorLookupTableValue;
                if (v1 != null)
                {
                    if (v1.Name == strValue)
                    {
                        return;
                    }
                }
            }

            ColorLookupTableValue var = new ColorLookupTableValue();
            var.Name = strValue;
            var.BaseColor = new SerializableColor(baseColor);
            var2.Variables.Add(var);
            GenerateLookupTable();
        }

        /// <summary>
        /// Turns value names into a cell key and throws when the first variable or first value is
        /// null. A missing first value gives index -1, so the key goes negative: -16 without a
        /// second variable, or -16 + 3 = -13 with second index 3. Callers treat any negative key as
        /// not found.
        /// </summary>
        private int GetLookupKey(string strValue1, string strValue2)
        {
            if (var1 == null)
            {
                throw new Exception("Variable 1 not initialized");
            }
            if (strValue1 == null)
            {
                throw new Exception("Variable 1 not initialized");
            }
            int nVar1NDX = -1;
            for (int ndx = 0; ndx < var1.Variables.Count; ndx++)
            {
                ColorLookupTableValue v1 = var1.Variables[ndx] as ColorLookupTableValue;
                if (v1 != null)
                {
                    if (v1.Name == strValue1)
                    {
                        nVar1NDX = ndx;
                        break;
                    }
                }
            }

            // Without a second variable strValue2 is ignored here; the public callers reject a
            // non-null second value before calling.
            if (var2 == null)
            {
                return (nVar1NDX * MAXVARIABLES);
            }

            if (strValue2 == null)
            {
                throw new Exception("Variable 2 not initialized");
            }
            int nVar2NDX = -1;
            for (int ndx = 0; ndx < var2.Variables.Count; ndx++)
            {
                ColorLookupTableValue v2 = var2.Variables[ndx] as ColorLookupTableValue;
                if (v2 != null)
                {
                    if (v2.Name == strValue2)
                    {
                        nVar2NDX = ndx;
                        break;
                    }
                }
            }

            // Only the second index is checked here; a missing first index shows up as a negative
            // key instead.
            if (nVar2NDX < 0)
            {
                return -1;
            }

            return (nVar1NDX * MAXVARIABLES + nVar2NDX);
        }


        /// <summary>
        /// One-value form. It works only while no second variable is set, because GetLookupKey
        /// throws when a second variable exists and no second value is given.
        /// </summary>
        public Color GetLookupColor(string strValue)
        {
            return GetLookupColor(strValue, null);
        }

        /// <summary>
        /// Finds the first DefinedColors entry with the given key, or null; SetLookupColor uses it
        /// to keep at most one entry per key.
        /// </summary>
        private ColorLookupTableColor GetTableLookupColor(int nIndex)
        {
            for(int nColorNDX=0; nColorNDX<DefinedColors.Count; nColorNDX++)
            {
                ColorLookupTableColor color_value = DefinedColors[nColorNDX] as ColorLookupTableColor;
                if(color_value!= null)
                {
                    if(color_value.Key == nIndex)
                    {
                        return color_value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Validates the variables, computes the key and reads the cache. Unknown value names throw
        /// rather than returning a default; only a valid key with no cache entry yields
        /// DEFAULTCOLOR.
        /// </summary>
        public Color GetLookupColor(string strValue1, string strValue2)
        {
            Color clrColor = DEFAULTCOLOR;
            if (var1 == null)
            {
                throw new Exception("Variable 1 not initialized");
            }
            if ((strValue2 != null) && (var2 == null))
            {
                throw new Exception("Variable 2 not initialized");
            }

            int nIndex = GetLookupKey(strValue1, strValue2);

            if (nIndex < 0)
            {
                throw new Exception("Variables not found");
            }

            // The cache is not rebuilt here, so it reflects the last mutating call.
            if (colorLookupTable.ContainsKey(nIndex))
            {
                clrColor = (Color)colorLookupTable[nIndex];
            }
            return clrColor;
        }


        /// <summary>
        /// Stores an explicit color for one cell. Any earlier entry with the same key is removed
        /// first, then a new entry is appended and the cache rebuilt so GetLookupColor sees the
        /// change at once.
        /// </summary>
        public void SetLookupColor(string strValue1, string strValue2, Color clrColor)
        {
            if (var1 == null)
            {
                throw new Exception("Variable 1 not initialized");
            }
            if ((strValue2 != null) && (var2 == null))
            {
                throw new Exception("Variable 2 not initialized");
            }

            int nIndex = GetLookupKey(strValue1, strValue2);

            if (nIndex < 0)
            {
                throw new Exception("Variables not found");
            }

            ColorLookupTableColor old_entry = GetTableLookupColor(nIndex);
            if (old_entry != null)
            {
                // Remmove the old color definition
                DefinedColors.Remove(old_entry);
            }

            // Enter new color
            ColorLookupTableColor table = new ColorLookupTableColor();
            table.Color = new SerializableColor(clrColor);
            table.Key = nIndex;
            DefinedColors.Add(table);

            GenerateLookupTable();
        }


        /// <summary>
        /// One-value form for tables without a second variable.
        /// </summary>
        public void SetLookupColor(string strValue, Color clrColor)
        {
            SetLookupColor(strValue, null, clrColor);
        }

        // Returns all values of fariable 1
        public void GetVar1Values(out System.Collections.Generic.List<string> lsValues)
        {
            // Stays null when the first variable is unset, which callers can tell apart from the
            // empty list of a variable that has no values.
            lsValues = null;
            if (var1 != null)
            {
                lsValues = new System.Collections.Generic.List<string>();

                for (int ndx1 = 0; ndx1 < var1.Variables.Count; ndx1++)
                {
                    ColorLookupTableValue lookup_var1 = var1.Variables[ndx1] as ColorLookupTableValue;
                    if (lookup_var1 != null)
                    {
                        lsValues.Add(lookup_var1.Name);
                    }
                }
            }
        }

        // Returns all values of fariable 2
        public void GetVar2Values(out System.Collections.Generic.List<string> lsValues)
        {
            // Null means no second variable; an empty list means one with no values yet.
            lsValues = null;
            if (var2!= null)
            {
                lsValues = new System.Collections.Generic.List<string>();

                for (int ndx1 = 0; ndx1 < var2.Variables.Count; ndx1++)
                {
                    ColorLookupTableValue lookup_var2 = var2.Variables[ndx1] as ColorLookupTableValue;
                    if (lookup_var2 != null)
                    {
                        lsValues.Add(lookup_var2.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Width counts first-variable values and height second-variable values. An unset variable
        /// counts as 0, so a one-variable table reports height 0.
        /// </summary>
        public Size GetMatrixSize()
        {
            Size smSize = new Size(0, 0);
            if (var1 != null)
            {
                smSize.Width = var1.Variables.Count;
            }
            if (var2 != null)
            {
                smSize.Height = var2.Variables.Count;
            }
            return smSize;
        }
    }
}
