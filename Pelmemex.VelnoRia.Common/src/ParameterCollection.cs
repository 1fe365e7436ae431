/*
 * Holds Parameter objects in a CollectionBase list and finds them by name without regard to case,
 * given either a string or a BaseParameters value. Typed getters turn a lookup into a value and
 * use the caller's default when the parameter is missing or has another type. For storage,
 * CreateXmlNode and ReadXmlNode convert to and from a ParameterStore element. SaveXmlToFile and
 * ReadXmlFromFile wrap that element in a VelnoRia root and encode it through Cipher when the file
 * ends in .xmx.
 */
using System;
using System.Xml;
using System.Collections;

namespace Pelmemex.VelnoRia.Common
{
      [Serializable()]
      public class ParameterCollection : CollectionBase
      {
            //constructor
            public ParameterCollection()
            {
            }

            /// <summary>
            /// Compares names after ToUpper, so "Speed" finds "SPEED". A null name matches only a
            /// parameter whose Name is null. The first match in list order wins, and null means
            /// there is no match.
            /// </summary>
            public Parameter GetParameter(string name)
            {
                foreach (Parameter parameter in this.List)
                {
                    if ((parameter.Name == null && name == null) || (parameter.Name != null && name != null && parameter.Name.ToUpper() == name.ToUpper()))
                    {
                        return parameter;
                    }
                }

                return null;
            }
            /// <summary>
            /// Same matching rules as GetParameter: the first parameter whose name matches, or
            /// null.
            /// </summary>
            public Parameter this[string name]
            {
                  get
                  {
                        foreach (Parameter parameter in this.List)
                        {
                            if (parameter.Name == null && name == null)
                            {
                                return parameter;
                            }
                            if (parameter.Name != null && name != null && parameter.Name.ToUpper() == name.ToUpper())
                            {
                                return parameter;
                            }
                        }
                        return null;

                  }
            }
            /// <summary>
            /// Looks up by the enum member's name, so a BaseParameters value finds a parameter only
            /// when the names match apart from case.
            /// </summary>
            public Parameter this[BaseParameters paramName]
            {
                get
                {
                    return this[paramName.ToString()];
                }
            }

            public int Add(Parameter value)
            {
                  return List.Add(value);
            }

            public int IndexOf(Parameter value)
            {
                  return List.IndexOf(value);
            }
            /// <summary>
            /// Tests by name, with the same case and null rules as the indexer; the overload below
            /// tests for the object instead.
            /// </summary>
            public bool Contains(string name)
            {
                foreach (Parameter parameter in this.List)
                {
                    if (parameter.Name == null && name == null)
                    {
                        return true;
                    }
                    if (parameter.Name != null && name != null && parameter.Name.ToUpper() == name.ToUpper())
                    {
                        return true;
                    }
                }
                return false;
            }
            public void Insert(int index, Parameter value)
            {
                  List.Insert(index, value);
            }

            public void Remove(Parameter value)
            {
                  List.Remove(value);
            }

            /// <summary>
            /// Goes through List.Contains, which tests object equality rather than comparing names.
            /// </summary>
            public bool Contains(Parameter value)
            {
                  return List.Contains(value);
            }


            protected override void OnInsert(int index, Object value)
            {
            }

            protected override void OnRemove(int index, Object value)
            {
            }

            protected override void OnSet(int index, Object oldValue, Object newValue)
            {
            }

            /// <summary>
            /// Compares the exact runtime type, so it rejects instances of classes derived from
            /// Parameter as well as other types. CollectionBase runs this check on list changes
            /// such as Add and Insert.
            /// </summary>
            protected override void OnValidate(Object value)
            {
                  if (value.GetType() != typeof(Parameter))
                        throw new ArgumentException("value must be of type Parameter.", "value");
            }

            public bool GetParamValueOrDefaultBool(Pelmemex.VelnoRia.Common.BaseParameters baseParameter, bool defaultValue)
            {
                  return GetParamValueOrDefaultBool (baseParameter.ToString(),defaultValue);
            }
		
