/*
 * Serializable data types for composite chip runs and chip run comments. CompositeChipRunData
 * names the chip run files combined into one composite, with selected cycles, dose meter readings
 * and optional mapping fields. It places each run on a grid through ChipRunLocs, and the grid's
 * column and row counts are derived from those locations. CompositeChipRunDataEx adds one more
 * optional mapping. ChipRunComments keeps a column-by-row grid of chamber comment strings and one
 * ChipRunCommentsAcceleratorKeys, which holds ten strings and ten used flags and can be stored in
 * a SOAP file and read back. Fields marked OptionalField may be absent from older streams, and the
 * OnDeserialized callbacks fill in defaults for some of them.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class CompositeChipRunData
    {
        /// <summary>
        /// One entry per chip run in the composite; InitChipRunLocs and the deserialization
        /// defaults both size themselves from its length.
        /// </summary>
        public string[] ChipRunFileNames;
        public int[] SelectedCycles;

        //Dose meter of each chip run at each cycle, this is the original dose meter
        //readings and are organized as follows:
        // Channel 0 -1 - Reference channel series for common channels to Channel 2-3 in first chip
        // Channel 2-3  - Target  channel series for first chip
        // Chanenl 4-5 - Reference channel series for common channel to Channel 6-7 in second chip
        // and so forth.
        // If there are only one pair of channels used in the FlexArray (can be either in first or second position)
        // then the series for the common channel will be have zero invertisity and can nott be used
        public double[][] DoseMeterReadings;
        [OptionalField]
        public string[] ChipRunNames;
        //All of the chip names unique or not
        [OptionalField]
        public string[] ChipRunBarcodes;
        //These two data structures allow for missing or extra chamber data in one or more of the
        //individual chip runs in the set of chip runs to be composited.
        //Lastly, these data structures are defined to index rectangular I by J arrays of chip runs by
        //column (I) and row (J) taken in the left to right and then top to bottom order as on the microscope's
        //view.
        [OptionalField]
        public int[][] ChamberXMapping;
        [OptionalField]
        public int[][] ChamberYMapping;
        [OptionalField]
        public AnnotationMatchType AnnotationMatchType;
        [OptionalField]
        public int nSampleChipRuns;
        [OptionalField]
        public int nAssayChipRuns;
        [OptionalField]
        public Point[] ChipRunLocs; //Added with CAL-GARPOON to help with bug #6918
        /// <summary>
        /// One more than the largest X in ChipRunLocs; for example, locations (0,0),(1,0),(2,0)
        /// give 3, and an empty array gives 1. ChipRunLocs must be set first, for example by
        /// InitChipRunLocs, or the loop throws.
        /// </summary>
        public int NumOfXOrginalChipRuns
        {
            get
            {
                int max = 0;
                foreach (Point pt in ChipRunLocs)
                {
                    if (pt.X > max)
                        max = pt.X;
                }
                return max + 1;
            }
        }
        /// <summary>
        /// Same rule applied to Y; the three locations above give 1.
        /// </summary>
        public int NumOfYOrginalChipRuns
        {
            get
            {
                int max = 0;
                foreach (Point pt in ChipRunLocs)
                {
                    if (pt.Y > max)
                        max = pt.Y;
                }
                return max + 1;
            }
        }

        /// <summary>
        /// Leaves existing locations untouched, so it only fills them for data that has none, such
        /// as a composite read from an older stream. With three files, MatrixColumn gives
        /// (0,0),(0,1),(0,2), which is 1 column by 3 rows; any other method gives
        /// (0,0),(1,0),(2,0), which is 3 columns by 1 row.
        /// </summary>
        public void InitChipRunLocs(ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod) //CAL-GARPOON
        {
            if (ChipRunLocs != null)
                return;

            int numberOfFiles = ChipRunFileNames.Length;

            ChipRunLocs = new Point[numberOfFiles];

            bool matrix = reagentMappingMethod==ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;

            for (int i = 0; i < numberOfFiles; i++)
            {
                if (matrix)//Matrix
                    ChipRunLocs[i] = new Point(0, i); // single column having Numberoffiles rows
                else
                    ChipRunLocs[i] = new Point(i, 0); // single row having Numberoffiles columns
            }
        }

        /// <summary>
        /// Zero in both counts is taken to mean a stream written without them, and the defaults
        /// become one assay run and one sample run per file. A stream that really stored both
        /// counts as zero is treated the same way.
        /// </summary>
        [OnDeserialized]
            void SetOptionalDataToDefault(StreamingContext sc)
        {
            if (nAssayChipRuns == 0 && nSampleChipRuns == 0)
            {
                // This would be added start with ReagentModel Versions 0.1
                // so composite are created with earlier versions needs to be covered
                nAssayChipRuns = 1;
                nSampleChipRuns = ChipRunFileNames.Length;
            }
        }
    }

    [Serializable]
    public class CompositeChipRunDataEx : CompositeChipRunData
    {
        /// <summary>
        /// Optional, so it stays null when the stream does not carry it.
        /// </summary>
        [OptionalField]
        public int[] BottomBlockToTopBlockChamberMapping;  // This only defined for BDOE

        /// <summary>
        /// Applies the same defaulting for the derived type; because it tests the same two counts,
        /// it changes them only while both are still zero.
        /// </summary>
        [OnDeserialized]
        void SetOptionalDataToDefault(StreamingContext sc)
        {
            if (nAssayChipRuns == 0 && nSampleChipRuns == 0)
            {
                // This would be added start with ReagentModel Versions 0.1
                // so composite are created with earlier versions needs to be covered
                nAssayChipRuns = 1;
                nSampleChipRuns = ChipRunFileNames.Length;
            }
        }
    }

    /// <summary>
    /// Comments are stored per chamber in a grid indexed [column, row]. The parameterless
    /// constructor leaves the grid and the keys null, while the sized constructor fills every cell
    /// with an empty string and creates default keys.
    /// </summary>
    [Serializable]
    public class ChipRunComments
    {
        #region Private Data Members

        [OptionalField]
        private int numberOfChamberColumns;

        [OptionalField]
        private int numberOfChamberRows;

        [OptionalField]
        private string[,] detailedTableComments;

        [OptionalField]
        private ChipRunCommentsAcceleratorKeys chipRunCommentsAcceleratorKeys;


        #endregion

        #region Public Data Wrappers

        public int NumberOfChamberColumns
        {
            get { return numberOfChamberColumns; }
            set { numberOfChamberColumns = value; }
        }
        public int NumberOfChamberRows
        {
            get { return numberOfChamberRows; }
            set { numberOfChamberRows = value; }
        }
        public ChipRunCommentsAcceleratorKeys ChipRunCommentsAcceleratorKeys
        {
            get { return chipRunCommentsAcceleratorKeys; }
            set { chipRunCommentsAcceleratorKeys = value; }
        }
        /// <summary>
        /// The getter creates default keys when none exist and returns the keys' own array, so
        /// writes into it change the stored strings directly.
        /// </summary>
        public string[] AcceleratorKeyStrings
        {
            get 
            {
                if (chipRunCommentsAcceleratorKeys == null)
                    chipRunCommentsAcceleratorKeys = new ChipRunCommentsAcceleratorKeys();

                return chipRunCommentsAcceleratorKeys.AcceleratorKeyStrings;
            }
            set 
            { 
                // Exactly 10 strings are required; a null value throws before anything is changed.
                if (value.Length != 10)
                    throw new Exception("ChipRunComments: Should have 10 accelerator key strings defined.");

                if (chipRunCommentsAcceleratorKeys == null)
                    chipRunCommentsAcceleratorKeys = new ChipRunCommentsAcceleratorKeys();

                if (chipRunCommentsAcceleratorKeys.AcceleratorKeyStrings == null)
                    chipRunCommentsAcceleratorKeys.AcceleratorKeyStrings = new string[10];

                // Copies the elements into the keys' array rather than keeping the caller's array,
                // so later edits to the caller's array do not affect the keys.
                for (int i = 0; i < 10; i++)
                    chipRunCommentsAcceleratorKeys.AcceleratorKeyStrings[i] = value[i];

                // Slot 0 is always blanked whatever was passed; for example, {"x","a",...} is
                // stored as {"","a",...}.
                chipRunCommentsAcceleratorKeys.AcceleratorKeyStrings[0] = String.Empty;
            }
        }
        public bool[] AcceleratorUsedFlags
        {
            get 
            {
                if (chipRunCommentsAcceleratorKeys == null)
                    chipRunCommentsAcceleratorKeys = new ChipRunCommentsAcceleratorKeys();

                return chipRunCommentsAcceleratorKeys.AcceleratorUsedFlags; 
            }
            set 
            { 
                if (value.Length != 10)
                    throw new Exception("ChipRunComments: Should have 10 accelerator used flags defined.");

                if (chipRunCommentsAcceleratorKeys == null)
                    chipRunCommentsAcceleratorKeys = new ChipRunCommentsAcceleratorKeys();

                if (chipRunCommentsAcceleratorKeys.AcceleratorUsedFlags == null)
                    chipRunCommentsAcceleratorKeys.AcceleratorUsedFlags = new bool[10];

                for (int i = 0; i < 10; i++)
                    chipRunCommentsAcceleratorKeys.AcceleratorUsedFlags[i] = value[i];

                // Slot 0 is always stored as false, matching both key constructors.
                chipRunCommentsAcceleratorKeys.AcceleratorUsedFlags[0] = false;
            }

        }
        public string[,] DetailedTableComments
        {
            get { return detailedTableComments; }
            set { detailedTableComments = value; }
        }
        /// <summary>
        /// Throws when either index is outside the declared column or row count; with 4 columns,
        /// column 4 is rejected and 3 is the last valid one. The check uses the count properties,
        /// so the grid must be sized to match them, as Initialize does.
        /// </summary>
        public string this[int chamberColumnIndex, int chamberRowIndex]
        {
            get
            {
                if (chamberColumnIndex < 0 || chamberColumnIndex > NumberOfChamberColumns - 1 ||
                    chamberRowIndex < 0 || chamberRowIndex > NumberOfChamberRows - 1)
                    throw new Exception("ChipRunComments: Index out of bounds.");

                return detailedTableComments[chamberColumnIndex, chamberRowIndex];
            }
            set
            {
                if (chamberColumnIndex < 0 || chamberColumnIndex > NumberOfChamberColumns - 1 ||
                    chamberRowIndex < 0 || chamberRowIndex > NumberOfChamberRows - 1)
                    throw new Exception("ChipRunComments: Index out of bounds.");

                detailedTableComments[chamberColumnIndex, chamberRowIndex] = value;
            }
        }

        #endregion

        #region Constructors

        public ChipRunComments()
        {
        }

        public ChipRunComments(int numberOfChamberColumns, int numberOfChamberRows)
        {
            Initialize(numberOfChamberColumns, numberOfChamberRows);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets both counts before allocating the grid, so the indexer's bounds match the array.
        /// Every cell starts as an empty string and the keys start at their defaults.
        /// </summary>
        private void Initialize(int numberOfChamberColumns, int numberOfChamberRows)
        {
            NumberOfChamberColumns = numberOfChamberColumns;
            NumberOfChamberRows = numberOfChamberRows;

            DetailedTableComments = new string[NumberOfChamberColumns, NumberOfChamberRows];
            for (int i = 0; i < NumberOfChamberColumns; i++)
            {
                for (int j = 0; j < NumberOfChamberRows; j++)
                {
                    DetailedTableComments[i, j] = string.Empty; 
                }
            }

            chipRunCommentsAcceleratorKeys = new ChipRunCommentsAcceleratorKeys();

        }

        #endregion
    }

    /// <summary>
    /// Holds ten accelerator key strings and ten flags, indexed 0 to 9. Slot 0's flag is forced to
    /// false by both constructors and by the ChipRunComments setter, and its string is blanked by
    /// the ChipRunComments setter.
    /// </summary>
    [Serializable]
    public class ChipRunCommentsAcceleratorKeys
    {
        #region Private Data Members

        [OptionalField]
        private string[] acceleratorKeyStrings;

        [OptionalField]
        private bool[] acceleratorUsedFlags;

        #endregion

        #region Public Data Properties
        public string[] AcceleratorKeyStrings
        {
            get { return acceleratorKeyStrings; }
            set { acceleratorKeyStrings = value; }
        }
        public bool[] AcceleratorUsedFlags
        {
            get { return acceleratorUsedFlags; }
            set { acceleratorUsedFlags = value; }
        }
        #endregion 

        #region Constructors

        /// <summary>
        /// Defaults: all ten strings are empty, slot 0 is flagged false and slots 1 to 9 are
        /// flagged true.
        /// </summary>
        public ChipRunCommentsAcceleratorKeys()
        {
            AcceleratorKeyStrings = new string[] 
            {
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty
            };

            AcceleratorUsedFlags = new bool[]
            {
                false,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true,
                true
            };
        }
        /// <summary>
        /// Copies the first 10 entries of each array, so both arrays must have at least 10. The
        /// flag in slot 0 is forced to false rather than copied, while the string in slot 0 is
        /// copied as given.
        /// </summary>
        public ChipRunCommentsAcceleratorKeys(
            string[] acceleratorKeyStrings,
            bool[] acceleratorUsedFlags)
        {
            AcceleratorKeyStrings = new string[10];
            for (int i = 0; i < 10; i++)
                AcceleratorKeyStrings[i] = acceleratorKeyStrings[i];
            
            AcceleratorUsedFlags = new bool[10];
            AcceleratorUsedFlags[0] = false;
            for (int i = 1; i < 10; i++)
                AcceleratorUsedFlags[i] = acceleratorUsedFlags[i];

        }
        #endregion 

        #region Static Methods

        /// <summary>
        /// Creates the default directory if needed and writes to a fixed file name inside it, the
        /// same name GetDefault reads.
        /// </summary>
        public static bool SaveAsDefault(ChipRunCommentsAcceleratorKeys chipRunCommentsAcceleratorKeys)
        {
            if (!System.IO.Directory.Exists(DATA_FILE_PATH.DefaultChipRunCommentsAcceleratorKeysDirector))
                System.IO.Directory.CreateDirectory(DATA_FILE_PATH.DefaultChipRunCommentsAcceleratorKeysDirector);

            string fileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultChipRunCommentsAcceleratorKeysDirector,
                "DefaultChipRunCommentsAcceleratorKeys.dft");
            return SaveAs(chipRunCommentsAcceleratorKeys, fileName);
        }
        public static bool SaveAs(ChipRunCommentsAcceleratorKeys chipRunCommentsAcceleratorKeys, string fileName)
        {
            System.IO.Stream stream = null;

            bool bSuccess = true;

            try
            {
                // Serializing into memory first means a serialization failure is raised before the
                // file is created, so an existing file is left as it was.
                System.IO.MemoryStream ms = new System.IO.MemoryStream();

                System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter =
                    new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();

                formatter.Serialize(ms, chipRunCommentsAcceleratorKeys);
                stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
                ms.WriteTo(stream);
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user in a message box and reported as false rather
                // than thrown.
                System.Windows.Forms.MessageBox.Show("Error to serialize " + fileName + " \nException: " + ex.Message);
                bSuccess = false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return bSuccess;
        }

        /// <summary>
        /// Returns null when no default file exists; Open can also return null when the file cannot
        /// be read.
        /// </summary>
        public static ChipRunCommentsAcceleratorKeys GetDefault()
        {
            if (!System.IO.Directory.Exists(DATA_FILE_PATH.DefaultChipRunCommentsAcceleratorKeysDirector))
                System.IO.Directory.CreateDirectory(DATA_FILE_PATH.DefaultChipRunCommentsAcceleratorKeysDirector);

            string fileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultChipRunCommentsAcceleratorKeysDirector,
                "DefaultChipRunCommentsAcceleratorKeys.dft");

            if (System.IO.File.Exists(fileName))
                return Open(fileName);
            else
                return null;
        }

        public static ChipRunCommentsAcceleratorKeys Open(string fileName)
        {
            ChipRunCommentsAcceleratorKeys chipRunCommentsAcceleratorKeys = null;

            System.IO.Stream stream = null;

            try
            {
                stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open,
                    System.IO.FileAccess.Read);

                if (stream != null)
                {
                    System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter =
                        new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                    // The binder decides which types the type names in the stream resolve to
                    // during deserialization.
                    formatter.Binder = new ChipRunSerializationBinder();

                    // The as cast gives null when the stream holds some other type.
                    chipRunCommentsAcceleratorKeys =
                        formatter.Deserialize(stream) as ChipRunCommentsAcceleratorKeys;
                }
            }
            catch (System.Runtime.Serialization.SerializationException se)
            {
                // Errors are shown in a message box and null is returned, so callers must check
                // for null.
                System.Windows.Forms.MessageBox.Show("Error to deserialize " + fileName + " \nException: " + se.Message);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error to to open " + fileName + " \nException: " + ex.Message);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return chipRunCommentsAcceleratorKeys;
        }


        #endregion
    }
}
