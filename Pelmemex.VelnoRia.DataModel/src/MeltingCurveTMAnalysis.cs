/*
 * Sets up Tm analysis with two call types labelled Pass and Fail, and binds SaveAsDefault and
 * GetDefault to one fixed default file through the base SaveAs and Open.
 */
using System;

using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

using System.Windows.Forms;


using Pelmemex.VelnoRia.Common;






namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class MeltingCurveTMAnalysis : MeltingCurveAnalysis
    {
        /// <summary>
        /// Stored and serialized with the analysis; the constructor's call setup does not depend on
        /// it.
        /// </summary>
        public int NumberOfPeaks = 1;

        public MeltingCurveTMAnalysis()
        {
            AnalysisType = MeltingCurveAnalysisType.TmAnalysis;
            int nNumCallTypes = 2;

            CallSetup = new MeltingCurveCallSetup(AnalysisType, nNumCallTypes);
            CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type1, "Pass");
            CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type2, "Fail");

            CallSetup.UpdateCallBitmaps();


        }




        /// <summary>
        /// Save the current settings so the same metling curve analysis will be default for next  .
        /// </summary>
        static new public bool SaveAsDefault(MeltingCurveAnalysis mcaAnalysis)
        {          
            // GetDefault reads this same path, so a saved default is what the next GetDefault
            // loads.
            string strFileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultMeltingCurveAnalysisDirectory, "DefaultMeltingCurveTMAnalysis.dft");

            return SaveAs(mcaAnalysis, strFileName);
        }


        /// <summary>
        /// Loads the default settings file and deserializes the data model.
        /// </summary>
        static public new MeltingCurveAnalysis GetDefault()
        {

            // Returns null when no default has been saved yet or the file cannot be read.
            string strFileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultMeltingCurveAnalysisDirectory, "DefaultMeltingCurveTMAnalysis.dft");

            return Open(strFileName);
        }

    }
}