		/// <summary>
		/// The caller's default is used only when no parameter has this name or its DataType is not
		/// bool. A matching parameter with an invalid value returns its own BoolDefaultValue
		/// instead. Example: an invalid bool parameter with BoolDefaultValue true returns true even
		/// when defaultValue is false.
		/// </summary>
		public bool GetParamValueOrDefaultBool (string baseParameter, bool defaultValue)
		{
                  if (this[baseParameter] != null
					&& this[baseParameter].DataType == typeof (bool))
                  {
                      if (!this[baseParameter].ValueValid)
                          return this[baseParameter].BoolDefaultValue;
                      return this[baseParameter].BoolValue;
					
                  }
                  return defaultValue;
            }

            public int GetParamValueOrDefaultInt(Pelmemex.VelnoRia.Common.BaseParameters baseParameter, int defaultValue)
            {
                  return GetParamValueOrDefaultInt (baseParameter.ToString(),defaultValue);
            }
            
		
		/// <summary>
		/// Follows the bool version: DataType must be exactly int or defaultValue is returned, and
		/// an invalid value falls back to IntDefaultValue.
		/// </summary>
		public int GetParamValueOrDefaultInt (string baseParameter, int defaultValue)
		{
                if (this[baseParameter] != null
					&& this[baseParameter].DataType == typeof(int))
                  {
                      if (!this[baseParameter].ValueValid)
                          return this[baseParameter].IntDefaultValue;
                      return this[baseParameter].IntValue;
					
                  }
                  return defaultValue;
		}

      public string GetParamValueOrDefaultString(Pelmemex.VelnoRia.Common.BaseParameters baseParameter, string defaultValue)
      {
          return this.GetParamValueOrDefaultString(baseParameter.ToString(), defaultValue);
      }
		/// <summary>
		/// Unlike the other getters there is no DataType check. Any parameter with this name yields
		/// its StringValue, or StringDefaultValue when its value is invalid.
		/// </summary>
		public string GetParamValueOrDefaultString (string baseParameter, string defaultValue)
		{
            if (this[baseParameter] != null)
            {
                if (!this[baseParameter].ValueValid)
                {
                    return this[baseParameter].StringDefaultValue;
                }

                return this[baseParameter].StringValue;
            }

                  return defaultValue;
		}
            public double GetParamValueOrDefaultDouble(Pelmemex.VelnoRia.Common.BaseParameters baseParameter, double defaultValue)
            {
                  return GetParamValueOrDefaultDouble(baseParameter.ToString(), defaultValue);
            }
            
            
            /// <summary>
            /// Accepts a parameter typed as either double or float; both are read through
            /// DoubleValue or DoubleDefaultValue.
            /// </summary>
            public double GetParamValueOrDefaultDouble(string baseParameter, double defaultValue)
            {
                if (this[baseParameter] != null)
                      if (this[baseParameter].DataType == typeof(double) || this[baseParameter].DataType == typeof(float))
                      {
                          if (!this[baseParameter].ValueValid)
                              return this[baseParameter].DoubleDefaultValue;
                          return this[baseParameter].DoubleValue;
					
                      }
                  return defaultValue;
            }
            /// <summary>
            /// Routes through the double getter: defaultValue is widened to double and the result
            /// is narrowed back to float, so float parameters follow the same path.
            /// </summary>
            public float GetParamValueOrDefaultFloat(Pelmemex.VelnoRia.Common.BaseParameters baseParameter, float defaultValue)
            {
                  return (float)GetParamValueOrDefaultDouble (baseParameter.ToString(),defaultValue);
            }

            /// <summary>
            /// Writes a VelnoRia root holding this collection's ParameterStore node, the layout
            /// that ReadXmlFromFile expects.
            /// </summary>
            public void SaveXmlToFile(string filename)
            {
                try
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

                    System.Xml.XmlElement root = doc.CreateElement("VelnoRia");
                    doc.AppendChild(root);

                    System.Xml.XmlNode node = this.CreateXmlNode(doc);
                    root.AppendChild(node);

                    // The extension is compared in lower case, so ".XMX" also selects the encoded
                    // form; any other extension is written as plain XML.
                    if (System.IO.Path.GetExtension(filename.ToLower()) == ".xmx")
                    {
                        Cipher.WriteEncodedFile(doc.InnerXml, filename, Cipher.Scheme.VelnoriaScheme);
                    }
                    else
                    {
                        doc.Save(filename);
                    }
                }
                catch (Exception saveParamXmlException)
                {
                    // The error is shown in a message box and not rethrown, so the method returns
                    // normally after a failed save.
                    System.Windows.Forms.MessageBox.Show(saveParamXmlException.Message);
                }
            }

