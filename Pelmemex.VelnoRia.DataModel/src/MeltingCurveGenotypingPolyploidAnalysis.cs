/*
 * Sets up polyploid genotyping with three call types labelled A, B and C, and binds SaveAsDefault
 * and GetDefault to one fixed default file.
 */
using System;

using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

using System.Windows.Forms;


using Pelmemex.VelnoRia.Common;




namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class MeltingCurveGenotypingPolyploidAnalysis : MeltingCurveAnalysis
    {
        /// <summary>
        /// Public and serialized, but the constructor is the only place the call setup is sized
        /// from it, so a later change does not resize CallSetup.
        /// </summary>
        public int NumberOfTypes = 3;

        public MeltingCurveGenotypingPolyploidAnalysis()
        {
            NumberOfTypes = 3;
            AnalysisType = MeltingCurveAnalysisType.GenotypingPolyploid;
            CallSetup = new MeltingCurveCallSetup(AnalysisType, NumberOfTypes);
            CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type1, "A");
            CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type2, "B");
            CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type3, "C");


            CallSetup.UpdateCallBitmaps();


        }
        /// <summary>
        /// Save the current settings so the same metling curve analysis will be default for next  .
        /// </summary>
        static new public bool SaveAsDefault(MeltingCurveAnalysis mcaAnalysis)
        {
            // GetDefault opens the same file name, so the two must stay matched.
            string strFileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultMeltingCurveAnalysisDirectory, "DefaultMeltingCurvePolyploidAnalysis.dft");

            return SaveAs(mcaAnalysis, strFileName);
        }


        /// <summary>
        /// Loads the default settings file and deserializes the data model.
        /// </summary>
        static public new MeltingCurveAnalysis GetDefault()
        {

            // Returns null when the file is missing or cannot be read.
            string strFileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultMeltingCurveAnalysisDirectory, "DefaultMeltingCurvePolyploidAnalysis.dft");

            return Open(strFileName);
        }
    }
}
