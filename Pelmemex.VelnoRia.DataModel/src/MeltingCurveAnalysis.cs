/*
 * Defines the base melting curve analysis settings, an analysis type and its call setup, and
 * static helpers that save them to SOAP-formatted files and load them back. Subclasses fill the
 * call setup in their constructors and hide SaveAsDefault and GetDefault with versions bound to
 * their own default files. These are static and hidden rather than overridden, so which version
 * runs depends on the class named at the call site. MeltingCurveAppData keeps one object of each
 * of four analysis subclasses and hands out the one matching an analysis type.
 */
using System;
using System.Collections;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

using System.IO;
using System.Windows.Forms;


using Pelmemex.VelnoRia.Common;




namespace Pelmemex.VelnoRia.DataModel
{    
    [Serializable()]
    public class MeltingCurveAnalysis
    {
        private MeltingCurveAnalysisType analysisType = MeltingCurveAnalysisType.GenotypingDiploid;
        private MeltingCurveCallSetup    callSetup;

        /// <summary>
        /// Optional so streams without it still deserialize. Formatter deserialization runs no
        /// field initializers, so such an object holds the enum's zero value here, not
        /// GenotypingDiploid.
        /// </summary>
        [OptionalField()]
        private MeltingCurveAnalysisType defaultAnalysisType = MeltingCurveAnalysisType.GenotypingDiploid;


        public MeltingCurveAnalysisType AnalysisType
        {
            get
            {
                return analysisType;
            }
            set
            {
                analysisType = value;
            }
        }

        public MeltingCurveCallSetup CallSetup
        {
            get
            {
                return callSetup;
            }
            set
            {
                callSetup = value;
            }
        }

        public MeltingCurveAnalysisType DefaultAnalysisType
        {
            get
            {
                return defaultAnalysisType;
            }
            set
            {
                defaultAnalysisType = value;
            }
        }
       
        /// <summary>
        /// Save the current settings to the specified files.
        /// </summary>
        /// <param name="strFileName">Name of the file in which the seetings will be stored.</param>
        public static bool SaveAs(MeltingCurveAnalysis mcaAnalysis, string strFileName)
        {
            // Creates a missing parent directory first; a bare file name has an empty directory
            // part and is written relative to the current directory.
            string strDir = Path.GetDirectoryName(strFileName);
            if (!string.IsNullOrEmpty(strDir) && !Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }
            
            Stream fs = null;
            bool bReturn = true;
            try
            {
                // Serializing into memory before the file is opened means a serialization failure
                // leaves an existing file untouched; FileMode.Create then overwrites the file in
                // full.
                MemoryStream ms = new MemoryStream();
                SoapFormatter bfFormater = new SoapFormatter();
                bfFormater.Serialize(ms, mcaAnalysis);
                fs = new FileStream(strFileName, FileMode.Create);                
                ms.WriteTo(fs);

            }
            catch(Exception ex)
            {
                // Any failure is reported in a message box and turned into a false result instead
                // of an exception.
                string str = "Error to serialize "+strFileName+" \nException: "+ex.Message;
                MessageBox.Show(str);
                bReturn = false;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return bReturn;
        }


        /// <summary>
        /// Not supported by the base class; always returns false.
        /// </summary>
        public static bool SaveAsDefault(MeltingCurveAnalysis mcaAnalysis)
        {
            return false;
        }

        /// <summary>
        /// The base class has no default file and returns null; each subclass hides this with a
        /// version that opens its own file.
        /// </summary>
        public static MeltingCurveAnalysis GetDefault()
        {
            return null;
        }
        
        /// <summary>
        /// Loads a melting curve analysis file and deserializes the data model.
        /// </summary>
        /// <param name="strFileName">Name of the file to be opened.</param>
        public static MeltingCurveAnalysis Open(string strFileName)
        {           
            MeltingCurveAnalysis MCA = null;
            // A missing file returns null without a message, while a file that exists but cannot
            // be read shows a message box and also returns null.
            if (!File.Exists(strFileName))
            {
                return MCA;
            }
            Stream fs = null;
            try
            {
                fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);

                if (fs != null)
                {   
                    SoapFormatter bfFormater = new SoapFormatter();
                    // The formatter consults the binder to map type names recorded in the file to
                    // types while deserializing.
                    bfFormater.Binder = new ChipRunSerializationBinder();
                    // Deserialize the analysis from the file and 
                    // assign the reference to the local variable.
                    MCA = bfFormater.Deserialize(fs) as MeltingCurveAnalysis;
                }
            }
            catch(SerializationException ex)
            {
                string str =  "Error to deserialize "+strFileName+" \nException: "+ex.Message;                
                MessageBox.Show(str);
            }
            catch(Exception ex)
            {
                string str = "Error to open "+strFileName+" \nException: "+ex.Message;
                MessageBox.Show(str);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return MCA;
        }

      
    }


    /// <summary>
    /// Holds the selected analysis type and one analysis object per type, in the fixed order TM,
    /// mutant detection, diploid genotyping and polyploid genotyping.
    /// </summary>
    [Serializable()]
    public class MeltingCurveAppData
    {
        public MeltingCurveAnalysisType AnalysisType
        {
            get
            {
                return meltingCurveAnalysisType;
            }
            set
            {
                meltingCurveAnalysisType = value;
            }
        }

        [OptionalField()]
        public CompositeChipRunData CompositeChipRun;

        /// <summary>
        /// Starts as None; the parameterless GetAnalysisObject selects by this field, which the
        /// AnalysisType property also sets.
        /// </summary>
        public MeltingCurveAnalysisType meltingCurveAnalysisType = MeltingCurveAnalysisType.None;
        private ArrayList analysisObjects;
        

        public MeltingCurveAppData()
        {
            analysisObjects = new ArrayList();

            analysisObjects.Add(new MeltingCurveTMAnalysis());
            analysisObjects.Add(new MeltingCurveMDAnalysis());
            analysisObjects.Add(new MeltingCurveGenotypingDiploidAnalysis());
            analysisObjects.Add(new MeltingCurveGenotypingPolyploidAnalysis());
        }

        public MeltingCurveAnalysis GetAnalysisObject()
        {
            return GetAnalysisObject(meltingCurveAnalysisType);
        }

        /// <summary>
        /// Uses the enum's numeric value directly as the list position, so the list order set up
        /// here decides which object each value maps to; for example, value 1 selects the mutant
        /// detection object. A negative value falls back to the diploid object at position 2, and a
        /// value of 4 or more throws ArgumentOutOfRangeException.
        /// </summary>
        public MeltingCurveAnalysis GetAnalysisObject(MeltingCurveAnalysisType eType)
        {
            int nIndex = (int) eType;
            
            // A list of any other length, for example one restored by deserialization, is replaced
            // by four fresh objects, and the settings its entries held are discarded.
            if (analysisObjects.Count != 4)
            {
                analysisObjects = new ArrayList();

                analysisObjects.Add(new MeltingCurveTMAnalysis());
                analysisObjects.Add(new MeltingCurveMDAnalysis());
                analysisObjects.Add(new MeltingCurveGenotypingDiploidAnalysis());
                analysisObjects.Add(new MeltingCurveGenotypingPolyploidAnalysis());
            }

            if (nIndex >= 0)
            {
                return analysisObjects[nIndex] as MeltingCurveAnalysis;
            }
            return analysisObjects[2] as MeltingCurveAnalysis;
        }
    }
}
