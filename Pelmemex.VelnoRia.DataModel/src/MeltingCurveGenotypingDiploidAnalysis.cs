/*
 * Sets up diploid genotyping with three call types labelled Hom1, Het and Hom2, plus a genotyping
 * method that is repaired after deserialization when it is missing or out of range. The hidden
 * SaveAsDefault and GetDefault write and read one fixed default file through the base SaveAs and
 * Open.
 */
using System;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

using System.Windows.Forms;


using Pelmemex.VelnoRia.Common;



namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class MeltingCurveGenotypingDiploidAnalysis : MeltingCurveAnalysis
    {
        /// <summary>
        /// Optional so streams without it still deserialize; InitNonSerializedArrays then supplies
        /// a usable value.
        /// </summary>
        [OptionalField()]
        public MeltingCurveGenotypingAnalysisMethod MeltingCurveGenotypingAnalysisMethod;


        public MeltingCurveGenotypingDiploidAnalysis()
        {
            AnalysisType = MeltingCurveAnalysisType.GenotypingDiploid;
            int nNumCallTypes = 3;

            CallSetup = new MeltingCurveCallSetup(AnalysisType, nNumCallTypes);
            CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type1, "Hom1");
            CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type2, "Het");
            CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type3, "Hom2");

            CallSetup.UpdateCallBitmaps();


        }

        /// <summary>
        /// Runs after formatter deserialization: a value that is not a defined member, or is None,
        /// becomes UnlabeledProbe, so later code always sees a defined method other than None.
        /// </summary>
        [OnDeserialized()]
        private void InitNonSerializedArrays(StreamingContext sc)
        {
            // Need to do this for files written with prior build. 
            if (!Enum.IsDefined(typeof(MeltingCurveGenotypingAnalysisMethod), MeltingCurveGenotypingAnalysisMethod) ||
                MeltingCurveGenotypingAnalysisMethod == MeltingCurveGenotypingAnalysisMethod.None)
            {
                MeltingCurveGenotypingAnalysisMethod = MeltingCurveGenotypingAnalysisMethod.UnlabeledProbe;
            }
        }


         

        /// <summary>
        /// Save the current settings so the same metling curve analysis will be default for next  .
        /// </summary>
        static new public bool SaveAsDefault(MeltingCurveAnalysis mcaAnalysis)
        {
            // GetDefault reads this same path, so the file name must match in both methods.
            string strFileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultMeltingCurveAnalysisDirectory, "DefaultMeltingCurveDiploidAnalysis.dft");

            return SaveAs(mcaAnalysis, strFileName);
        }


        /// <summary>
        /// Loads the default settings file and deserializes the data model.
        /// </summary>
        static public new MeltingCurveAnalysis GetDefault()
        {

            // Open returns null when the file is missing or unreadable, and the object may be any
            // MeltingCurveAnalysis subtype stored in the file.
            string strFileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultMeltingCurveAnalysisDirectory, "DefaultMeltingCurveDiploidAnalysis.dft");

            return Open(strFileName);
        }
    }
}
