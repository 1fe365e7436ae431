/*
 * Defines serializable reagent data. A Reagent resolves its type name and probe type name through
 * virtual methods, a ReagentMix holds an array of reagents looked up by probe type name, and a
 * Detector overrides those methods with an enum detector type and a probe type. DetectorContent
 * records which detector types are included for one probe type name, and the application type
 * decides which types it lists. DetectorMixContents keeps two lists in step: AddProbeTypeName
 * appends to both, and GetDetectorContent searches the second by name.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Soap;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Base reagent: the type name is TestName and SetTypeByName rejects every name; Detector
    /// overrides both with its enum detector type.
    /// </summary>
    [Serializable()]
    public class Reagent : Pelmemex.VelnoRia.DataModel.Chemitry
    {
        virtual public string GetTypeName()
        {
            return TestName;
        }
        /// <summary>
        /// The base version never accepts a type name, so callers always get false and nothing
        /// changes.
        /// </summary>
        virtual public bool SetTypeByName(string typeName)
        {
            return false;
        }
        /// <summary>
        /// An empty string stands for no probe type, so a plain Reagent only matches a
        /// ReagentMix.GetReagent lookup for "".
        /// </summary>
        virtual public string GetProbeTypeName()
        {
            return "";
        }
        /// <summary>
        /// A reagent counts as defined once it has a non-empty Name; both null and "" fail.
        /// </summary>
        virtual public bool IsReagentDefined()
        {
            bool bVal = true;
            if (this.Name == null || this.Name.Length < 1)
            {
                bVal = false;
            }
            return bVal;
        }

    }

    [Serializable()]
    public class ReagentMix : Pelmemex.VelnoRia.DataModel.Chemitry
    {
        /// <summary>
        /// May be null or hold null entries; GetReagent tolerates both, and IsReagentMixDefined
        /// treats either as undefined.
        /// </summary>
        public Reagent[] ReagentArray;
        /// <summary>
        /// Linear search that returns the first non-null reagent whose probe type name equals the
        /// argument; later duplicates are never returned, and a null array or no match gives null.
        /// </summary>
        public Reagent GetReagent(string ProbeTypeName)
        {
            if (ReagentArray == null)
            {
                return null;
            }
            for (int i = 0; i < ReagentArray.Length; i++)
            {
                if (ReagentArray[i] != null)
                {
                    if (ReagentArray[i].GetProbeTypeName() == ProbeTypeName)
                    {
                        return ReagentArray[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A zero-length array counts as defined, because the loop never runs; the loop condition
        /// stops at the first null or undefined reagent.
        /// </summary>
        public bool IsReagentMixDefined()
        {
            bool bVal = true;
            if (ReagentArray == null)
            {
                return false;
            }
            for (int i = 0; i < ReagentArray.Length && bVal; i++)
            {
                if (ReagentArray[i] == null || !ReagentArray[i].IsReagentDefined())
                    bVal = false;
            }
            return bVal;
        }
    }

    [Serializable()]
    public class Detector : Reagent
    {
        /// <summary>
        /// Set to Test by the constructor and changed only through SetTypeByName.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.eDetectorType detectorType;
        public Pelmemex.VelnoRia.DataModel.ProbeType probeType;
        public Detector()
        {
            this.detectorType = Pelmemex.VelnoRia.DataModel.eDetectorType.Test;
        }
        public override string GetTypeName()
        {
            return detectorType.ToString();
        }
        public override string GetProbeTypeName()
        {
            if (this.probeType != null)
            {
                return this.probeType.Name;
            }
            return "";
        }
        /// <summary>
        /// Parses the name ignoring case: "nrc" sets NRC and returns true. An unknown, empty or
        /// null name makes Enum.Parse throw; the exception is swallowed, detectorType keeps its
        /// value and the result is false.
        /// </summary>
        public override bool SetTypeByName(string typeName)
        {
            bool bValReturn = false;
            try
            {
                this.detectorType = (Pelmemex.VelnoRia.DataModel.eDetectorType)Enum.Parse(typeof(Pelmemex.VelnoRia.DataModel.eDetectorType), typeName, true);
                bValReturn = true;
            }
            catch (System.Exception)
            {
            }
            return bValReturn;
        }
    }

    [Serializable()]
    public class DetectorContent
    {
        [Serializable()]
        public class DetectorTypeContent
        {
            public Pelmemex.VelnoRia.DataModel.eDetectorType DetectorType;
            public bool bIncluded;
            /// <summary>
            /// Not serialized, so after deserialization workingObject is null whatever it held
            /// before.
            /// </summary>
            [field: NonSerialized]
            public object workingObject;
        }
        /// <summary>
        /// Key that DetectorMixContents.GetDetectorContent matches on.
        /// </summary>
        public string ProbeTypeName;
        public ArrayList References;
        public ArrayList TypeContents;
        /// <summary>
        /// DID gets Test, NRC and Blank; MeltingCurve gets Test and NRC; any other application gets
        /// one entry per eDetectorType value, in enum value order. Every entry starts with
        /// bIncluded true, and References starts empty.
        /// </summary>
        public DetectorContent(Pelmemex.VelnoRia.DataModel.VelnoRiaApplications appType)
        {
            Array arrayVal = Enum.GetValues(typeof(Pelmemex.VelnoRia.DataModel.eDetectorType));
            DetectorTypeContent dtc;
            this.TypeContents = new ArrayList();
            if (appType == Pelmemex.VelnoRia.DataModel.VelnoRiaApplications.DID)
            {
                dtc = new DetectorTypeContent();
                dtc.DetectorType = Pelmemex.VelnoRia.DataModel.eDetectorType.Test;
                dtc.bIncluded = true;
                this.TypeContents.Add(dtc);
                dtc = new DetectorTypeContent();
                dtc.DetectorType = Pelmemex.VelnoRia.DataModel.eDetectorType.NRC;
                dtc.bIncluded = true;
                this.TypeContents.Add(dtc);
                dtc = new DetectorTypeContent();
                dtc.DetectorType = Pelmemex.VelnoRia.DataModel.eDetectorType.Blank;
                dtc.bIncluded = true;
                this.TypeContents.Add(dtc);
            }
            else if (appType == VelnoRiaApplications.MeltingCurve)
            {
                dtc = new DetectorTypeContent();
                dtc.DetectorType = Pelmemex.VelnoRia.DataModel.eDetectorType.Test;
                dtc.bIncluded = true;
                this.TypeContents.Add(dtc);
                dtc = new DetectorTypeContent();
                dtc.DetectorType = Pelmemex.VelnoRia.DataModel.eDetectorType.NRC;
                dtc.bIncluded = true;
                this.TypeContents.Add(dtc);
            }
            else
            {
                for (int i = 0; i < arrayVal.Length; i++)
                {
                    dtc = new DetectorTypeContent();
                    dtc.DetectorType = (Pelmemex.VelnoRia.DataModel.eDetectorType)arrayVal.GetValue(i);
                    dtc.bIncluded = true;
                    this.TypeContents.Add(dtc);
                }
            }
            this.References = new ArrayList();
        }

        /// <summary>
        /// Same as the default branch of the constructor above: every detector type is listed and
        /// included.
        /// </summary>
        public DetectorContent()
        {
            Array arrayVal = Enum.GetValues(typeof(Pelmemex.VelnoRia.DataModel.eDetectorType));
            DetectorTypeContent dtc;
            this.TypeContents = new ArrayList();
            for (int i = 0; i < arrayVal.Length; i++)
            {
                dtc = new DetectorTypeContent();
                dtc.DetectorType = (Pelmemex.VelnoRia.DataModel.eDetectorType)arrayVal.GetValue(i);
                dtc.bIncluded = true;
                this.TypeContents.Add(dtc);
            }
            this.References = new ArrayList();
        }
    }

    [Serializable()]
    public class DetectorMixContents
    {
        /// <summary>
        /// Index i of ProbeTypeNames and of DetectorContents describe the same probe type, because
        /// both AddProbeTypeName overloads append to each list once.
        /// </summary>
        public ArrayList ProbeTypeNames;
        public ArrayList DetectorContents;
        public DetectorMixContents()
        {
            ProbeTypeNames = new ArrayList();
            DetectorContents = new ArrayList();
        }
        /// <summary>
        /// String.Copy throws ArgumentNullException for a null name before either list changes.
        /// Adding a name twice makes two entries, and GetDetectorContent only ever finds the first.
        /// </summary>
        public void AddProbeTypeName(string pt_name, VelnoRiaApplications appType)
        {
            ProbeTypeNames.Add(String.Copy(pt_name));
            Pelmemex.VelnoRia.DataModel.DetectorContent dtCon = new DetectorContent(appType);
            dtCon.ProbeTypeName = String.Copy(pt_name);
            DetectorContents.Add(dtCon);
        }
        public void AddProbeTypeName(string pt_name)
        {
            ProbeTypeNames.Add(String.Copy(pt_name));
            Pelmemex.VelnoRia.DataModel.DetectorContent dtCon = new DetectorContent();
            dtCon.ProbeTypeName = String.Copy(pt_name);
            DetectorContents.Add(dtCon);
        }
        /// <summary>
        /// Entries that are not DetectorContent are skipped; the first one whose ProbeTypeName
        /// matches is returned, otherwise null.
        /// </summary>
        public DetectorContent GetDetectorContent(string ProbeTypeName)
        {
            if (DetectorContents == null)
            {
                return null;
            }
            for (int i = 0; i < DetectorContents.Count; i++)
            {
                DetectorContent val = DetectorContents[i] as DetectorContent;
                if (val != null)
                {
                    if (val.ProbeTypeName == ProbeTypeName)
                    {
                        return DetectorContents[i] as DetectorContent;
                    }
                }
            }
            return null;
        }
    }
}