            /// <summary>
            /// Updates the parameter values if the params exist in the collection.
            /// WARNING:  Doesn't check if data types match
            /// </summary>
            /// <param name="paramCollection"></param>
            public void UpdateParameterValues(ParameterCollection paramCollection)
            {
                  if (paramCollection == null) return;
                // Updates only parameters that already exist in this collection; names that appear
                // only in paramCollection are not added. Names are matched without regard to case.
                foreach (Parameter param in this.InnerList)
                {
                    if (paramCollection.Contains(param.Name))
                    {
                        Parameter p = paramCollection[param.Name];
                        if (p != null)
                        {
                            param.CopyValues(p);
                        }

                    }
                }
            }

            public static ParameterCollection ReadXmlFromFile(string filename)
            {
                string filenameToOpen = filename;
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

                // When the given file is missing, the path is lower-cased and ".xml" is replaced
                // by ".xmx" to try the encoded copy, so "Setup.xml" becomes "setup.xmx". If that
                // file is missing too, null is returned.
                if (!System.IO.File.Exists(filenameToOpen))
                {
                    filenameToOpen = filenameToOpen.ToLower().Replace(".xml", ".xmx");
                    if (!System.IO.File.Exists(filenameToOpen))
                    {
                        return null;
                    }
                }
                try
                {
                    // Whether to decode or load plain XML depends on the extension of the resolved
                    // file, not of the name that was passed in.
                    if (System.IO.Path.GetExtension(filenameToOpen).ToUpper() == ".XMX")
                    {
                        // decrypt the file and load into the document
                        string xmlString = Cipher.ReadEncodedFile(filenameToOpen, Cipher.Scheme.VelnoriaScheme);
                        doc.LoadXml(xmlString);
                    }
                    else
                    {
                        doc.Load(filenameToOpen);
                    }
                }
                catch
                {
                    // Any failure to read, decode or parse the file ends with null and shows no
                    // message.
                    return null;
                }


                try
                {
                    // A bare name in SelectSingleNode looks only at direct children of the root,
                    // matching the layout SaveXmlToFile writes. If there is no such child, the
                    // method falls through to null.
                    System.Xml.XmlNode secNode = doc.DocumentElement.SelectSingleNode("ParameterStore");
                    if (secNode != null)
                    {
                        return ReadXmlNode(secNode);
                    }
                }
                catch (Exception parmException)
                {
                    // Errors while building the parameters are shown in a message box, and null is
                    // then returned.
                    System.Windows.Forms.MessageBox.Show(parmException.Message);
                }
                return null;
            }
            public System.Xml.XmlNode CreateXmlNode(System.Xml.XmlDocument doc)
            {
                // create node
                System.Xml.XmlElement node = doc.CreateElement("ParameterStore");

                // Writes parameters in list order, each through its own CreateXmlNode.
                for (int i = 0; i < this.List.Count; i++)
                {
                    System.Xml.XmlNode param = (this.List[i] as Parameter).CreateXmlNode(doc);
                    node.AppendChild(param);
                }
                return node;
            }

            /// <summary>
            /// Reads only the direct "Parameter" children of rootNode. Entries for which
            /// Parameter.ReadXmlNode returns null are skipped, so the result can hold fewer
            /// parameters than there are elements. A node with no such children gives an empty
            /// collection.
            /// </summary>
            public static ParameterCollection ReadXmlNode(System.Xml.XmlNode rootNode)
            {
                  ParameterCollection c = new ParameterCollection ();
                System.Xml.XmlNodeList nodelist = rootNode.SelectNodes("Parameter");
                foreach (System.Xml.XmlNode node in nodelist)
                {
                    Parameter p = Parameter.ReadXmlNode(node);
                    if (p != null)
                    {
                        c.Add(p);
                    }
                }
                return c;
            }

      }
}
