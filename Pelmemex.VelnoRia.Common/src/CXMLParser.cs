/*
 * Loads an XML file into an in-memory tree of CXMLElement nodes, then offers navigation and typed
 * attribute lookups over that tree. If the named file is missing, its name with the last character
 * changed to "x" is tried instead, and such ".xmx" files are read through Cipher. Initialize and
 * ParseXMLFile pick the file, set up the shared m_Xtr reader, let ReadXml and ReadElement build
 * the tree under m_RootNodes, and then close the reader. The navigation methods move
 * m_CurrentRootNode around the tree, and every attribute getter searches from that node, so a file
 * must be loaded and the cursor placed before values are read. Element text is stored as an
 * attribute pair named after its element.
 */
using System;
using Microsoft.VisualBasic;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Globalization;



namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// An instance holds one parsed tree and a cursor into it; each load builds a new root and
    /// replaces the earlier tree rather than merging into it.
    /// </summary>
    [Serializable()]
    public class CXMLParser
    {
        /// <summary>
        /// Shared by ReadXml and ReadElement during a load; it is created just before parsing and
        /// closed right after, so it is only usable inside Initialize or ParseXMLFile.
        /// </summary>
        private XmlTextReader m_Xtr;
        /// <summary>
        /// Top of the loaded tree and the upper bound for StepOut, ResetRootNode and
        /// FindParentNode; null until a load reaches the parsing step.
        /// </summary>
        private CXMLElement m_RootNodes;
        /// <summary>
        /// Cursor: FindChildNode, StepIntoChild and every GetAttributeValue overload work relative
        /// to this node.
        /// </summary>
        private CXMLElement m_CurrentRootNode;

        public CXMLElement RootNodes
        {
            get
            {
                return m_RootNodes;
            }
        }

        public CXMLElement CurrentRootNode
        {
            get
            {
                return m_CurrentRootNode;
            }
            // Accepts any element, even one outside the loaded tree; StepOut then finds no parent
            // and jumps back to the root.
            set
            {
                m_CurrentRootNode = value;
            }
        }

        /// <summary>
        /// The result of Initialize is discarded, so after an empty name or a missing file
        /// RootNodes and CurrentRootNode stay null and callers must check them.
        /// </summary>
        public CXMLParser(string fileName)
        {
            Initialize(fileName);
        }

        /// <summary>
        /// Builds a tree whose synthetic top node is named "Roots", with the document's top-level
        /// elements as its children. Returns false for an empty name, when neither the file nor its
        /// fallback exists, or when the Cipher read throws; parse exceptions are not caught and
        /// propagate after the reader is closed.
        /// </summary>
        private bool Initialize(string fileName)
        {
            m_Xtr = null;
            if (fileName == string.Empty)
            {
                return false;
            }
            //Try to find encryted version
            FileInfo fi = new FileInfo(fileName);
            if (!fi.Exists)
            {
                // The last character is replaced by "x", so "setup.xml" becomes "setup.xmx"; this
                // is done whatever the extension is.
                fileName = fileName.Remove(fileName.Length - 1, 1);
                fileName += "x";
                fi = new FileInfo(fileName);
                if (!fi.Exists)
                {
                    return false;
                }
            }


            try
            {
                string ext = Path.GetExtension(fileName);
                // ToLower makes the check case-insensitive, so ".XMX" is decoded too; any other
                // extension, including ".xml", is read straight from disk below.
                if (ext != string.Empty && (ext.ToLower().CompareTo(".xmx") == 0))
                {

                    // The whole file is decoded into memory and parsed from a string; an exception
                    // here makes the load return false instead of propagating.
                    string fromCrypt = Cipher.ReadEncodedFile(fileName, Cipher.Scheme.VelnoriaScheme);
                    StringReader sReader = new StringReader(fromCrypt);
                    m_Xtr = new XmlTextReader(sReader);
                }
            }
            catch
            {
                return false;
            }

            // The reader is still null here only for files without an .xmx extension, which are
            // read directly by path.
            if (m_Xtr == null)
                m_Xtr = new XmlTextReader(fileName);
            // With a null resolver the reader does not fetch external resources such as external
            // DTDs or entities.
            m_Xtr.XmlResolver = null;

            m_RootNodes = new CXMLElement("Roots");
            try
            {
                // A false result from ReadXml (an element with an empty name) is ignored; the
                // partly built tree is kept and true is returned.
                ReadXml(ref m_RootNodes);
                CurrentRootNode = m_RootNodes;
            }
            finally
            {
                // Runs even when parsing throws, so the file or string is released; m_Xtr cannot
                // be used after this.
                m_Xtr.Close();
            }

            return true;
        }



        /// <summary>
        /// Loads like Initialize, but names the synthetic top node RootName and, when RootName is
        /// not empty, moves the root down to the document's top-level element of that name. For
        /// example, RootName "Config" with a top element &lt;Config&gt; gives a wrapper "Config"
        /// that holds that element, and the wrapper is then replaced by it.
        /// </summary>
        public bool ParseXMLFile(string FileName, string RootName)
        {

            m_Xtr = null;
            // Unlike Initialize, there is no empty-name check; an empty name reaches FileInfo,
            // which throws ArgumentException.
            FileInfo fi = new FileInfo(FileName);
            if (!fi.Exists)
            {
                //Try to find .xmx version
                //See if encrytpted file exists!
                FileName = FileName.Remove(FileName.Length - 1, 1);
                FileName += "x";
                fi = new FileInfo(FileName);
                if (!fi.Exists)
                {
                    return false;
                }
            }
            try
            {
                string ext = Path.GetExtension(FileName);
                if (ext != string.Empty && (ext.ToLower().CompareTo(".xmx") == 0))
                {

                    string fromCrypt = Cipher.ReadEncodedFile(FileName, Cipher.Scheme.VelnoriaScheme);
                    StringReader sReader = new StringReader(fromCrypt);
                    m_Xtr = new XmlTextReader(sReader);
                }
            }
            catch
            {
                return false;
            }
            if (m_Xtr == null)
                m_Xtr = new XmlTextReader(FileName);
            m_Xtr.XmlResolver = null;
            m_RootNodes = new CXMLElement(RootName);
            bool bRetVal;
            try
            {
                bRetVal = ReadXml(ref m_RootNodes);
                CurrentRootNode = m_RootNodes;
                // The cursor was just set to the wrapper, so only top-level elements are checked,
                // with a case-sensitive name comparison.
                if (RootName != "")
                {
                    if (HasChildNode(RootName))
                    {
                        m_RootNodes = FindChildNode(RootName);
                        CurrentRootNode = m_RootNodes;
                    }
                    else
                    {
                        // No top-level element has that name: the result is false, but the wrapper
                        // stays loaded as both root and cursor.
                        bRetVal = false;
                    }
                }
            }
            finally
            {
                m_Xtr.Close();
            }
            return bRetVal;
        }

        /// <summary>
        /// Opens a reader on the file or its "x" fallback, with the same naming and decoding rules
        /// as the loaders, but does no parsing. The caller owns the returned reader and must close
        /// it; null is returned when neither file exists or the Cipher read throws.
        /// </summary>
        public static XmlTextReader GetXmlTextReaderFromXMXorXMLFile(string FileName)
        {
            XmlTextReader temp = null;
            FileInfo fi = new FileInfo(FileName);
            if (!fi.Exists)
            {
                //Try to find .xmx version
                //See if encrytpted file exists!
                FileName = FileName.Remove(FileName.Length - 1, 1);
                FileName += "x";
                fi = new FileInfo(FileName);
                if (!fi.Exists)
                {
                    return null;
                }
            }
            try
            {

                string ext = Path.GetExtension(FileName);
                if (ext != string.Empty && (ext.ToLower().CompareTo(".xmx") == 0))
                {

                    string fromCrypt = Cipher.ReadEncodedFile(FileName, Cipher.Scheme.VelnoriaScheme);
                    temp = new XmlTextReader(new StringReader(fromCrypt));
                }


            }
            catch
            {
                return null;
            }
            // Errors from creating the plain reader or setting the resolver are swallowed; if
            // construction failed, temp is still null and null is returned.
            try
            {
                if (temp == null)
                    temp = new XmlTextReader(FileName);
                temp.XmlResolver = null;
            }
            catch
            {
				// ignored
            }
            return temp;
        }

        /// <summary>
        /// Hands each Element node at this level to ReadElement, which consumes it through its end
        /// tag; other nodes here, such as the XML declaration or comments, are skipped. Stops with
        /// false at the first element that ReadElement rejects.
        /// </summary>
        private bool ReadXml(ref CXMLElement arIn)
        {
            while (m_Xtr.Read())
            {
                if ((m_Xtr.NodeType == XmlNodeType.Element))
                {
                    if (ReadElement(ref arIn) == false)
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Builds a CXMLElement for the element under the reader, copies its attributes as
        /// name/value pairs, reads forward to the matching end tag, and adds the result to arIn.
        /// Text is stored as a pair named after the element, so &lt;Width&gt;12&lt;/Width&gt; gives
        /// a child Width holding the pair (Width, "12"), which GetAttributeValue("Width", "Width",
        /// ...) later returns.
        /// </summary>
        private bool ReadElement(ref CXMLElement arIn)
        {
            string elemName = m_Xtr.Name;
            if (elemName.Length == 0)
            {
                return false;
            }
            string name = elemName;
            string strtrim = "\r\n ";
            // Read before MoveToNextAttribute, because once the reader sits on an attribute node
            // IsEmptyElement reports false.
            bool hasChild = !(m_Xtr.IsEmptyElement);

            CXMLElement newRoot = new CXMLElement(elemName);
            if (m_Xtr.HasAttributes)
            {
                while (m_Xtr.MoveToNextAttribute())
                {
                    StStringPair tempPair = new StStringPair();
                    tempPair.m_strName = m_Xtr.Name;
                    tempPair.m_strValue = m_Xtr.Value;
                    newRoot.m_arAttributes.Add(tempPair);
                }
            }

            if (hasChild)
            {
                // Ends at an EndElement with this element's name; nested elements of the same name
                // are consumed by the recursive calls, so their end tags never reach this test.
                // The loop also ends when the stream runs out.
                while ((m_Xtr.Read() && ((m_Xtr.NodeType != XmlNodeType.EndElement) || (name != m_Xtr.Name))))
                {
                    if (m_Xtr.NodeType != XmlNodeType.Whitespace && m_Xtr.NodeType != XmlNodeType.Comment)
                    {
                        // Text with content other than CR, LF and spaces becomes a pair; nodes
                        // whose value trims to nothing, which includes child Element nodes since
                        // their Value is empty, go to a recursive ReadElement.
                        if (m_Xtr.Value.Trim(strtrim.ToCharArray()).Length > 0)
                        {
                            StStringPair tempPair = new StStringPair();
                            tempPair.m_strName = elemName;
                            tempPair.m_strValue = m_Xtr.Value;
                            newRoot.m_arAttributes.Add(tempPair);
                        }
                        else
                        {
                            // The nested call's result is not checked, so a rejected child does
                            // not stop its parent.
                            ReadElement(ref newRoot);
                        }
                    }
                }
            }
            // The element joins its parent only after all its content has been read.
            arIn.Add(newRoot);
            return true;
        }

        public void ResetRootNode()
        {
            CurrentRootNode = m_RootNodes;
        }
        /// <summary>
        /// Finds the cursor's parent by walking the whole tree from m_RootNodes; when the cursor is
        /// at the root or outside the tree, the cursor becomes the root.
        /// </summary>
        public CXMLElement StepOut()
        {

            CXMLElement element = FindParentNode(m_RootNodes, m_CurrentRootNode);
            if (element == null)
            {
                CurrentRootNode = m_RootNodes;
            }
            else
            {
                CurrentRootNode = element;
            }
            return CurrentRootNode;
        }

        /// <summary>
        /// Only direct children of the cursor are considered and the first name match wins; with no
        /// match the cursor stays put and false is returned.
        /// </summary>
        public bool StepIntoChild(string strChildElem)
        {

            CXMLElement childFound = FindChildNode(strChildElem);
            if (childFound != null)
            {
                CurrentRootNode = childFound;
            }
            if (childFound != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the cursor to any non-null element without checking that it lies under the current
        /// node or in the loaded tree.
        /// </summary>
        public bool StepIntoChild(CXMLElement ChildElem)
        {


            if (ChildElem != null)
            {
                CurrentRootNode = ChildElem;
            }
            if (ChildElem != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Depth-first search below CurrentNode for the element that has SearchNode as a direct
        /// child, comparing by reference rather than by name. CurrentNode itself is never returned,
        /// which is why StepOut treats null as meaning the parent is the root.
        /// </summary>
        private CXMLElement FindParentNode(CXMLElement CurrentNode, CXMLElement SearchNode)
        {
            var tempEnum = CurrentNode.GetEnumerator();
            while (tempEnum.MoveNext())
            {
                CXMLElement tempXMLData = (CXMLElement)tempEnum.Current;
                if (HasChildNode(tempXMLData, SearchNode)) // foundChild
                {
                    return tempXMLData;
                }
                else
                {
                    CXMLElement foundNode = FindParentNode(tempXMLData, SearchNode);
                    if (foundNode != null)
                    {
                        return foundNode;
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// Reference equality, so a different element with the same name does not count.
        /// </summary>
        private bool HasChildNode(CXMLElement ParentNode, CXMLElement ChildSearch)
        {
            var tempEnum = ParentNode.GetEnumerator();
            while (tempEnum.MoveNext())
            {
                if (tempEnum.Current == ChildSearch)
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasChildNode(CXMLElement ChildSearch)
        {
            return HasChildNode(m_CurrentRootNode, ChildSearch);
        }

        public bool HasChildNode(string strChild)
        {
            if (FindChildNode(strChild) != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Scans only the cursor's direct children with a culture-sensitive, case-sensitive
        /// String.Compare and returns the first match or null. If nothing was loaded, the cursor is
        /// null and the enumerator call throws NullReferenceException.
        /// </summary>
        public CXMLElement FindChildNode(string strElemName)
        {
            string baseStr;
            //Current Root

            var tempEnum = m_CurrentRootNode.GetEnumerator();
            while (tempEnum.MoveNext())
            {
                CXMLElement element = (CXMLElement)tempEnum.Current;
                baseStr = element.m_strElementName;
                if (String.Compare(baseStr, strElemName) == 0)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Leaves the tree empty; ParseXMLFile must be called before any navigation or lookup.
        /// </summary>
        public CXMLParser()
        {
        }

        //Helper Functions for getting attributes from nodes
        public PelmemexXmlHeaderInfo ReadHeaderInfo()
        {


            // Reads the header from the cursor's direct child named after the Info element, then
            // restores the cursor saved in TmpElement so the caller's position is kept. Fields
            // whose attribute is missing, and all fields when there is no Info child, keep the
            // defaults of a new PelmemexXmlHeaderInfo.
            PelmemexXmlHeaderInfo retValue = new PelmemexXmlHeaderInfo();
            CXMLElement TmpElement = CurrentRootNode;
            if (StepIntoChild(PELMEMEX_XML_ELEMENTS.Info.ToString()))
            {
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.SystemID.ToString(), ref retValue.SystemID);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Company.ToString(), ref retValue.Company);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Doc_Name.ToString(), ref retValue.Doc_Name);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Purpose.ToString(), ref retValue.Purpose);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Created_Date.ToString(), ref retValue.Created_Date);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Created_By.ToString(), ref retValue.Created_By);

                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Modified_Date.ToString(), ref retValue.Modified_Date);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Modified_By.ToString(), ref retValue.Modified_by);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.File_Type.ToString(), ref retValue.File_Type);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Version.ToString(), ref retValue.Version);
                GetAttributeValue(PELMEMEX_XML_ELEMENTS.Info.ToString(), PELMEMEX_XML_ATTRIBUTES.Comment.ToString(), ref retValue.Comment);


            }
            CurrentRootNode = TmpElement;
            return (retValue);
        }
        /// <summary>
        /// Single-name overloads look for an element named like the cursor, starting at the cursor
        /// itself.
        /// </summary>
        public bool GetAttributeValue(string StrAttributeName, ref bool bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }
        /// <summary>
        /// Convert.ToBoolean accepts only "True" or "False" in any case, with surrounding
        /// whitespace allowed; text such as "1" throws FormatException. On a miss, bAttribute is
        /// left untouched and false is returned.
        /// </summary>
        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref bool bAttribute)
        {
            string strFound = "false";
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                return false;
            }
            bAttribute = Convert.ToBoolean(strFound);
            return true;
        }


        public bool GetAttributeValue(string StrAttributeName, ref string bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }
        /// <summary>
        /// The seed "0" is overwritten on a hit and never returned on a miss, so a missing
        /// attribute leaves StrAttribute unchanged.
        /// </summary>
        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref string StrAttribute)
        {
            string strFound = "0";
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                return false;
            }
            StrAttribute = strFound;
            return true;
        }

        public bool GetAttributeValue(string StrAttributeName, ref int bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }
        /// <summary>
        /// Parsed with the invariant culture: "1234" works, while "1,234" or a number outside the
        /// Int32 range throws FormatException or OverflowException to the caller.
        /// </summary>
        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref int iAttribute)
        {
            string strFound = "0";
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                return false;
            }
            iAttribute = int.Parse(strFound, CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// This type has no single-name overload; negative text such as "-5" throws
        /// OverflowException.
        /// </summary>
        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref uint iAttribute)
        {
            string strFound = "0";
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                return false;
            }
            iAttribute = uint.Parse(strFound, CultureInfo.InvariantCulture);
            return true;
        }


        public bool GetAttributeValue(string StrAttributeName, ref short bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        /// <summary>
        /// Values outside -32768 to 32767 throw OverflowException.
        /// </summary>
        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref short sAttribute)
        {
            string strFound = "0";
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                return false;
            }
            sAttribute = short.Parse(strFound, CultureInfo.InvariantCulture);
            return true;
        }

        public bool GetAttributeValue(string StrAttributeName, ref double bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        /// <summary>
        /// The invariant culture requires a dot as the decimal separator, so "2.5" gives 2.5
        /// whatever the machine's regional settings.
        /// </summary>
        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref double dAttribute)
        {
            string strFound = "0.0";
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                return false;
            }
            dAttribute = double.Parse(strFound, CultureInfo.InvariantCulture);
            return true;
        }

        public bool GetAttributeValue(string StrAttributeName, ref float bAttribute)
        {
            return GetAttributeValue(m_CurrentRootNode.m_strElementName, StrAttributeName, ref bAttribute);
        }

        /// <summary>
        /// Parsed as float, so digits beyond float precision are rounded away.
        /// </summary>
        public bool GetAttributeValue(string StrNodeName, string StrAttributeName, ref float dAttribute)
        {
            string strFound = "0.0";
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                return false;
            }
            dAttribute = float.Parse(strFound, CultureInfo.InvariantCulture);
            return true;
        }


        /// <summary>
        /// The target type comes from the runtime type of the value already in RetData, so RetData
        /// must not be null; an int 0, for example, gives TypeCode.Int32, and the text "42" becomes
        /// 42. On a miss, RetData keeps its value.
        /// </summary>
        public bool GetAttributeValueGeneric<X>(string StrNodeName, string StrAttributeName, ref X RetData)
        {
            TypeCode typeCode = Type.GetTypeCode(RetData.GetType());
            string strFound = RetData.ToString();
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                return false;
            }
            RetData = (X)Convert.ChangeType(strFound, typeCode, CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Returns the value boxed as the requested type. bSucceed only reports whether the
        /// attribute was found, so a type code outside the listed cases returns null with bSucceed
        /// true, and text that cannot be parsed throws.
        /// </summary>
        public object GetAttributeValue(string StrNodeName, string StrAttributeName, TypeCode TypeConvert, ref bool bSucceed)
        {
            string strFound = "";
            if (GetAttributeString(m_CurrentRootNode, StrNodeName, StrAttributeName, ref strFound) == false)
            {
                bSucceed = false;
                return null;
            }
            bSucceed = true;
            switch (TypeConvert)
            {

                case TypeCode.String:
                    return System.Convert.ToString(strFound);
                case TypeCode.Boolean:
                    return System.Convert.ToBoolean(strFound);
                case TypeCode.Int16:
                    return Int16.Parse(strFound, CultureInfo.InvariantCulture);
                case TypeCode.Int32:
                    return Int32.Parse(strFound, CultureInfo.InvariantCulture);
                case TypeCode.Int64:
                    return Int64.Parse(strFound, CultureInfo.InvariantCulture);
                case TypeCode.Double:
                    return double.Parse(strFound, CultureInfo.InvariantCulture);
                default:
                    return null;

            }

        }




        /// <summary>
        /// Walks the element's entries through the enumerator-based overload below.
        /// </summary>
        private bool GetAttributeString_NoUse(CXMLElement XMLNamedList, string StrNodeName, string StrAttributeName, ref string StrFoundValue)
        {
            var tempEnumerator = XMLNamedList.GetEnumerator();
            return GetAttributeString(tempEnumerator, StrNodeName, StrAttributeName, ref StrFoundValue);
        }

        /// <summary>
        /// Linear, case-sensitive scan of the element's own pairs; text pairs count too, because
        /// they share the same list.
        /// </summary>
        private bool HasAttribute(CXMLElement Element, string strAttribute)
        {
            bool bFound = false;
            int iIndex;
            StStringPair Pair;
            int iCount = Element.m_arAttributes.Count;
            for (iIndex = 0; iIndex < iCount; iIndex++)
            {
                Pair = ((StStringPair)Element.m_arAttributes[iIndex]);
                if (string.Compare(Pair.m_strName, strAttribute) == 0)
                {
                    bFound = true;
                    break;
                }
            }
            return (bFound);
        }
        /// <summary>
        /// Same scan as HasAttribute, but copies the first matching value; on a miss strValue is
        /// unchanged.
        /// </summary>
        private bool GetAttributeString(CXMLElement Element, string strAttribute, ref string strValue)
        {
            bool bFound = false;
            int iIndex;
            StStringPair Pair;
            int iCount = Element.m_arAttributes.Count;
            for (iIndex = 0; iIndex < iCount; iIndex++)
            {
                Pair = ((StStringPair)Element.m_arAttributes[iIndex]);
                if (string.Compare(Pair.m_strName, strAttribute) == 0)
                {
                    strValue = Pair.m_strValue;
                    bFound = true;
                    break;
                }
            }
            return (bFound);
        }

        /// <summary>
        /// Pre-order depth-first search: an element matches when its name equals StrNodeName and it
        /// holds the attribute; otherwise its children are searched in order and the first hit ends
        /// the search. An element with the right name but without the attribute does not stop the
        /// search, so a nested element of the same name can supply the value.
        /// </summary>
        private bool GetAttributeString(CXMLElement Element, string StrNodeName, string StrAttributeName, ref string StrFoundValue)
        {
            bool bFound = false;

            if (string.Compare(Element.m_strElementName, StrNodeName) == 0 && HasAttribute(Element, StrAttributeName))
            {
                return GetAttributeString(Element, StrAttributeName, ref StrFoundValue);
            }
            else
            {
                var tempEnumerator = Element.GetEnumerator();
                while (tempEnumerator.MoveNext())
                {
                    CXMLElement tmpXml = (CXMLElement)tempEnumerator.Current;
                    bFound = GetAttributeString(tmpXml, StrNodeName, StrAttributeName, ref StrFoundValue);
                    if (bFound == true) break;
                }

            }
            return (bFound);
        }
        /// <summary>
        /// Walks entries from a shared enumerator: a StStringPair entry is passed over by recursing
        /// on the same enumerator, an element with the requested name has its entries scanned as
        /// pairs, and any other element is searched recursively and its result returned at once, so
        /// later entries are then not visited.
        /// </summary>
        private bool GetAttributeString(IEnumerator NamedListEnumberator, string StrNodeName, string StrAttributeName, ref string StrFoundValue)
        {
            bool bFound = false;
            while (NamedListEnumberator.MoveNext())
            {
                StStringPair tmpStr = new StStringPair();
                // A throwaway StStringPair is built here only to get its runtime type for the
                // comparison.
                if (tmpStr.GetType() == NamedListEnumberator.Current.GetType())
                {
                    return GetAttributeString(NamedListEnumberator, StrNodeName,
                                StrAttributeName, ref StrFoundValue);
                }
                else
                {
                    CXMLElement currentElement = (CXMLElement)NamedListEnumberator.Current;
                    if (String.Compare(currentElement.m_strElementName, StrNodeName) == 0)
                    {
                        var tempEnum = currentElement.GetEnumerator();
                        while (tempEnum.MoveNext())
                        {
                            StStringPair currentPair = (StStringPair)tempEnum.Current;
                            if (String.Compare(currentPair.m_strName, StrAttributeName) == 0)
                            {
                                StrFoundValue = currentPair.m_strValue;
                                bFound = true;
                                break;
                            }
                            continue;
                        }
                        if (bFound) break;
                    }
                    else
                    {
                        return GetAttributeString(currentElement, StrNodeName, StrAttributeName, ref StrFoundValue);
                    }
                }
            }
            return (bFound);
        }
    }



}
