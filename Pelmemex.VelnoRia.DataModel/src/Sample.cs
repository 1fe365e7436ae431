/*
 * Defines the sample hierarchy and, for each application, the set of sample types offered. Sample
 * supplies defaults: a fixed unknown type name, a relative concentration of 1.0, no settable type,
 * and a sample counts as defined once its Name is non-empty. DNASample adds a type enum and a
 * stored relative concentration that override those defaults. DNASampleContents builds its
 * TypeContents list from the enum values, filtered by application, and marks each entry as
 * included.
 */
using System;
using System.Collections;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class Sample : Chemitry
    {
        public virtual string GetTypeName()
        {
            return Sample.UnknownName;
        }

        public virtual bool SetTypeByName(string typeName)
        {
            // The base class accepts no type name; DNASample overrides this to parse one.
            return false;
        }

        public virtual double GetRelativeConcentration()
        {
            return 1.0;
        }

        public virtual void SetRelativeConcentration(double conv)
        {
        }

        /// <summary>
        /// A null or zero-length Name means the sample is not defined.
        /// </summary>
        public virtual bool IsSampleDefined()
        {
            bool res = true;
            if (Name == null || Name.Length < 1)
                res = false;
            return res;        
        }
    }

    [Serializable]
    public class DNASample : Sample
    {
        public eDNASampleType SampleType;

        /// <summary>
        /// the relative concentration of the dna sampel comparing to the median 
        /// in the DNA sampel array
        /// </summary>
        public double dRelativeConcentration = 1.0;


        public DNASample()
        {
            SampleType = eDNASampleType.Unknown;
            dRelativeConcentration = 1.0;
        }

        public override string GetTypeName()
        {
            return SampleType.ToString();
        }

        public override bool SetTypeByName(string typeName)
        {
            bool res = false;
            try
            {
                // The parse ignores case, so "ntc" sets NTC. Any failure, such as a null or
                // unknown name, is caught, returns false and leaves SampleType unchanged.
                SampleType = (eDNASampleType)Enum.Parse(typeof(eDNASampleType), typeName, true);
                res = true;
            }
            catch (System.Exception)
            {
            }
            return res;
        }

        public override double GetRelativeConcentration()
        {
            return dRelativeConcentration;
        }

        /// <summary>
        /// Stores the value as given, with no range check.
        /// </summary>
        public override void SetRelativeConcentration(double conv)
        {
            dRelativeConcentration = conv;
        }
    }

    /// <summary>
    /// Generate all DNA sample contents manually
    /// </summary>
    [Serializable]
    public class DNASampleContents
    {
        /// <summary>
        /// Starts empty; neither constructor adds to it.
        /// </summary>
        public ArrayList References;

        [Serializable]
        public class DNASampleTypeContent
        {
            public eDNASampleType SampleType;
            public bool bIncluded;
            
            /// <summary>
            /// Not serialized, so this is null after deserialization.
            /// </summary>
            [NonSerialized]
            public object workingObject;
        }
        public ArrayList TypeContents;
        public string PassiveReferenceName;

        /// <summary>
        /// Includes every enum value except Standard, in the order Enum.GetValues returns them.
        /// </summary>
        public DNASampleContents()
        {
            Array ary = Enum.GetValues(typeof(eDNASampleType));

            TypeContents = new ArrayList();
            References = new ArrayList();

            for (int i = 0; i < ary.Length; i++)
            {
                if ((eDNASampleType)ary.GetValue(i) != eDNASampleType.Standard)
                {
                    DNASampleContents.DNASampleTypeContent dsTC = new DNASampleContents.DNASampleTypeContent();
                    dsTC.SampleType = (eDNASampleType)ary.GetValue(i);
                    dsTC.bIncluded = true;
                    TypeContents.Add(dsTC);
                }
            }
        }
        /// <summary>
        /// GeneExpression and CopyNumberVariation_ddCt get every type except Control, and
        /// MeltingCurve additionally drops Standard and Reference. SNP gets Unknown, NTC and
        /// Control. DID gets Unknown, NTC, Blank and Control. Any other application leaves
        /// TypeContents empty.
        /// </summary>
        public DNASampleContents(VelnoRiaApplications appType)
        {
            Array ary = Enum.GetValues(typeof(eDNASampleType));
            DNASampleContents.DNASampleTypeContent dsTC;

            TypeContents = new ArrayList();
            References = new ArrayList();

            if (appType == VelnoRiaApplications.GeneExpression || appType == VelnoRiaApplications.CopyNumberVariation_ddCt)
            {
                for (int i = 0; i < ary.Length; i++)
                {
                    if ((eDNASampleType)ary.GetValue(i) != eDNASampleType.Control)
                    {
                        dsTC = new DNASampleContents.DNASampleTypeContent();
                        dsTC.SampleType = (eDNASampleType)ary.GetValue(i);
                        dsTC.bIncluded = true;
                        TypeContents.Add(dsTC);
                    }
                }
            }
            else if (appType == VelnoRiaApplications.MeltingCurve)
            {
                for (int i = 0; i < ary.Length; i++)
                {
                    if ((eDNASampleType)ary.GetValue(i) != eDNASampleType.Control &&
                        (eDNASampleType)ary.GetValue(i) != eDNASampleType.Standard &&
                        (eDNASampleType)ary.GetValue(i) != eDNASampleType.Reference)
                    {
                        dsTC = new DNASampleContents.DNASampleTypeContent();
                        dsTC.SampleType = (eDNASampleType)ary.GetValue(i);
                        dsTC.bIncluded = true;
                        TypeContents.Add(dsTC);
                    }
                }
            }
            else if (appType == VelnoRiaApplications.SNP)
            {
                dsTC = new DNASampleContents.DNASampleTypeContent();
                dsTC.SampleType = eDNASampleType.Unknown;
                dsTC.bIncluded = true;
                TypeContents.Add(dsTC);

                dsTC = new DNASampleContents.DNASampleTypeContent();
                dsTC.SampleType = eDNASampleType.NTC;
                dsTC.bIncluded = true;
                TypeContents.Add(dsTC);

                dsTC = new DNASampleContents.DNASampleTypeContent();
                dsTC.SampleType = eDNASampleType.Control;
                dsTC.bIncluded = true;
                TypeContents.Add(dsTC);
            }
            else if (appType == VelnoRiaApplications.DID)
            {
                dsTC = new DNASampleContents.DNASampleTypeContent();
                dsTC.SampleType = eDNASampleType.Unknown;
                dsTC.bIncluded = true;
                TypeContents.Add(dsTC);

                dsTC = new DNASampleContents.DNASampleTypeContent();
                dsTC.SampleType = eDNASampleType.NTC;
                dsTC.bIncluded = true;
                TypeContents.Add(dsTC);

                dsTC = new DNASampleContents.DNASampleTypeContent();
                dsTC.SampleType = eDNASampleType.Blank;
                dsTC.bIncluded = true;
                TypeContents.Add(dsTC);

                dsTC = new DNASampleContents.DNASampleTypeContent();
                dsTC.SampleType = eDNASampleType.Control;
                dsTC.bIncluded = true;
                TypeContents.Add(dsTC);
            }
            
        }
    }
}
