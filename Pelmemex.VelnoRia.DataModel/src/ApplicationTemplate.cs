/*
 * Holds a reusable analysis template: a named, described list of expected probe type names and a
 * list of ProbeTypeGroup entries, each naming probe types and the operations to compute over them.
 * Templates are copied through copy constructors that rebuild every group, compared field by field
 * with the static IsTheSame pair, and checked against a ChipRun by matching probe type names
 * without regard to case. Files go through XmlSerializer, which fills the get-only ArrayList
 * properties item by item. The Serializable, OptionalField and OnDeserialized attributes serve
 * formatter-based serialization. Operation labels round-trip through OperationDisplayName and
 * OperationFromDisplayName, so both calls must be given the same group.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization;


namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Marked Serializable for formatter-based serialization; the XML file methods below use
    /// XmlSerializer, which ignores this attribute.
    /// </summary>
    [Serializable]
    public class ApplicationTemplate
    {
        /// <summary>
        /// A named set of probe type names with a list of operations; operation rules such as
        /// labels, result type and probe-count limits are static methods keyed by
        /// ProbeTypeGroupOperation.
        /// </summary>
        [Serializable]
        public class ProbeTypeGroup
        {
            /// <summary>
            /// Noop is -1, so Union starts at 0 and EstDiffU95 ends at 7. The XML attribute on
            /// Opererations writes these values by enum name, not by number.
            /// </summary>
            public enum ProbeTypeGroupOperation
		    {
			    Noop = -1,				// No operation
			    Union,					// Probes from group
			    Intersection,			// Shared probes from group
			    EstRatio,				// Est. Ratio (ProbeType[0] / ProbeType[1]) from group
			    EstRatioL95,			// Est. Ratio 95% lower slide
			    EstRatioU95,			// Est. Ratio 95% upper slide
			    EstDiff,				// Est. Difference (ProbeType[0] - ProbeType[1]) from group
			    EstDiffL95,				// Est. difference 95 % lower slide
			    EstDiffU95				// Est. difference 95 % upper slide
		    }

            #region Members

            /// <summary>
            /// A formatter stream without this field still deserializes. Field initializers do not
            /// run in that case, so description is then null, not empty.
            /// </summary>
            [OptionalField]
            private string description = string.Empty;

            private string groupName = string.Empty;

            /// <summary>
            /// Holds probe type names as strings, in order. Ratio and difference labels use the
            /// first two entries as numerator and denominator, or minuend and subtrahend.
            /// </summary>
            private ArrayList arProbeTypes = new ArrayList();

            /// <summary>
            /// Holds boxed ProbeTypeGroupOperation values; IsTheSame casts every entry to that
            /// enum.
            /// </summary>
            private ArrayList arOpererations = new ArrayList();

            #endregion

            #region Construction

            public ProbeTypeGroup()
            {
            }

            /// <summary>
            /// Copies the name, the description and both lists entry by entry. The entries are
            /// strings and boxed enums, so the new lists can change without affecting the source. A
            /// null source gives an empty group.
            /// </summary>
            public ProbeTypeGroup(ProbeTypeGroup copyFrom)
            {
                if (copyFrom != null)
                {
                    this.groupName = copyFrom.GroupName;
                    this.description = copyFrom.Description;

                    for (int i = 0; i < copyFrom.ProbeTypes.Count; i++)
                    {
                        this.arProbeTypes.Add(copyFrom.ProbeTypes[i]);
                    }

                    for (int i = 0; i < copyFrom.Opererations.Count; i++)
                    {
                        this.arOpererations.Add(copyFrom.Opererations[i]);
                    }

                }
            }

            #endregion

            #region Operations

            /// <summary>
            /// Builds the label shown for an operation. Without a group, or with fewer than two
            /// probe types, ratio and difference labels show #1 and #2. With two or more, they use
            /// the first character of each of the first two names; for example, probe types
            /// "Sample" and "Reference" give "Est. Ratio (S/R)" or "Est. Diff (S-R)". Noop and
            /// unknown values give an empty string.
            /// </summary>
            public static string OperationDisplayName(ProbeTypeGroupOperation op,
                                                      ProbeTypeGroup group)
            {
                if (op == ProbeTypeGroupOperation.Union)
                    return "Union";

                if (op == ProbeTypeGroupOperation.Intersection)
                    return "Intersection";

                if (op == ProbeTypeGroupOperation.EstRatio)
                {
                    if (group == null)
                        return "Est. Ratio (#1/#2)";

                    string strOp = "Est. Ratio (#1/#2)";
                    if (group.arProbeTypes.Count >= 2)
                    {
                        strOp = "Est. Ratio (";
                        strOp += group.arProbeTypes[0].ToString().Substring(0, 1);
                        strOp += "/";
                        strOp += group.arProbeTypes[1].ToString().Substring(0, 1);
                        strOp += ")";
                    }

                    return strOp;
                }

                if (op == ProbeTypeGroupOperation.EstRatioL95)
                {
                    if (group == null)
                        return "Est.R-95L (#1/#2)";

                    string strOp = "Est.R-95L (#1/#2)";
                    if (group.arProbeTypes.Count >= 2)
                    {
                        strOp = "Est.R-95L (";
                        strOp += group.arProbeTypes[0].ToString().Substring(0, 1);
                        strOp += "/";
                        strOp += group.arProbeTypes[1].ToString().Substring(0, 1);
                        strOp += ")";
                    }

                    return strOp;
                }

                if (op == ProbeTypeGroupOperation.EstRatioU95)
                {
                    if (group == null)
                        return "Est.R-95U (#1/#2)";

                    string strOp = "Est.R-95U (#1/#2)";
                    if (group.arProbeTypes.Count >= 2)
                    {
                        strOp = "Est.R-95U (";
                        strOp += group.arProbeTypes[0].ToString().Substring(0, 1);
                        strOp += "/";
                        strOp += group.arProbeTypes[1].ToString().Substring(0, 1);
                        strOp += ")";
                    }

                    return strOp;
                }

                if (op == ProbeTypeGroupOperation.EstDiff)
                {
                    if (group == null)
                        return "Est. Diff (#1-#2)";

                    string strOp = "Est. Diff (#1-#2)";
                    if (group.arProbeTypes.Count >= 2)
                    {
                        strOp = "Est. Diff (";
                        strOp += group.arProbeTypes[0].ToString().Substring(0, 1);
                        strOp += "-";
                        strOp += group.arProbeTypes[1].ToString().Substring(0, 1);
                        strOp += ")";
                    }

                    return strOp;
                }

                if (op == ProbeTypeGroupOperation.EstDiffL95)
                {
                    if (group == null)
                        return "Est.D-95L (#1-#2)";

                    string strOp = "Est.D-95L (#1-#2)";
                    if (group.arProbeTypes.Count >= 2)
                    {
                        strOp = "Est.D-95L (";
                        strOp += group.arProbeTypes[0].ToString().Substring(0, 1);
                        strOp += "-";
                        strOp += group.arProbeTypes[1].ToString().Substring(0, 1);
                        strOp += ")";
                    }

                    return strOp;
                }

                if (op == ProbeTypeGroupOperation.EstDiffU95)
                {
                    if (group == null)
                        return "Est.D-95U (#1-#2)";

                    string strOp = "Est.D-95U (#1-#2)";
                    if (group.arProbeTypes.Count >= 2)
                    {
                        strOp = "Est.D-95U (";
                        strOp += group.arProbeTypes[0].ToString().Substring(0, 1);
                        strOp += "-";
                        strOp += group.arProbeTypes[1].ToString().Substring(0, 1);
                        strOp += ")";
                    }

                    return strOp;
                }

                return string.Empty;
            }

            /// <summary>
            /// Reverses OperationDisplayName by rendering every operation with the same group and
            /// returning the first exact match. A label made with a group therefore only matches
            /// when the same group is passed back. For example, "Est. Ratio (S/R)" returns Noop
            /// when group is null, because that call renders "Est. Ratio (#1/#2)". Null, empty or
            /// unmatched text returns Noop.
            /// </summary>
            public static ProbeTypeGroupOperation OperationFromDisplayName(string op,
                                                                           ProbeTypeGroup group)
            {
                if (op != null && op.Length > 0)
                {
                    if (OperationDisplayName(ProbeTypeGroupOperation.Union, group) == op)
                        return ProbeTypeGroupOperation.Union;

                    if (OperationDisplayName(ProbeTypeGroupOperation.Intersection, group) == op)
                        return ProbeTypeGroupOperation.Intersection;

                    if (OperationDisplayName(ProbeTypeGroupOperation.EstRatio, group) == op)
                        return ProbeTypeGroupOperation.EstRatio;

                    if (OperationDisplayName(ProbeTypeGroupOperation.EstRatioL95, group) == op)
                        return ProbeTypeGroupOperation.EstRatioL95;

                    if (OperationDisplayName(ProbeTypeGroupOperation.EstRatioU95, group) == op)
                        return ProbeTypeGroupOperation.EstRatioU95;

                    if (OperationDisplayName(ProbeTypeGroupOperation.EstDiff, group) == op)
                        return ProbeTypeGroupOperation.EstDiff;

                    if (OperationDisplayName(ProbeTypeGroupOperation.EstDiffL95, group) == op)
                        return ProbeTypeGroupOperation.EstDiffL95;

                    if (OperationDisplayName(ProbeTypeGroupOperation.EstDiffU95, group) == op)
                        return ProbeTypeGroupOperation.EstDiffU95;
                }

                return ProbeTypeGroupOperation.Noop;
            }

            /// <summary>
            /// The value type an operation produces. Only the three ratio operations give double;
            /// every other value, including Noop, gives int.
            /// </summary>
            public static Type OperationType(ProbeTypeGroupOperation op)
            {
                if (op == ProbeTypeGroupOperation.Union)
                    return typeof(int);

                if (op == ProbeTypeGroupOperation.Intersection)
                    return typeof(int);

                if (op == ProbeTypeGroupOperation.EstRatio ||
                    op == ProbeTypeGroupOperation.EstRatioL95 ||
                    op == ProbeTypeGroupOperation.EstRatioU95)
                    return typeof(double);

                if (op == ProbeTypeGroupOperation.EstDiff ||
                    op == ProbeTypeGroupOperation.EstDiffL95)
                    return typeof(int);

                return typeof(int);
            }

            /// <summary>
            /// The fewest probe types a group needs for the operation: 0 for Union and
            /// Intersection, 2 for any ratio or difference, 999 for Noop and 0 for unknown values.
            /// </summary>
            public static int MiniumProbeTypesForOperationType(ProbeTypeGroupOperation op)
            {
                if (op == ProbeTypeGroupOperation.Union)
                    return 0;

                if (op == ProbeTypeGroupOperation.Intersection)
                    return 0;

                if (op == ProbeTypeGroupOperation.EstRatio ||
                    op == ProbeTypeGroupOperation.EstRatioL95 ||
                    op == ProbeTypeGroupOperation.EstRatioU95)
                    return 2;

                if (op == ProbeTypeGroupOperation.EstDiff ||
                    op == ProbeTypeGroupOperation.EstDiffL95 ||
                    op == ProbeTypeGroupOperation.EstDiffU95)
                    return 2;

                if (op == ProbeTypeGroupOperation.Noop)
                    return 999;

                return 0;
            }

            /// <summary>
            /// Together with the minimum, this fixes ratio and difference operations at exactly two
            /// probe types, while Union and Intersection allow up to 999.
            /// </summary>
            public static int MaximumProbeTypesForOperationType(ProbeTypeGroupOperation op)
            {
                if (op == ProbeTypeGroupOperation.Union)
                    return 999;

                if (op == ProbeTypeGroupOperation.Intersection)
                    return 999;

                if (op == ProbeTypeGroupOperation.EstRatio ||
                    op == ProbeTypeGroupOperation.EstRatioL95 ||
                    op == ProbeTypeGroupOperation.EstRatioU95)
                    return 2;

                if (op == ProbeTypeGroupOperation.EstDiff ||
                    op == ProbeTypeGroupOperation.EstDiffL95 ||
                    op == ProbeTypeGroupOperation.EstDiffU95)
                    return 2;

                if (op == ProbeTypeGroupOperation.Noop)
                    return 999;

                return 0;
            }

            #endregion

            #region Members

            public string Description
            {
                get { return this.description; }
                set { this.description = value; }
            }

            public string GroupName
            {
                get { return this.groupName; }
                set { this.groupName = value; }
            }

            /// <summary>
            /// The collection has no setter. XmlSerializer reads the list through the getter and
            /// adds each deserialized string to it, so the field must be non-null when the object
            /// is constructed.
            /// </summary>
            [XmlArrayItem(Type = typeof(string))]
            public ArrayList ProbeTypes
            {
                get { return arProbeTypes; }
            }

            /// <summary>
            /// Serialized by enum name through XmlArrayItem; on XML read, the items come back as
            /// ProbeTypeGroupOperation values.
            /// </summary>
            [XmlArrayItem(Type = typeof(ProbeTypeGroupOperation))]
            public ArrayList Opererations
            {
                get { return this.arOpererations; }
            }

            #endregion

            #region Static Methods

            /// <summary>
            /// Equal only when the names, the probe type names and the operations match in the same
            /// order. Names are compared case-sensitively, and descriptions are ignored. A null
            /// argument, a null list, or a probe entry that is not a string gives false, so two
            /// null groups are not the same.
            /// </summary>
            public static bool IsTheSame(ProbeTypeGroup A,
                                         ProbeTypeGroup B)
            {
                if (A == null ||
                    B == null)
                    return false;

                if (A.arProbeTypes == null ||
                    B.arProbeTypes == null)
                    return false;

                if (A.arOpererations == null ||
                    B.arOpererations == null)
                    return false;

                if (string.Compare(A.groupName, B.GroupName) != 0)
                    return false;

                if (A.arProbeTypes.Count != B.arProbeTypes.Count)
                    return false;

                if (A.arOpererations.Count != B.arOpererations.Count)
                    return false;

                for (int i = 0; i < A.arProbeTypes.Count; i++)
                {
                    string strA = A.arProbeTypes[i] as string;
                    string strB = B.arProbeTypes[i] as string;

                    if (strA == null ||
                        strB == null)
                        return false;

                    if (string.Compare(strA, strB) != 0)
                        return false;
                }

                for (int i = 0; i < A.arOpererations.Count; i++)
                {
                    ProbeTypeGroupOperation opA = (ProbeTypeGroupOperation)A.arOpererations[i];
                    ProbeTypeGroupOperation opB = (ProbeTypeGroupOperation)B.arOpererations[i];

                    if (opA != opB)
                        return false;
                }

                return true;
            }
            #endregion
        };

        // Members
        [OptionalField]
        private ArrayList arProbeTypes = new ArrayList();

        /// <summary>
        /// Holds ProbeTypeGroup instances; the copy constructor and IsTheSame read every entry with
        /// as ProbeTypeGroup.
        /// </summary>
        private ArrayList arGroups = new ArrayList();

        [OptionalField]
        private string description = string.Empty;

        [OptionalField]
        private string name = string.Empty;

        #region Construction

        public ApplicationTemplate()
        {
        }

        /// <summary>
        /// Deep-copies the groups through the ProbeTypeGroup copy constructor, so editing a copied
        /// group leaves the source untouched. An entry that is not a ProbeTypeGroup becomes null
        /// through as, and the copy turns it into an empty group. Probe type entries are copied one
        /// by one.
        /// </summary>
        public ApplicationTemplate(ApplicationTemplate copyFrom)
        {
            if (copyFrom != null)
            {
                this.description = copyFrom.Description;
                this.name = copyFrom.Name;

                for (int i = 0; i < copyFrom.Groups.Count; i++)
                {
                    this.arGroups.Add(new ProbeTypeGroup(copyFrom.Groups[i] as ProbeTypeGroup));
                }

                for (int i = 0; i < copyFrom.ProbeTypes.Count; i++)
                {
                    this.arProbeTypes.Add(copyFrom.ProbeTypes[i]);
                }
            }
        }

        /// <summary>
        /// if name is null - 'Application Templtate is returned instead of name
        /// XML will serialize another object - creating User input issues in resultsFile
        /// </summary>
        public override string ToString()
        {

            // A null or empty name gives the fixed label, so the text is never empty.
            if (string.IsNullOrEmpty(name))
            {
                return "Application Template";
            }
            else
            {
                return name;
            }

        }

        /// <summary>
        /// Runs after formatter deserialization, which skips field initializers. A stream with no
        /// arProbeTypes would leave the list null, and this restores an empty list before
        /// GetProbeTypeSignature, ProbeTypeCheck or IsTheSame call Count on it.
        /// </summary>
        [OnDeserialized]
        private void Deserialize(StreamingContext sc)
        {
            if (this.arProbeTypes == null)
                this.arProbeTypes = new ArrayList();
        }

        /// <summary>
        /// Joins the probe type names with commas in list order; for example, ["FAM","VIC"] gives
        /// "FAM,VIC", and an empty list gives an empty string. A comma is only added once the text
        /// is non-empty.
        /// </summary>
        public string GetProbeTypeSignature()
        {
            string signature = string.Empty;

            for (int i = 0; i < this.arProbeTypes.Count; i++)
            {
                if (!string.IsNullOrEmpty(signature))
                    signature += ",";

                signature += this.arProbeTypes[i].ToString();
            }

            return signature;
        }

        #endregion

        #region Members

        [XmlArrayItem(Type = typeof(string))]
        public ArrayList ProbeTypes
        {
            get { return arProbeTypes; }
        }

        [XmlArrayItem(Type = typeof(ProbeTypeGroup))]
        public ArrayList Groups
        {
            get { return arGroups; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// True when the run has as many probe types as the template and each run probe type Name
        /// matches some template entry, ignoring case through ToUpper. The check is membership, not
        /// one-to-one pairing. A null run, a count mismatch, or a template entry that is not a
        /// string gives false.
        /// </summary>
        public bool ProbeTypeCheck(ChipRun chipRun)
        {
            if (chipRun == null)
                return false;

            // Checking the counts first means the loop below only has to confirm that each run
            // name is present.
            if (chipRun.probeTypeArray.Length != this.arProbeTypes.Count)
                return false;

            for (int i = 0; i < chipRun.probeTypeArray.Length; i++)
            {
                bool found = false;
                for (int j = 0; j < this.arProbeTypes.Count; j++)
                {
                    string strProbeType = this.arProbeTypes[j] as string;

                    if (strProbeType == null)
                        return false;

                    if (strProbeType.ToUpper() == chipRun.probeTypeArray[i].Name.ToUpper())
                        found = true;
                }

                if (!found)
                    return false;
            }

            return true;
        }


        public string Name
        {
            get { return name; }
            set { this.name = value; }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Compares the template names case-sensitively, then the probe type names in order through
        /// ToString, then each group in order through ProbeTypeGroup.IsTheSame. Descriptions are
        /// ignored, and a null argument gives false.
        /// </summary>
        public static bool IsTheSame(ApplicationTemplate A,
                                     ApplicationTemplate B)
        {
            if (A == null ||
                B == null)
                return false;

            if (string.Compare(A.name, B.name) != 0)
                return false;

            if (A.arProbeTypes.Count != B.arProbeTypes.Count)
                return false;

            if (A.arGroups.Count != B.arGroups.Count)
                return false;

            for (int i = 0; i < A.arProbeTypes.Count; i++)
            {
                if (string.Compare(A.arProbeTypes[i].ToString(), B.arProbeTypes[i].ToString()) != 0)
                    return false;
            }

            for (int i = 0; i < A.arGroups.Count; i++)
            {
                if (!ProbeTypeGroup.IsTheSame(A.arGroups[i] as ProbeTypeGroup, B.arGroups[i] as ProbeTypeGroup))
                    return false;
            }

            return true;
        }

        #endregion

        #region Serialize

        /// <summary>
        /// Opens the file and deserializes it with XmlSerializer. Any exception, such as a missing
        /// file or invalid XML, is caught and gives null, so callers must check for null.
        /// </summary>
        public static ApplicationTemplate ReadFromFile(string strXMLFile)
        {
            ApplicationTemplate atTarget = null;

            try
            {
                using (FileStream tr = new FileStream(strXMLFile, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(ApplicationTemplate));

                    atTarget = (ApplicationTemplate)deserializer.Deserialize(tr);
                }
            }
            catch
            {
                atTarget = null;
            }

            return atTarget;
        }

        /// <summary>
        /// Writes this template as XML, replacing the file if it exists. Errors are shown in a
        /// message box instead of being thrown, and the method then returns false.
        /// </summary>
        public bool SaveToFile(string strXMLFile)
        {
            try
            {
                using (TextWriter tw = new StreamWriter(strXMLFile))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ApplicationTemplate));

                    serializer.Serialize(tw, this);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "File Save",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        #endregion Serialize
    };
}
