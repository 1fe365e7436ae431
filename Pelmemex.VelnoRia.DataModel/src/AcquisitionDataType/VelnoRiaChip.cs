/*
 * Loads chip definition XML files from a folder into a static array that all VelnoRiaChip
 * instances share, then serves selection, lookup by type and filtering by application type from
 * that array. RetrieveChipDefinitions keeps the files that parse against the chip definition root.
 * It then fills one densely packed array slot per valid file through LoadChipDefinitionFile.
 * LoadChipDefinition reads each XML section in a fixed order and logs and returns false at the
 * first required value that is missing or malformed. The static chip count acts as the ready flag:
 * the static accessors throw while it is zero, and a load failure resets it to zero.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Globalization;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.DataModel.AcquisitionDataType
{
    // Structure that stores chip definition file paths and its manufacture GUID
    public class VelnoRiaChip
    {
        /// <summary>
        /// Pairs a path found in the chip definition folder with whether it parsed as a chip
        /// definition. RetrieveChipDefinitions fills one entry per file and later loads only the
        /// entries whose bValid is set, in their listed order.
        /// </summary>
        public struct ValidChipDefinitionFile
        {
            public string FileName;
            public bool bValid;
        }

        /// <summary>
        /// Each member's ToString() is the exact XML attribute name passed to
        /// CXMLParser.GetAttributeValue. Renaming a member therefore changes which attribute is
        /// read, and existing definition files stop loading. The groups below follow the element
        /// each attribute is read from.
        /// </summary>
        public enum eChipDefinitionXmlAttributes
        {
            /// <summary>
            /// Attributes of the Chip element. Family through ApplicationTypes and
            /// Sample_Reagent_MixMethod are required by LoadChipDefinition. A missing
            /// SampleReagentWellLayoutID is logged, but loading continues.
            /// </summary>
            Family,
            Type,
            Version,
            Description,
            ManufactureID,
            GUID,
            Sample_Reagent_MixMethod,
            SampleReagentWellLayoutID,

            /// <summary>
            /// Attributes of AcquisitionSettings. All except dPostFocusOffset are required. The
            /// mere presence of dPostFocusOffset makes LoadChipDefinition create the
            /// _AcquisitionSettings2 variant instead of _AcquisitionSettings.
            /// </summary>
            FocusOffset,
            dContactOffset,
            CoarseFocusRange,
            CoarseFocusStepping,
            FineFocusRange,
            FineFocusStepping,
            bUseVacuum,
            dDefaultTemperature,
            dFocusWavelengthOffsetScaling,
            dPostFocusOffset,

            /// <summary>
            /// Attributes of AnalysisSettings. The two background box sizes and two border widths
            /// are required. GridFindingSensitivity, GridFindingIntensityCompressionFactor and
            /// WellIntensityCalculationMethod are optional, and which of them are present selects
            /// the analysis settings variant that is created.
            /// </summary>
            dBackgroundBoxSizeX,
            dBackgroundBoxSizeY,
            dChamberlOuterBorderInPixel,
            dChamberInnerBorderInPixel,
            GridFindingSensitivity,
            GridFindingIntensityCompressionFactor,
            WellIntensityCalculationMethod,

            /// <summary>
            /// Read from both the SampleContainer and the ReagentContainer elements; all five are
            /// required for each container.
            /// </summary>
            ContainerFormat,
            NumberOfWells,
            IndexingMethod,
            NumberOfColumns,
            FirstInletLocation,

            /// <summary>
            /// Block counts, spacings and chamber sizes come from ChamberInformation. BlockXIndex
            /// through ReagentToChamberMapping are read from the numbered Block1..BlockN elements,
            /// one element per block.
            /// </summary>
            NumOfXBlocks,
            NumOfYBlocks,
            Inter_Block_SpacingX,
            Inter_Block_SpacingY,
            NumOfXChambersPerBlock,
            NumOfYChambersPerBlock,
            Intra_Block_ChamberSpacingX,
            Intra_Block_ChamberSpacingY,
            ChamberSizeX,
            ChamberSizeY,
            BlockXIndex,
            BlockYIndex,
            SampleToChamberMappingMethod,
            SampleToChamberMapping,
            ReagentToChamberMappingMethod,
            ReagentToChamberMapping,

            /// <summary>
            /// Read from the Chip element and used as a bit mask.
            /// GetCompatibleChipDefinitionsForNewChipRuns matches it against a requested
            /// application type with a bitwise AND.
            /// </summary>
            ApplicationTypes,

            /// <summary>
            /// MatchingMethod and MatchingCoordinates belong to AnalysisDescription. The PR_ names
            /// are read from PassiveReferenceCalculationRegion, and the P_ names are read from both
            /// ReporterCalculationRegion and BackgroundCalculationRegion.
            /// </summary>
            MatchingMethod,
            MatchingCoordinates,
            PR_NumberOfRegions,
            PR_RegionCoordinates,
            PR_SearchingRange,
            P_NumberOfRegions,
            P_RegionCoordinates,
            P_SearchingRange,


            NumOfXDetectableChambersPerBlock,       // 0, No Indication
            PositionOfXChambersPerBlock,            // "5,6,7,8", this attribute MUST be set when NumOfXDetectableChambersPerBlock>1
            NumOfYDetectableChambersPerBlock,       // 0, No Indication
            PositionOfYChambersPerBlock,            // "8,9", this attribute MUST be set when NumOfYDetectableChambersPerBlock
            X0,                                     // 20, means 20 micron
            Y0,                                     // 40, means 40 micron
            Analysis,                               // CountingAnalysis;Whole, means counting measurement and the whole chamber will be analyzed
            ChamberMatchingScore,                   // 80, 80% of scores must be reached
            Shape,                                  // 0, the shape of chamber. Ellipse, ...

            ChipBlockTracking,                      // 0, the Chip block tracking flag
            BlockTitle,                             // "Pepper Nucleotides", these are titles for each block
            AbreviatedTitle,                        // "PN", these are abreviated titles for each block
            BlockColor,                             // "255,100,200", RGB values for each block color
            BlockChipDef,                           // P_Probe, reporter chip, SP_Scorpion, PR_Primer, U_Universal
            ExpirationDays,                         // 7, Number of days after which reagents and chips will be expired
            UseForNewChipRun,                        // false, chip type will not be selectable for new chip run if value is set as false.  The default value is true if this optional field is missing.
            BlockCenter,                             // For Multi-Analysis

            /// <summary>
            /// The first six are read from StripeInformation, and the shape, size and offset
            /// entries from the numbered UnitCellTemplate1..N elements. All of them are optional.
            /// </summary>
            NumberOfStripes,
            ImageRoi,
            StripeRois,
            NumberOfUnitCellsPerStripe,
            NumberOfSitesPerUnitCell,
            NumberOfFiducialsPerUnitCell,
            NumberOfFocusRegionsPerUnitCell,
            UnitCellSizes,
            FiducialShape,
            FiducialSize,
            FiducialOffsetsPerUnitCell,
            SiteShape,
            SiteSize,
            SiteOffsetsPerUnitCell,
            FocusRegionShape,
            FocusRegionSize,
            FocusRegionOffsetsPerUnitCell,
        }

        /// <summary>
        /// As with the attribute enum, each member's ToString() is the XML element name that is
        /// looked up. Block and UnitCellTemplate get a 1-based index appended, so a file must
        /// contain Block1, Block2, ... and UnitCellTemplate1, ... rather than the bare names.
        /// </summary>
        public enum eChipDefinitionXmlElements
        {
            Chip,
            AcquisitionSettings,
            AnalysisSettings,
            SampleContainer,
            ReagentContainer,
            ChamberInformation,
            Block,
            AnalysisDescription,
            PassiveReferenceCalculationRegion,
            ReporterCalculationRegion,
            BackgroundCalculationRegion,
            UnicellAnalysis,
            StripeInformation,
            UnitCellTemplate
        }

        /// <summary>
        /// Per-instance result of the last RetrieveChipDefinitions scan, with one entry for every
        /// file in the folder, valid or not.
        /// </summary>
        private ValidChipDefinitionFile[] m_ValidChipDefinitionFileList;
        /// <summary>
        /// Folder scanned by RetrieveChipDefinitions. It starts as
        /// DATA_FILE_PATH.ChipDefinitionDirectory and can be changed through ChipDefinitionPath
        /// before a scan.
        /// </summary>
        private string m_ChipDefinitionPath;

        // Static variables are safer than static methods
        private static int m_iNumOfChips = 0;
        /// <summary>
        /// Index into ChipDefinitionArray of the selected chip. It survives reloads, and
        /// RetrieveChipDefinitions resets it to 0 only when it no longer falls inside the new
        /// count.
        /// </summary>
        private static int m_iCurrentSelectChipIdx = 0;
        /// <summary>
        /// Shared by every instance and replaced by each scan that finds at least one valid file.
        /// Its length equals the valid file count set in the same scan, and slot order follows the
        /// order in which Directory.GetFiles returned the files.
        /// </summary>
        private static ChipDefinition[] ChipDefinitionArray;       //Ation: please USE CurrentSelectedChip to get the current selected chip

        /// <summary>
        /// Only sets the folder. Nothing is read until RetrieveChipDefinitions is called, and the
        /// static members keep whatever the last load left in them.
        /// </summary>
        public VelnoRiaChip()
        {
            m_ChipDefinitionPath = DATA_FILE_PATH.ChipDefinitionDirectory;
        }

        /// <summary>
        /// A new path affects only later RetrieveChipDefinitions calls; definitions already loaded
        /// stay in the shared array.
        /// </summary>
        public string ChipDefinitionPath
        {
            get { return m_ChipDefinitionPath; }
            set { m_ChipDefinitionPath = value; }
        }


        /// <summary>
        /// Get the number of valid Chip Definition
        /// </summary>
        public static int NumOfChips
        {
            // Zero before the first load and after a failed load, which is what makes the static
            // accessors below throw.
            get { return m_iNumOfChips; }
        }

    
        /// <summary>
        /// Switch chip: set or get the chip in 'ckgRunConfig' dialog
        /// </summary>
        public static int CurrentSelectedChipIndex
        {
            // Throws rather than returning 0 when nothing is loaded, so a caller cannot mistake an
            // empty list for a selection of the first chip.
            get
            {
                if (m_iNumOfChips == 0)
                {
                    throw new IndexOutOfRangeException("No available CHIP definition");
                }
                return m_iCurrentSelectChipIdx;
            }
            set
            {
                // Rejects indices at or beyond the loaded count. For 3 loaded chips, 0 through 2
                // are stored and 3 or more throw IndexOutOfRangeException.
                if (value >= m_iNumOfChips)
                {
                    throw new IndexOutOfRangeException("Out of range of available CHIPs");
                }
                m_iCurrentSelectChipIdx = value;
            }
        }

        /// <summary>
        /// Get the Information about the CURRENT chip, e.g. PN but NOT VelnoRia PN-2
        /// </summary>
        public static ChipDefinition CurrestSelectedChip
        {
            // Returns the shared ChipDefinition object itself. Changes a caller makes to it are
            // seen by every later reader until a reload replaces the array.
            get
            {
                if (m_iNumOfChips == 0)
                {
                    throw new IndexOutOfRangeException("No available CHIP definition");
                }
                return ChipDefinitionArray[m_iCurrentSelectChipIdx];
            }
        }
        /// <summary>
        /// Get the Information about the chip by chip name(chip type without version)
        /// Used for imageJobReproduction
        /// return null if no found
        /// </summary>
        public static ChipDefinition GetChipDef(string chipdef_name)
        {
            // Throws when nothing is loaded, but returns null when definitions exist and none
            // matches, so callers must handle both outcomes.
            if (m_iNumOfChips == 0)
            {
                throw new IndexOutOfRangeException("No available CHIP definition");
            }
            // Linear scan over the loaded slots that returns the first whose Type equals the name,
            // using case-sensitive string equality. If two files share a Type, the one that came
            // first in the folder listing is returned.
            for (int i = 0; i < m_iNumOfChips; i++)
            {
                if (ChipDefinitionArray[i].Type == chipdef_name)
                {
                    return ChipDefinitionArray[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Get all chip definition
        /// </summary>
        /// <returns>True if get more than an available chip definition</returns>
        public bool RetrieveChipDefinitions()
        {
            // Exceptions from listing the folder, or from parsing inside a load (for example
            // int.Parse on a bad stripe count), end in the catch below, which clears the count.
            try
            {
                // Returns every file in the folder regardless of extension. Files that are not
                // chip definitions are filtered out by the parse check below, not by their names.
                string[] strFileNames = Directory.GetFiles(m_ChipDefinitionPath);
                int iNumOfChips = strFileNames.Length;
                m_ValidChipDefinitionFileList = new ValidChipDefinitionFile[iNumOfChips];
                // Reset before counting so the count reflects only this scan. It is incremented
                // once for each file that parses.
                m_iNumOfChips = 0;       // Static variables are safer than static methods

                //
                // First, find all valid ChipDefinition file paths
                //
                for (int i = 0; i < iNumOfChips; i++)
                {
                    m_ValidChipDefinitionFileList[i].FileName = strFileNames[i];
                    // Each file is parsed here once to check its root, and parsed again in full by
                    // LoadChipDefinition in the second pass.
                    m_ValidChipDefinitionFileList[i].bValid = IsValidChipDefinitionFile(m_ValidChipDefinitionFileList[i].FileName);
                    if (m_ValidChipDefinitionFileList[i].bValid)
                    {
                        m_iNumOfChips++;
                    }
                }

                // A missing folder is caught by the catch instead. An empty folder, or one that
                // holds only files that fail the parse check, ends here with false and a zero
                // count.
                if (m_iNumOfChips == 0)
                {
                    // Report ERROR: invalid folder or could not find any Chip Definition file
                    string str = @"Invaild folder or could not find any Chip Definition files in " + m_ChipDefinitionPath;
                    // Chip_NotFound_CHIPDEFINITION is logged both for an empty scan and for a load
                    // failure further down; only the message text tells the two apart.
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, str);
                    return false;
                }

                //
                // Second, load all valid Chip Definition files
                //
                if (m_iCurrentSelectChipIdx >= m_iNumOfChips)
                {
                    // Keeps the stored selection inside the new range after a reload that produced
                    // fewer chips. With index 4 selected and 3 chips now loaded, the selection
                    // falls back to 0. A selection of 2 would be kept, even if slot 2 now holds a
                    // different file.
                    m_iCurrentSelectChipIdx = 0;
                }
                // Slots are created up front, so LoadChipDefinition, which receives a slot by ref,
                // fills an existing object instead of allocating one.
                ChipDefinitionArray = new ChipDefinition[m_iNumOfChips];
                for (int i = 0; i < m_iNumOfChips; i++)
                {
                    ChipDefinitionArray[i] = new ChipDefinition();
                }

                // validChipIdx advances only for valid files, which packs the array densely. For
                // files a (valid), b (invalid) and c (valid), a goes to slot 0 and c to slot 1.
                int validChipIdx = 0;
                for (int i = 0; i < iNumOfChips; i++)
                {
                    if (m_ValidChipDefinitionFileList[i].bValid)
                    {
                        // A single file that parses but lacks a required value aborts the whole
                        // load. The count drops to zero, so no chip can be selected until the next
                        // successful scan.
                        if (LoadChipDefinitionFile(m_ValidChipDefinitionFileList[i].FileName, validChipIdx++) == false)
                        {
                            // Report ERROR: Failed to load valid ChipDefinition file
                            string str = @"Failed to load " + m_ValidChipDefinitionFileList[i].FileName;
                            ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, str);
                            m_iNumOfChips = 0;
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the count so the static accessors throw until a later scan succeeds.
                m_iNumOfChips = 0;
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to load Chip Definition files in " + m_ChipDefinitionPath + ": " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when no scan has ever built the array, and an empty list when definitions
        /// exist but none matches, so callers must distinguish the two.
        /// </summary>
        public ArrayList GetCompatibleChipDefinitionsForNewChipRuns(VelnoRiaApplications ApplicationType)
        {
            ArrayList resultChipDefArrayList;

            // Check if we have got any valid Chip definitions
            if (ChipDefinitionArray == null)
            {
                return null;
            }

            // Return any chip definition that matches any of the application types
            resultChipDefArrayList = new ArrayList();
            for (int i = 0; i < ChipDefinitionArray.Length; i++)
            {
                // A chip matches when it shares at least one bit with the requested type and
                // UseForNewChipRun is true. A requested type of 4 matches a chip whose
                // ApplicationTypes is 6, because 4 & 6 = 4, but not one whose value is 3, because
                // 4 & 3 = 0.
                if (((ChipDefinitionArray[i].ApplicationTypes & (UInt32)ApplicationType) != 0) && ChipDefinitionArray[i].UseForNewChipRun)
                {
                    resultChipDefArrayList.Add(ChipDefinitionArray[i]);
                }
            }
            return resultChipDefArrayList;
        }


        /// <summary>
        /// Loads into slot iIdx of the shared array, which must be below the array length. The slot
        /// is passed by ref, so the loader can replace a null slot.
        /// </summary>
        public bool LoadChipDefinitionFile(string strFileName, int iIdx)
        {
            bool bRT = LoadChipDefinition(strFileName, ref ChipDefinitionArray[iIdx]);
            return bRT;
        }

        /// <summary>
        /// Fills chipDef from one definition file and creates the object when it is null. When a
        /// required value is missing or malformed, the method logs it and returns false at once,
        /// leaving chipDef holding whatever was read before. Optional values get defaults set in
        /// code.
        /// </summary>
        public static bool LoadChipDefinition(string strFileName, ref ChipDefinition chipDef)
        {
            // strTemp is the scratch buffer for many string attributes below. Each test of its
            // content must come before the next read that overwrites it.
            string strTemp = "";
            if (chipDef == null)
            {
                chipDef = new ChipDefinition();
            }

            // Load the CHIP definition file
            CXMLParser xmlHandler = new CXMLParser();
            // A file that fails to parse against the chip definition root returns false without
            // logging here.
            if (xmlHandler.ParseXMLFile(strFileName, XML_FILE_PATH.ChipDefinitionXmlRoot) == false)
            {
                return false;
            }
            // The header is taken straight after the parse and before any attribute, so it is set
            // on chipDef even when a later required value fails.
            chipDef.HeaderInfo = xmlHandler.ReadHeaderInfo();

            //
            // Chip
            //
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Family.ToString(), ref chipDef.Family) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.Family);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Type.ToString(), ref chipDef.Type) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.Type);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Version.ToString(), ref chipDef.Version) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.Version);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Description.ToString(), ref chipDef.Description) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.Description);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.ManufactureID.ToString(), ref chipDef.ManufactureID) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.ManufactureID);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.GUID.ToString(), ref chipDef.GUID) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.GUID);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.ApplicationTypes.ToString(), ref chipDef.ApplicationTypes) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.ApplicationTypes);
                return false;
            }

            // The mix method text stays in strTemp and is interpreted further down. The reads in
            // between store into their own fields, so strTemp still holds the text at that point.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Sample_Reagent_MixMethod.ToString(), ref strTemp) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.Sample_Reagent_MixMethod);
                return false;
            }

            // Unlike its neighbours, a missing layout ID is logged but does not stop the load.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.SampleReagentWellLayoutID.ToString(), ref chipDef.SampleReagentWellLayoutID) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.Chip + "->" + eChipDefinitionXmlAttributes.SampleReagentWellLayoutID);
            }

            // Optional:
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.ChipBlockTracking.ToString(), ref chipDef.ChipBlockTracking) == false)
            {
                // ChipBlockTracking and ExpirationDays are optional; when absent they become false
                // and 0.
                chipDef.ChipBlockTracking = false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.ExpirationDays.ToString(), ref chipDef.ExpirationDays) == false)
            {
                chipDef.ExpirationDays = 0;
            }


            // Exact, case-sensitive match against the enum names. Any other value, such as
            // postmixing in lower case or an empty string, fails the whole load.
            if (strTemp == ChipDefinition.eMixMethod.PostMixing.ToString())
            {
                chipDef.Sample_Reagent_MixMethod = ChipDefinition.eMixMethod.PostMixing;
            }
            else if (strTemp == ChipDefinition.eMixMethod.PreMixing.ToString())
            {
                chipDef.Sample_Reagent_MixMethod = ChipDefinition.eMixMethod.PreMixing;
            }
            else
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, "Failed to load Sample_Reagent_MixMethod.");
                return false;
            }

            // Optional:
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.UseForNewChipRun.ToString(), ref chipDef.UseForNewChipRun) == false)
            {
                // An absent UseForNewChipRun means the chip is offered for new runs; only an
                // explicit false hides it from GetCompatibleChipDefinitionsForNewChipRuns.
                chipDef.UseForNewChipRun = true;
            }

            // StripeInformation is optional as a whole. Each attribute that is present creates the
            // stripe object on first use, so stripeInformation stays null when none appears.
            // int.Parse throws FormatException on a non-numeric count, and only the caller's catch
            // handles that.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.NumberOfStripes.ToString(), ref strTemp))
            {
                if (chipDef.stripeInformation == null)
                    chipDef.stripeInformation = new ChipDefinition.StripeInformation();
                chipDef.stripeInformation.NumberOfStripes = int.Parse(strTemp);
            }
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.ImageRoi.ToString(), ref strTemp))
            {
                if (chipDef.stripeInformation == null)
                    chipDef.stripeInformation = new ChipDefinition.StripeInformation();
                // ParseRectangleValue returns Rectangle.Empty for any text it cannot parse, and no
                // error is logged here.
                chipDef.stripeInformation.ImageRoi = ParseRectangleValue(strTemp);
            }
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.StripeRois.ToString(), ref strTemp))
            {
                if (chipDef.stripeInformation == null)
                    chipDef.stripeInformation = new ChipDefinition.StripeInformation();
                chipDef.stripeInformation.StripeRois = ParseArrayOfRectangleValues(strTemp);
            }
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(),
                                             eChipDefinitionXmlAttributes.NumberOfUnitCellsPerStripe.ToString(),
                                             ref strTemp))
            {
                if (chipDef.stripeInformation == null)
                    chipDef.stripeInformation = new ChipDefinition.StripeInformation();
                // ParseIntValueArray makes the array length equal the number of ';'-separated
                // entries, so '4;4;6' gives three counts.
                chipDef.stripeInformation.NumberOfUnitCellsPerStripe = ParseIntValueArray(strTemp);
            }
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(),
                                             eChipDefinitionXmlAttributes.NumberOfSitesPerUnitCell.ToString(),
                                             ref strTemp))
            {
                if (chipDef.stripeInformation == null)
                    chipDef.stripeInformation = new ChipDefinition.StripeInformation();
                chipDef.stripeInformation.NumberOfSitesPerUnitCell = ParseIntValueArray(strTemp);
            }
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(),
                                             eChipDefinitionXmlAttributes.NumberOfFiducialsPerUnitCell.ToString(),
                                             ref strTemp))
            {
                if (chipDef.stripeInformation == null)
                    chipDef.stripeInformation = new ChipDefinition.StripeInformation();
                chipDef.stripeInformation.NumberOfFiducialsPerUnitCell = ParseIntValueArray(strTemp);
            }
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(),
                                             eChipDefinitionXmlAttributes.NumberOfFocusRegionsPerUnitCell.ToString(),
                                             ref strTemp))
            {
                if (chipDef.stripeInformation == null)
                    chipDef.stripeInformation = new ChipDefinition.StripeInformation();
                chipDef.stripeInformation.NumberOfFocusRegionsPerUnitCell = ParseIntValueArray(strTemp);
            }
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(),
                                             eChipDefinitionXmlAttributes.UnitCellSizes.ToString(),
                                             ref strTemp))
            {
                if (chipDef.stripeInformation == null)
                    chipDef.stripeInformation = new ChipDefinition.StripeInformation();
                // Each ';'-separated '(w,h)' pair becomes a Size, so '(100,50);(80,40)' gives
                // 100x50 and 80x40.
                chipDef.stripeInformation.UnitCellSizes = ParseArrayOfSizes(strTemp);
            }

            // Unit cell templates are read only when a positive NumberOfStripes was given.
            // UnitCellSizes and the other stripe arrays are not checked against that count.
            if (chipDef.stripeInformation != null &&
                chipDef.stripeInformation.NumberOfStripes > 0)
            {
                // One template slot per stripe, all null at first. A slot is created only when at
                // least one of its attributes exists, so slots for stripes without a
                // UnitCellTemplate element stay null.
                chipDef.stripeInformation.UnitCellTemplates = new ChipDefinition.UnitCellTemplate[chipDef.stripeInformation.NumberOfStripes];
                for (int i = 0; i < chipDef.stripeInformation.NumberOfStripes; ++i)
                {
                    // Element names are 1-based, so with NumberOfStripes = 2 the loop reads
                    // UnitCellTemplate1 and UnitCellTemplate2.
                    string unitCellTemplateString = eChipDefinitionXmlElements.UnitCellTemplate.ToString() + (i+1).ToString();
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.FiducialShape.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        // If the shape is not recognized, we'll default to the ellipse condition.
                        object parsedEnum = ParseShapeOrNull(strTemp);
                        // Enum.Parse also accepts numeric strings such as '42' that name no
                        // member. Enum.IsDefined is what restricts the result to real shapes, and
                        // anything else falls back to Ellipse for fiducials.
                        if (parsedEnum != null && Enum.IsDefined(typeof(ChipDefinition.ChamberShape), parsedEnum))
                            chipDef.stripeInformation.UnitCellTemplates[i].FiducialShape = (ChipDefinition.ChamberShape)parsedEnum;
                        else
                            chipDef.stripeInformation.UnitCellTemplates[i].FiducialShape = ChipDefinition.ChamberShape.Ellipse;
                    }
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.FiducialSize.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        // ParseSize returns a 0x0 size when the '(w,h)' text cannot be parsed.
                        chipDef.stripeInformation.UnitCellTemplates[i].FiducialSize = ParseSize(strTemp);
                    }
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.FiducialOffsetsPerUnitCell.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        // Offsets use the same '(x,y);(x,y)' format, and each pair that cannot be
                        // parsed becomes (0,0).
                        chipDef.stripeInformation.UnitCellTemplates[i].FiducialOffsetsPerUnitCell = ParseArrayOfPairIntValues(strTemp);
                    }
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.SiteShape.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        // If the shape is not recognized, we'll default to the rectangle condition.
                        object parsedEnum = ParseShapeOrNull(strTemp);
                        // Site shapes use the same filtered parse but fall back to Rectangle
                        // instead of Ellipse.
                        if (parsedEnum != null && Enum.IsDefined(typeof(ChipDefinition.ChamberShape), parsedEnum))
                            chipDef.stripeInformation.UnitCellTemplates[i].SiteShape = (ChipDefinition.ChamberShape)parsedEnum;
                        else
                            chipDef.stripeInformation.UnitCellTemplates[i].SiteShape = ChipDefinition.ChamberShape.Rectangle;
                    }
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.SiteSize.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        chipDef.stripeInformation.UnitCellTemplates[i].SiteSize = ParseSize(strTemp);
                    }
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.SiteOffsetsPerUnitCell.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        chipDef.stripeInformation.UnitCellTemplates[i].SiteOffsetsPerUnitCell = ParseArrayOfPairIntValues(strTemp);
                    }
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.FocusRegionShape.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        // If the shape is not recognized, we'll default to the rectangle condition.
                        object parsedEnum = ParseShapeOrNull(strTemp);
                        // Focus region shapes also fall back to Rectangle when the name is not a
                        // defined member.
                        if (parsedEnum != null && Enum.IsDefined(typeof(ChipDefinition.ChamberShape), parsedEnum))
                            chipDef.stripeInformation.UnitCellTemplates[i].FocusRegionShape = (ChipDefinition.ChamberShape)parsedEnum;
                        else
                            chipDef.stripeInformation.UnitCellTemplates[i].FocusRegionShape = ChipDefinition.ChamberShape.Rectangle;
                    }
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.FocusRegionSize.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        chipDef.stripeInformation.UnitCellTemplates[i].FocusRegionSize = ParseSize(strTemp);
                    }
                    if (xmlHandler.GetAttributeValue(unitCellTemplateString,
                                                     eChipDefinitionXmlAttributes.FocusRegionOffsetsPerUnitCell.ToString(),
                                                     ref strTemp))
                    {
                        if (chipDef.stripeInformation.UnitCellTemplates[i] == null)
                            chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
                        chipDef.stripeInformation.UnitCellTemplates[i].FocusRegionOffsetsPerUnitCell = ParseArrayOfPairIntValues(strTemp);
                    }
                }
            }


            //
            // Chip->Acquisition Settings ACQ_Param
            //
            bool bFocusOffset2 = false;
            // The presence of dPostFocusOffset alone decides the settings type; its value is read
            // further down into a double.
            strTemp = "";
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), 
                                             eChipDefinitionXmlAttributes.dPostFocusOffset.ToString(), 
                                             ref strTemp))
            {
                bFocusOffset2 = true;
            }

            if (bFocusOffset2)
            {
                // _AcquisitionSettings2 is created exactly when the post-focus offset exists, so
                // PostFocusOffset below is only assigned on this variant.
                chipDef.AcquisitionSettings = new ChipDefinition._AcquisitionSettings2();
            }
            else
            {
                chipDef.AcquisitionSettings = new ChipDefinition._AcquisitionSettings();
            }

            // The settings object created above must exist before these reads, since each one
            // passes one of its fields by ref.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.FocusOffset.ToString(), ref chipDef.AcquisitionSettings.FocusOffset) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.FocusOffset);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dContactOffset.ToString(), ref chipDef.AcquisitionSettings.dContactOffset) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.dContactOffset);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.CoarseFocusRange.ToString(), ref chipDef.AcquisitionSettings.CoarseFocusRange) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.CoarseFocusRange);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.CoarseFocusStepping.ToString(), ref chipDef.AcquisitionSettings.CoarseFocusStepping) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.CoarseFocusStepping);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.FineFocusRange.ToString(), ref chipDef.AcquisitionSettings.FineFocusRange) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.FineFocusRange);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.FineFocusStepping.ToString(), ref chipDef.AcquisitionSettings.FineFocusStepping) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.FineFocusStepping);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.bUseVacuum.ToString(), ref chipDef.AcquisitionSettings.bUseVacuum) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.bUseVacuum);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dDefaultTemperature.ToString(), ref chipDef.AcquisitionSettings.dDefaultTemperature) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.dDefaultTemperature);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dFocusWavelengthOffsetScaling.ToString(), ref chipDef.AcquisitionSettings.dFocusWavelengthOffsetScaling) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AcquisitionSettings + "->" + eChipDefinitionXmlAttributes.dFocusWavelengthOffsetScaling);
                return false;
            }

            // Read into a local first, because PostFocusOffset is assigned rather than passed by
            // ref, and only when the attribute exists.
            double dPostFocusOffsetTemp = 0;
            // Optional:
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dPostFocusOffset.ToString(), ref dPostFocusOffsetTemp))
            {
                chipDef.AcquisitionSettings.PostFocusOffset = dPostFocusOffsetTemp;
            }

            //
            // Chip->Analysis Settings ANA_Param
            //
            bool bGridFindingSensitivity = false;
            bool bGridFindingIntensityCompressionFactor = false;
            strTemp = "";
            // GridFindingSensitivity is probed as a string here only to choose the analysis
            // settings type; its integer value is read again further down.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), 
                                             eChipDefinitionXmlAttributes.GridFindingSensitivity.ToString(), 
                                             ref strTemp))
            {
                bGridFindingSensitivity = true;
            }

            // Either optional attribute selects _AnalysisSettings3. Because == binds tighter than
            // ||, the trailing == true applies only to the second call, which gives the same
            // result. The || skips the second read when WellIntensityCalculationMethod exists.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(),
                                             eChipDefinitionXmlAttributes.WellIntensityCalculationMethod.ToString(),
                                             ref strTemp) ||
                xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(),
                                             eChipDefinitionXmlAttributes.GridFindingIntensityCompressionFactor.ToString(),
                                             ref strTemp) ==
               true)
            {
                bGridFindingIntensityCompressionFactor = true;
            }

            // Precedence is _AnalysisSettings3, then _AnalysisSettings2, then the base type. A
            // file with both GridFindingSensitivity and a compression factor gets the third
            // variant.
            if (bGridFindingIntensityCompressionFactor)
            {
                chipDef.AnalysisSettings = new ChipDefinition._AnalysisSettings3();
            }
            else if (bGridFindingSensitivity)
            {
                chipDef.AnalysisSettings = new ChipDefinition._AnalysisSettings2();
            }
            else
            {
                chipDef.AnalysisSettings = new ChipDefinition._AnalysisSettings();
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.dBackgroundBoxSizeX.ToString(), ref chipDef.AnalysisSettings.dBackgroundBoxSizeX) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AnalysisSettings + "->" + eChipDefinitionXmlAttributes.dBackgroundBoxSizeX);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.dBackgroundBoxSizeY.ToString(), ref chipDef.AnalysisSettings.dBackgroundBoxSizeY) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AnalysisSettings + "->" + eChipDefinitionXmlAttributes.dBackgroundBoxSizeY);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.dChamberlOuterBorderInPixel.ToString(), ref chipDef.AnalysisSettings.dChamberlOuterBorderInPixel) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AnalysisSettings + "->" + eChipDefinitionXmlAttributes.dChamberlOuterBorderInPixel);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.dChamberInnerBorderInPixel.ToString(), ref chipDef.AnalysisSettings.dChamberInnerBorderInPixel) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AnalysisSettings + "->" + eChipDefinitionXmlAttributes.dChamberInnerBorderInPixel);
                return false;
            }

            // iValue is shared by the three optional reads. Each assignment happens only inside
            // its own successful read, so a value left over from an earlier read is never stored.
            int iValue = 0;
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.GridFindingSensitivity.ToString(), ref iValue))
            {
                chipDef.AnalysisSettings.GridFindingSensitivity = iValue;
            }           

            // The compression factor defaults to 1 when absent, and the calculation method below
            // defaults to 0.
            chipDef.AnalysisSettings.GridFindingIntensityCompressionFactor = 1;
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.GridFindingIntensityCompressionFactor.ToString(), ref iValue))
            {
                chipDef.AnalysisSettings.GridFindingIntensityCompressionFactor = iValue;
            }

            chipDef.AnalysisSettings.WellIntensityCalculationMethod = 0;
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.WellIntensityCalculationMethod.ToString(), ref iValue))
            {
                chipDef.AnalysisSettings.WellIntensityCalculationMethod = iValue;
            }

            //
            // Chip->Container
            //
            chipDef.sampleContainer = new SampleContainer();
            // A new sample container is built on each load with a fixed type. Only its format,
            // well count, indexing, column count and first inlet come from the file.
            chipDef.sampleContainer.ContainerType = eContainerType.FICC;        // constant value

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.ContainerFormat.ToString(), ref strTemp) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.SampleContainer + "->" + eChipDefinitionXmlAttributes.ContainerFormat);
                return false;
            }
            else
            {
                // string.Compare with two arguments is case-sensitive, so only SBS384, SBS384Mod,
                // SBS1536 or SBS96, spelled exactly like the enum names, are accepted.
                if (string.Compare(strTemp, eContainerFormat.SBS384.ToString()) == 0)
                {
                    chipDef.sampleContainer.ContainerFormat = eContainerFormat.SBS384;
                }
                else if (string.Compare(strTemp, eContainerFormat.SBS384Mod.ToString()) == 0)
                {
                    chipDef.sampleContainer.ContainerFormat = eContainerFormat.SBS384Mod;
                }
                else if (string.Compare(strTemp, eContainerFormat.SBS1536.ToString()) == 0)
                {
                    chipDef.sampleContainer.ContainerFormat = eContainerFormat.SBS1536;
                }
                else if (string.Compare(strTemp, eContainerFormat.SBS96.ToString()) == 0)
                {
                    chipDef.sampleContainer.ContainerFormat = eContainerFormat.SBS96;
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, "Failed to load sampleContainer.ContainerFormat.");
                    return false;
                }
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.NumberOfWells.ToString(), ref chipDef.sampleContainer.iNumberOfWells) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.SampleContainer + "->" + eChipDefinitionXmlAttributes.NumberOfWells);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.IndexingMethod.ToString(), ref strTemp) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.SampleContainer + "->" + eChipDefinitionXmlAttributes.IndexingMethod);
                return false;
            }
            else
            {
                // Only RowByRow and ColumnByColumn are accepted; any other indexing text fails the
                // load.
                if (string.Compare(strTemp, ContainerBase.eIndexedMethod.RowByRow.ToString()) == 0)
                {
                    chipDef.sampleContainer.IndexedMethod = ContainerBase.eIndexedMethod.RowByRow;
                }
                else if (string.Compare(strTemp, ContainerBase.eIndexedMethod.ColumnByColumn.ToString()) == 0)
                {
                    chipDef.sampleContainer.IndexedMethod = ContainerBase.eIndexedMethod.ColumnByColumn;
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, "Failed to load sampleContainer.IndexedMethod.");
                    return false;
                }
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.NumberOfColumns.ToString(), ref chipDef.sampleContainer.iNumberOfColumns) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.SampleContainer + "->" + eChipDefinitionXmlAttributes.NumberOfColumns);
                return false;
            }

            // Rows are derived only for RowByRow containers, by integer division. 384 wells over
            // 24 columns gives 16 rows, and 100 wells over 24 columns gives 4, dropping the
            // remainder. ColumnByColumn leaves the row count as the container set it.
            if (chipDef.sampleContainer.IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
            {
                // The zero check avoids a DivideByZeroException when NumberOfColumns is 0.
                if (chipDef.sampleContainer.iNumberOfColumns != 0)
                {
                    chipDef.sampleContainer.iNumberOfRows = chipDef.sampleContainer.iNumberOfWells / chipDef.sampleContainer.iNumberOfColumns;
                }
                // Else: iNumberOfRows is already set to 0 in sampleContainer.Init();
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.FirstInletLocation.ToString(), ref chipDef.sampleContainer.FirstInletLocation) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.SampleContainer + "->" + eChipDefinitionXmlAttributes.FirstInletLocation);
                return false;
            }

            // Must follow the FirstInletLocation read, since it parses the string just stored in
            // the container.
            chipDef.sampleContainer.ParseFirstInletLocationData();

            //
            // Chip->Reagent Container
            //
            chipDef.reagentContainer = new ReagentContainer();
            // The reagent container is built the same way as the sample container, from its own
            // attributes under ReagentContainer.
            chipDef.reagentContainer.ContainerType = eContainerType.FICC;       // constant value

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.ContainerFormat.ToString(), ref strTemp) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReagentContainer + "->" + eChipDefinitionXmlAttributes.ContainerFormat);
                return false;
            }
            else
            {
                if (string.Compare(strTemp, eContainerFormat.SBS384.ToString()) == 0)
                {
                    chipDef.reagentContainer.ContainerFormat = eContainerFormat.SBS384;
                }
                else if (string.Compare(strTemp, eContainerFormat.SBS384Mod.ToString()) == 0)
                {
                    chipDef.reagentContainer.ContainerFormat = eContainerFormat.SBS384Mod;
                }
                else if (string.Compare(strTemp, eContainerFormat.SBS1536.ToString()) == 0)
                {
                    chipDef.reagentContainer.ContainerFormat = eContainerFormat.SBS1536;
                }
                else if (string.Compare(strTemp, eContainerFormat.SBS96.ToString()) == 0)
                {
                    chipDef.reagentContainer.ContainerFormat = eContainerFormat.SBS96;
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, "Failed to load ReagentContainer.ContainerFormat.");
                    return false;
                }
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.NumberOfWells.ToString(), ref chipDef.reagentContainer.iNumberOfWells) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReagentContainer + "->" + eChipDefinitionXmlAttributes.NumberOfWells);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.IndexingMethod.ToString(), ref strTemp) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReagentContainer + "->" + eChipDefinitionXmlAttributes.IndexingMethod);
                return false;
            }
            else
            {
                if (string.Compare(strTemp, ContainerBase.eIndexedMethod.RowByRow.ToString()) == 0)
                {
                    chipDef.reagentContainer.IndexedMethod = ContainerBase.eIndexedMethod.RowByRow;
                }
                else if (string.Compare(strTemp, ContainerBase.eIndexedMethod.ColumnByColumn.ToString()) == 0)
                {
                    chipDef.reagentContainer.IndexedMethod = ContainerBase.eIndexedMethod.ColumnByColumn;
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, "Failed to load sampleContainer.IndexedMethod.");
                    return false;
                }
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.NumberOfColumns.ToString(), ref chipDef.reagentContainer.iNumberOfColumns) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReagentContainer + "->" + eChipDefinitionXmlAttributes.NumberOfColumns);
                return false;
            }

            if (chipDef.reagentContainer.IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
            {
                // Here the guard is > 0, so a negative column count also leaves the row count
                // unchanged. 96 wells over 12 columns gives 8 rows.
                if (chipDef.reagentContainer.iNumberOfColumns > 0)
                {
                    chipDef.reagentContainer.iNumberOfRows = chipDef.reagentContainer.iNumberOfWells / chipDef.reagentContainer.iNumberOfColumns;
                }
                // Else: iNumberOfRows is already set to 0 in sampleContainer.Init();
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.FirstInletLocation.ToString(), ref chipDef.reagentContainer.FirstInletLocation) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReagentContainer + "->" + eChipDefinitionXmlAttributes.FirstInletLocation);
                return false;
            }

            // Parses the reagent inlet string just read; the same ordering rule holds as for the
            // sample container.
            chipDef.reagentContainer.ParseFirstInletLocationData();

            //
            // Chip->Chamber Information
            //
            bool bChamberAnalysisDescription = false;
            strTemp = "";
            // An AnalysisDescription with a MatchingMethod selects ChamberInfoAD. This choice is
            // made before the chamber-type checks below, which may replace the object.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisDescription.ToString(), eChipDefinitionXmlAttributes.MatchingMethod.ToString(), ref strTemp))     // Optional
            {
                bChamberAnalysisDescription = true;
            }
            if (bChamberAnalysisDescription)
            {
                chipDef.CamberInformation = new ChipDefinition.ChamberInfoAD();
            }
            else
            {
                chipDef.CamberInformation = new ChipDefinition.ChamberInfo();
            }

            bool bDetectableChamberInformation = false;
            bool bUnicellAnalysis = false;
            bool bShapeCntAnalysis = false;
            strTemp = "";


            // Means 'either attribute exists'. When NumOfXDetectableChambersPerBlock is present,
            // the && stops after its test and the flag is set; the flag stays false only when both
            // are absent.
            if (!(xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfXDetectableChambersPerBlock.ToString(), ref strTemp) == false && xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfYDetectableChambersPerBlock.ToString(), ref strTemp) == false))    // Optional, if one of them is set, 0 detectable chamber means no indication for CMAP.
            {
                bDetectableChamberInformation = true;
            }

            // Set when UnicellAnalysis has X0 or ChamberInformation has ChamberMatchingScore or
            // Shape; any one of the three is enough.
            if (!(xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.UnicellAnalysis.ToString(), eChipDefinitionXmlAttributes.X0.ToString(), ref strTemp) == false && xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.ChamberMatchingScore.ToString(), ref strTemp) == false && xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Shape.ToString(), ref strTemp) == false))        // Optional, if one of them is set, unicell analysis is enabled for CMAP.
            {
                bUnicellAnalysis = true;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Shape.ToString(), ref strTemp) == true)      // true means element has this attribute
            {
                bShapeCntAnalysis = true;
            }

            // Precedence is ChamberInfo4 (Shape present), then ChamberInfo3, then ChamberInfo2,
            // and each replaces the object created above. All later chamber fields are written
            // into whichever object remains here, so this choice must come before any chamber
            // value is read.
            if (bShapeCntAnalysis)
            {
                chipDef.CamberInformation = new ChipDefinition.ChamberInfo4();
            }
            else if (bUnicellAnalysis)
            {
                chipDef.CamberInformation = new ChipDefinition.ChamberInfo3();
            }
            else if (bDetectableChamberInformation)
            {
                chipDef.CamberInformation = new ChipDefinition.ChamberInfo2();
            }
            // Else, we use the default 'ChamberInfo' for base Digital PCR

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfXBlocks.ToString(), ref chipDef.CamberInformation.NumOfBlocks.X) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.NumOfXBlocks);
                return false;
            }

            // Both block counts are required, because their product below sets how many Block
            // elements are read.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfYBlocks.ToString(), ref chipDef.CamberInformation.NumOfBlocks.Y) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.NumOfYBlocks);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Inter_Block_SpacingX.ToString(), ref chipDef.CamberInformation.Inter_Block_Spacing.dX) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.Inter_Block_SpacingX);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Inter_Block_SpacingY.ToString(), ref chipDef.CamberInformation.Inter_Block_Spacing.dY) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.Inter_Block_SpacingY);
                return false;
            }

            // Chambers per block must be read before the optional detectable chamber reads, which
            // size their position arrays from these values.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfXChambersPerBlock.ToString(), ref chipDef.CamberInformation.NumOfChambersPerBlock.X) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.NumOfXChambersPerBlock);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfYChambersPerBlock.ToString(), ref chipDef.CamberInformation.NumOfChambersPerBlock.Y) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.NumOfYChambersPerBlock);
                return false;
            }


            // Spacings and chamber sizes are stored as dX/dY pairs, and all four values are
            // required.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingX.ToString(), ref chipDef.CamberInformation.Intra_Block_ChamberSpacing.dX) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingX);
                return false;
            }


            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingY.ToString(), ref chipDef.CamberInformation.Intra_Block_ChamberSpacing.dY) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingY);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.ChamberSizeX.ToString(), ref chipDef.CamberInformation.ChamberSize.dX) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.ChamberSizeX);
                return false;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.ChamberSizeY.ToString(), ref chipDef.CamberInformation.ChamberSize.dY) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ChamberInformation + "->" + eChipDefinitionXmlAttributes.ChamberSizeY);
                return false;
            }

            int iValueTemp = 0;
            // When NumOfXDetectableChambersPerBlock exists, its value is stored and the position
            // array is sized to the full chambers-per-block count in X, not to the detectable
            // count.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfXDetectableChambersPerBlock.ToString(), ref iValueTemp))      // Optional
            {
                chipDef.CamberInformation.NumOfXDetectableChambersPerBlock = iValueTemp;
                chipDef.CamberInformation.PositionsOfXChambersPerBlock = new int[chipDef.CamberInformation.NumOfChambersPerBlock.X];
            }
            // The position list must have exactly NumOfChambersPerBlock.X comma-separated entries.
            // With 4 chambers in X, '5,6,7,8' is accepted and '5,6' fails the load.
            // Convert.ToInt32 throws FormatException on a non-numeric entry.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.PositionOfXChambersPerBlock.ToString(), ref strTemp))      // Optional
            {
                string[] strValues = strTemp.Split(',');
                if (strValues.Length != chipDef.CamberInformation.NumOfChambersPerBlock.X)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition X Detectable Chamber Information");
                    return false;
                }

                for (int i = 0; i < strValues.Length; i++)
                {
                    chipDef.CamberInformation.PositionsOfXChambersPerBlock[i] = Convert.ToInt32(strValues[i]);
                }
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfYDetectableChambersPerBlock.ToString(), ref iValueTemp))      // Optional
            {
                chipDef.CamberInformation.NumOfYDetectableChambersPerBlock = iValueTemp;
                // The Y positions follow the same rules, measured against NumOfChambersPerBlock.Y.
                chipDef.CamberInformation.PositionsOfYChambersPerBlock = new int[chipDef.CamberInformation.NumOfChambersPerBlock.Y];
            }
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.PositionOfYChambersPerBlock.ToString(), ref strTemp))      // Optional
            {
                string[] strValues = strTemp.Split(',');
                if (strValues.Length != chipDef.CamberInformation.NumOfChambersPerBlock.Y)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Y Detectable Chamber Information");
                    return false;
                }

                for (int i = 0; i < strValues.Length; i++)
                {
                    chipDef.CamberInformation.PositionsOfYChambersPerBlock[i] = Convert.ToInt32(strValues[i]);
                }
            }

            // dValue is reused for the matching score and the unicell origin, and each value is
            // stored only after its own read succeeds.
            double dValue = 0;
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.ChamberMatchingScore.ToString(), ref dValue))       // Optional
            {
                chipDef.CamberInformation.ChamberMatchingScore = dValue;
            }


            // The UnicellAnalysis object is created only when X0 exists, and its origin is stored
            // as float, so 20.5 becomes 20.5f.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.UnicellAnalysis.ToString(), eChipDefinitionXmlAttributes.X0.ToString(), ref dValue))       // Optional
            {
                chipDef.CamberInformation.UCAnalysis = new ChipDefinition.UnicellAnalysis();
                chipDef.CamberInformation.UCAnalysis.org.X = (float)dValue;
            }

            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.UnicellAnalysis.ToString(), eChipDefinitionXmlAttributes.Y0.ToString(), ref dValue))       // Optional
            {
                chipDef.CamberInformation.UCAnalysis.org.Y = (float)dValue;
            }

            string strValue = null;
            // Only the exact text 'CountingAnalysis;Whole' configures an analysis; any other value
            // is ignored without logging.
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.UnicellAnalysis.ToString(), eChipDefinitionXmlAttributes.Analysis.ToString(), ref strValue))       // Optional
            {
                string[] strValues = strValue.Split(';');
                if ((strValues.Length == 2) && (strValues[0] == "CountingAnalysis") && (strValues[1] == "Whole"))
                {
                    chipDef.CamberInformation.UCAnalysis.analysis = new ChipDefinition.CountingAnalysis();
                    chipDef.CamberInformation.UCAnalysis.analysis.RegionType = ChipDefinition.UniCellRegion.Whole;
                }
            }
            // Optional:
            if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Shape.ToString(), ref strValue))          // Optional
            {
                // Rectangle is set first and replaced only on an exact, case-sensitive name match,
                // so an unknown or differently cased shape name ends up as Rectangle.
                chipDef.CamberInformation.Shape = ChipDefinition.ChamberShape.Rectangle;
                if (strValue == ChipDefinition.ChamberShape.Ellipse.ToString())
                {
                    chipDef.CamberInformation.Shape = ChipDefinition.ChamberShape.Ellipse;
                }
                else if (strValue == ChipDefinition.ChamberShape.InnerEllipse.ToString())
                {
                    chipDef.CamberInformation.Shape = ChipDefinition.ChamberShape.InnerEllipse;
                }
                else if (strValue == ChipDefinition.ChamberShape.InnerCircle.ToString())
                {
                    chipDef.CamberInformation.Shape = ChipDefinition.ChamberShape.InnerCircle;
                }
                else if (strValue == ChipDefinition.ChamberShape.HalfOnLong.ToString())
                {
                    chipDef.CamberInformation.Shape = ChipDefinition.ChamberShape.HalfOnLong;
                }
                else if (strValue == ChipDefinition.ChamberShape.ThirdOnLong.ToString())
                {
                    chipDef.CamberInformation.Shape = ChipDefinition.ChamberShape.ThirdOnLong;
                }
                else if (strValue == ChipDefinition.ChamberShape.HalfOnShort.ToString())
                {
                    chipDef.CamberInformation.Shape = ChipDefinition.ChamberShape.HalfOnShort;
                }
                else if (strValue == ChipDefinition.ChamberShape.ThirdOnShort.ToString())
                {
                    chipDef.CamberInformation.Shape = ChipDefinition.ChamberShape.ThirdOnShort;
                }
            }


            // The total block count is X times Y, so with 2 blocks in X and 3 in Y the loop
            // expects Block1 through Block6. Every block requires its indices, both mapping
            // methods and both mapping value lists.
            int NumOfBlocks = (chipDef.CamberInformation.NumOfBlocks.X * chipDef.CamberInformation.NumOfBlocks.Y);
            chipDef.CamberInformation.BlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[NumOfBlocks];
            for (int i = 0; i < NumOfBlocks; i++)
            {
                string str = eChipDefinitionXmlElements.Block.ToString() + (i + 1).ToString();
                // BlockXIndex and BlockYIndex are stored as given; the code does not check them
                // against the block counts or for duplicates.
                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.BlockXIndex.ToString(), ref chipDef.CamberInformation.BlockInfoArray[i].BlockXIndex) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + str + "->" + eChipDefinitionXmlAttributes.BlockXIndex);
                    return false;
                }

                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.BlockYIndex.ToString(), ref chipDef.CamberInformation.BlockInfoArray[i].BlockYIndex) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + str + "->" + eChipDefinitionXmlAttributes.BlockYIndex);
                    return false;
                }

                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.SampleToChamberMappingMethod.ToString(), ref strTemp) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + str + "->" + eChipDefinitionXmlAttributes.SampleToChamberMappingMethod);
                    return false;
                }
                else
                {
                    // Mapping method names are matched case-sensitively against MatrixColumn,
                    // MatrixRow and Single; anything else fails the load.
                    if (string.Compare(strTemp, ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn.ToString()) == 0)
                    {
                        chipDef.CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
                    }
                    else if (string.Compare(strTemp, ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow.ToString()) == 0)
                    {
                        chipDef.CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
                    }
                    else if (string.Compare(strTemp, ChipDefinition.ChamberInfo.eMappingMethod.Single.ToString()) == 0)
                    {
                        chipDef.CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.Single;
                    }
                    else
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, "Failed to load CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod.");
                        return false;
                    }
                }

                string strText = null;
                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.SampleToChamberMapping.ToString(), ref strText))
                {
                    // The helper fills the block's mapping array and returns the value count,
                    // which is checked against the method. Single needs exactly 1 value,
                    // MatrixColumn at least NumOfChambersPerBlock.X, and MatrixRow at least
                    // NumOfChambersPerBlock.Y. With 8 chambers in X, a MatrixColumn mapping of 6
                    // values is rejected while 10 values pass.
                    int iNumValues = Utilities.ParseCommaDelimitedStringToIntArray(strText, ref chipDef.CamberInformation.BlockInfoArray[i].SampeToChamberMapping);
                    // && binds tighter than ||, so the condition is three method-and-count pairs
                    // joined by or.
                    if ((chipDef.CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single) && (iNumValues != 1) ||
                        (chipDef.CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn) && (iNumValues < chipDef.CamberInformation.NumOfChambersPerBlock.X) ||
                        (chipDef.CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow) && (iNumValues < chipDef.CamberInformation.NumOfChambersPerBlock.Y))
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + str + "->" + eChipDefinitionXmlAttributes.SampleToChamberMapping);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + str + "->" + eChipDefinitionXmlAttributes.SampleToChamberMapping);
                    return false;
                }

                // The reagent mapping method uses the same three names and the same exact matching
                // as the sample mapping method.
                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.ReagentToChamberMappingMethod.ToString(), ref strTemp) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + str + "->" + eChipDefinitionXmlAttributes.ReagentToChamberMappingMethod);
                    return false;
                }
                else
                {
                    if (string.Compare(strTemp, ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn.ToString()) == 0)
                    {
                        chipDef.CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
                    }
                    else if (string.Compare(strTemp, ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow.ToString()) == 0)
                    {
                        chipDef.CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
                    }
                    else if (string.Compare(strTemp, ChipDefinition.ChamberInfo.eMappingMethod.Single.ToString()) == 0)
                    {
                        chipDef.CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.Single;
                    }
                    else
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_NotFound_CHIPDEFINITION, "Failed to load CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod.");
                        return false;
                    }
                }

                strText = null;
                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.ReagentToChamberMapping.ToString(), ref strText))
                {
                    // The reagent mapping passes through the same count rules as the sample
                    // mapping.
                    int iNumValues = Utilities.ParseCommaDelimitedStringToIntArray(strText, ref chipDef.CamberInformation.BlockInfoArray[i].ReagentToChamberMapping);
                    if ((chipDef.CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single) && (iNumValues != 1) ||
                        (chipDef.CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn) && (iNumValues < chipDef.CamberInformation.NumOfChambersPerBlock.X) ||
                        (chipDef.CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow) && (iNumValues < chipDef.CamberInformation.NumOfChambersPerBlock.Y))
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + str + "->" + eChipDefinitionXmlAttributes.ReagentToChamberMapping);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + str + "->" + eChipDefinitionXmlAttributes.ReagentToChamberMapping);
                    return false;
                }

                // Optional attribute
                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.BlockTitle.ToString(), ref chipDef.CamberInformation.BlockInfoArray[i].BlockTitle) == false)
                {
                    // Missing titles and a missing BlockChipDef become empty strings instead of
                    // staying null.
                    chipDef.CamberInformation.BlockInfoArray[i].BlockTitle = "";
                }

                // Optional attribute
                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.AbreviatedTitle.ToString(), ref chipDef.CamberInformation.BlockInfoArray[i].AbreviatedTitle) == false)
                {
                    chipDef.CamberInformation.BlockInfoArray[i].AbreviatedTitle = "";
                }

                // Optional attribute
                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.BlockColor.ToString(), ref strTemp) == true)
                {
                    // The first three comma-separated values are red, green and blue, as in
                    // '255,100,200'. Color.FromArgb with three arguments sets alpha to 255 and
                    // throws ArgumentException for a component outside 0 to 255. A missing
                    // BlockColor leaves the field as it was.
                    string[] strValues = strTemp.Split(',');
                    chipDef.CamberInformation.BlockInfoArray[i].BlockColor = Color.FromArgb(Convert.ToInt32(strValues[0]),
                                                                                            Convert.ToInt32(strValues[1]),
                                                                                            Convert.ToInt32(strValues[2]));
                }

                // Optional attribute
                if (xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.BlockChipDef.ToString(), ref chipDef.CamberInformation.BlockInfoArray[i].BlockChipDef) == false)
                {
                    chipDef.CamberInformation.BlockInfoArray[i].BlockChipDef = "";
                }
                xmlHandler.GetAttributeValue(str, eChipDefinitionXmlAttributes.BlockCenter.ToString(), ref strTemp);
            }


            // Optional
            if (bChamberAnalysisDescription)
            {
                // Reached only when a MatchingMethod was found. The chamber information is viewed
                // as ChamberInfoAD so that its AnalysisDescription can be filled, and every value
                // inside this block is required.
                ChipDefinition.ChamberInfoAD cd = chipDef.CamberInformation as ChipDefinition.ChamberInfoAD;

                // AnalysisDescription
                cd.AnalysisDescription = new ChipDefinition.ChamberAnalysisDescription();

                // Matching method (only ObservedRectangles is supported)
                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisDescription.ToString(), eChipDefinitionXmlAttributes.MatchingMethod.ToString(), ref strTemp))
                {
                    try
                    {
                        // Enum.Parse is case-sensitive here and throws for an unknown name; the
                        // exception is caught and reported as a read failure.
                        cd.AnalysisDescription.MatchingMethod = ((ChipDefinition.ChamberAnalysisDescription.eMatchingMethod)(Enum.Parse(typeof(ChipDefinition.ChamberAnalysisDescription.eMatchingMethod), strTemp)));
                    }
                    catch (Exception)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AnalysisDescription + "->" + eChipDefinitionXmlAttributes.MatchingMethod);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AnalysisDescription + "->" + eChipDefinitionXmlAttributes.MatchingMethod);
                    return false;
                }

                // A name that parses is still rejected unless it is ObservedRectangles.
                if (cd.AnalysisDescription.MatchingMethod != ChipDefinition.ChamberAnalysisDescription.eMatchingMethod.ObservedRectangles)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Method is not supported: " + eChipDefinitionXmlAttributes.MatchingMethod);
                    return false;
                }

                // Matching Coordinates (defined in MICRONS at native magnification)
                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.AnalysisDescription.ToString(), eChipDefinitionXmlAttributes.MatchingCoordinates.ToString(), ref strTemp))
                {
                    bool bOK = false;
                    string[] matches = strTemp.Split(';');
                    bOK = true;
                    try
                    {
                        cd.AnalysisDescription.MatchingCoordinates = new ArrayList();

                        // An entry with too few fields throws IndexOutOfRangeException, and a bad
                        // number throws FormatException. Both land in the catch and fail the load.
                        for (int i = 0; i < matches.Length; i++)
                        {
                            string[] matchvals = matches[i].Split(',');
                            ChipDefinition.ChamberAnalysisDescription.MatchLine matchline = new ChipDefinition.ChamberAnalysisDescription.MatchLine();
                            matchline.StartPos = new PointF(float.Parse(matchvals[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(matchvals[1], System.Globalization.CultureInfo.InvariantCulture));
                            matchline.EndPos = new PointF(float.Parse(matchvals[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(matchvals[3], System.Globalization.CultureInfo.InvariantCulture));
                            matchline.GradientDirections = byte.Parse(matchvals[4], System.Globalization.CultureInfo.InvariantCulture);
                            matchline.LineThickness = float.Parse(matchvals[5], System.Globalization.CultureInfo.InvariantCulture);

                            cd.AnalysisDescription.MatchingCoordinates.Add(matchline);
                        }
                    }
                    catch (Exception)
                    {
                        bOK = false;
                    }
                    if (!bOK)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AnalysisDescription + "->" + eChipDefinitionXmlAttributes.MatchingCoordinates);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.AnalysisDescription + "->" + eChipDefinitionXmlAttributes.MatchingCoordinates);
                    return false;
                }

                // passive reference CalculationRegions

                int n = 0;
                // n is reused for the passive reference, reporter and background region counts.
                // Each region array is sized and filled with new objects before its coordinates
                // are read.
                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(), eChipDefinitionXmlAttributes.PR_NumberOfRegions.ToString(), ref n))
                {
                    cd.AnalysisDescription.PassiveReferenceRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[n];

                    for (int i = 0; i < n; i++)
                    {
                        cd.AnalysisDescription.PassiveReferenceRegions[i] = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.PassiveReferenceCalculationRegion + "->" + eChipDefinitionXmlAttributes.PR_NumberOfRegions);
                    return false;
                }

                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(), eChipDefinitionXmlAttributes.PR_RegionCoordinates.ToString(), ref strTemp))
                {
                    bool bOK = false;
                    string[] fiducials = strTemp.Split(';');
                    // The number of ';'-separated groups must equal the declared region count, and
                    // each group must hold an even number of values forming x,y pairs. With n = 2,
                    // '0,0,10,0,10,10;20,20,30,30' gives one region of three points and one of two
                    // points.
                    if (fiducials.Length == n)
                    {
                        bOK = true;
                        try
                        {
                            for (int i = 0; i < n; i++)
                            {
                                string[] coords = fiducials[i].Split(',');

                                // An odd value count clears bOK but the loop keeps going; the
                                // check after the try then fails the load.
                                if (coords.Length % 2 == 0)
                                {
                                    cd.AnalysisDescription.PassiveReferenceRegions[i].Positions = new System.Drawing.PointF[coords.Length / 2];

                                    for (int iCoord = 0; iCoord < coords.Length / 2; iCoord++)
                                    {
                                        System.Drawing.PointF position = new System.Drawing.PointF(float.Parse(coords[iCoord * 2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(coords[iCoord * 2 + 1], System.Globalization.CultureInfo.InvariantCulture));
                                        cd.AnalysisDescription.PassiveReferenceRegions[i].Positions[iCoord] = position;
                                    }
                                }
                                else
                                {
                                    bOK = false;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            bOK = false;
                        }
                    }
                    if (!bOK)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.PassiveReferenceCalculationRegion + "->" + eChipDefinitionXmlAttributes.PR_RegionCoordinates);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.PassiveReferenceCalculationRegion + "->" + eChipDefinitionXmlAttributes.PR_RegionCoordinates);
                    return false;
                }

                // Exactly two values, applied as the same X and Y searching range to every passive
                // reference region, so '5,3' sets each region's range to 5 by 3.
                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(), eChipDefinitionXmlAttributes.PR_SearchingRange.ToString(), ref strTemp))
                {
                    bool bOK = false;
                    string[] values = strTemp.Split(',');
                    if (values.Length == 2)
                    {
                        bOK = true;

                        try
                        {
                            for (int i = 0; i < cd.AnalysisDescription.PassiveReferenceRegions.Length; i++)
                            {
                                cd.AnalysisDescription.PassiveReferenceRegions[i].SearchingRange.X = float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture);
                                cd.AnalysisDescription.PassiveReferenceRegions[i].SearchingRange.Y = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception)
                        {
                            bOK = false;
                        }
                    }
                    if (!bOK)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.PassiveReferenceCalculationRegion + "->" + eChipDefinitionXmlAttributes.PR_SearchingRange);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.PassiveReferenceCalculationRegion + "->" + eChipDefinitionXmlAttributes.PR_SearchingRange);
                    return false;
                }

                // reporter CalculationRegions
                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString(), ref n))
                {
                    cd.AnalysisDescription.ReporterRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[n];

                    for (int i = 0; i < n; i++)
                    {
                        cd.AnalysisDescription.ReporterRegions[i] = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReporterCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_NumberOfRegions);
                    return false;
                }

                // Reporter regions follow the same group count and even-pair rules, under the P_
                // attribute names.
                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString(), ref strTemp))
                {
                    bool bOK = false;
                    string[] fiducials = strTemp.Split(';');
                    if (fiducials.Length == n)
                    {
                        bOK = true;
                        try
                        {
                            for (int i = 0; i < n; i++)
                            {
                                string[] coords = fiducials[i].Split(',');

                                if (coords.Length % 2 == 0)
                                {
                                    cd.AnalysisDescription.ReporterRegions[i].Positions = new System.Drawing.PointF[coords.Length / 2];

                                    for (int iCoord = 0; iCoord < coords.Length / 2; iCoord++)
                                    {
                                        System.Drawing.PointF position = new System.Drawing.PointF(float.Parse(coords[iCoord * 2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(coords[iCoord * 2 + 1], System.Globalization.CultureInfo.InvariantCulture));
                                        cd.AnalysisDescription.ReporterRegions[i].Positions[iCoord] = position;
                                    }
                                }
                                else
                                {
                                    bOK = false;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            bOK = false;
                        }
                    }
                    if (!bOK)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReporterCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_RegionCoordinates);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReporterCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_RegionCoordinates);
                    return false;
                }

                // One searching range is shared by all reporter regions, as with the passive
                // reference regions.
                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_SearchingRange.ToString(), ref strTemp))
                {
                    bool bOK = false;
                    string[] values = strTemp.Split(',');
                    if (values.Length == 2)
                    {
                        bOK = true;

                        try
                        {
                            for (int i = 0; i < cd.AnalysisDescription.ReporterRegions.Length; i++)
                            {
                                cd.AnalysisDescription.ReporterRegions[i].SearchingRange.X = float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture);
                                cd.AnalysisDescription.ReporterRegions[i].SearchingRange.Y = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception)
                        {
                            bOK = false;
                        }
                    }
                    if (!bOK)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReporterCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_SearchingRange);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.ReporterCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_SearchingRange);
                    return false;
                }

                // background for probe analyses to follow
                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString(), ref n))
                {
                    cd.AnalysisDescription.BackgroundRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[n];

                    for (int i = 0; i < n; i++)
                    {
                        cd.AnalysisDescription.BackgroundRegions[i] = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.BackgroundCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_NumberOfRegions);
                    return false;
                }

                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString(), ref strTemp))
                {
                    bool bOK = false;
                    string[] fiducials = strTemp.Split(';');
                    if (fiducials.Length == n)
                    {
                        bOK = true;
                        try
                        {
                            for (int i = 0; i < n; i++)
                            {
                                string[] coords = fiducials[i].Split(',');

                                if (coords.Length % 2 == 0)
                                {
                                    cd.AnalysisDescription.BackgroundRegions[i].Positions = new System.Drawing.PointF[coords.Length / 2];

                                    for (int iCoord = 0; iCoord < coords.Length / 2; iCoord++)
                                    {
                                        System.Drawing.PointF position = new System.Drawing.PointF(float.Parse(coords[iCoord * 2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(coords[iCoord * 2 + 1], System.Globalization.CultureInfo.InvariantCulture));
                                        cd.AnalysisDescription.BackgroundRegions[i].Positions[iCoord] = position;
                                    }
                                }
                                else
                                {
                                    bOK = false;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            bOK = false;
                        }
                    }
                    if (!bOK)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.BackgroundCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_RegionCoordinates);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.BackgroundCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_RegionCoordinates);
                    return false;
                }

                if (xmlHandler.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_SearchingRange.ToString(), ref strTemp))
                {
                    bool bOK = false;
                    string[] values = strTemp.Split(',');
                    if (values.Length == 2)
                    {
                        bOK = true;

                        try
                        {
                            for (int i = 0; i < cd.AnalysisDescription.BackgroundRegions.Length; i++)
                            {
                                cd.AnalysisDescription.BackgroundRegions[i].SearchingRange.X = float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture);
                                cd.AnalysisDescription.BackgroundRegions[i].SearchingRange.Y = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception)
                        {
                            bOK = false;
                        }
                    }
                    if (!bOK)
                    {
                        ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.BackgroundCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_SearchingRange);
                        return false;
                    }
                }
                else
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.Chip_Incorrect_CHIPDEFINITION, "Failed to read Chip Definition Attribute: " + eChipDefinitionXmlElements.BackgroundCalculationRegion + "->" + eChipDefinitionXmlAttributes.P_SearchingRange);
                    return false;
                }
            }

            // Reached only after every required value in every section was read and accepted.
            return true;
        }

        // Parse string like "(XX,XX)"
        private static Point ParsePairIntValues(string inputString)
        {
            // Uses the first '(' and the first ')' in the string and ignores anything outside
            // them. For '(12,34)' the braces are at 0 and 6, giving length 6 - 0 + 1 - 2 = 5 and
            // the substring '12,34'.
            int indexOfOpenBrace = inputString.IndexOf('(');
            if (indexOfOpenBrace < 0)
            {
                return Point.Empty;
            }
            int indexOfCloseBrace = inputString.IndexOf(')');
            if (indexOfCloseBrace < 0)
            {
                return Point.Empty;
            }

            int lengthOfValues = indexOfCloseBrace - indexOfOpenBrace + 1 - 2 /* minus two braces */;
            // Also catches a ')' that comes before the '(', which gives a zero or negative length.
            if (lengthOfValues < 1)
            {
                return Point.Empty;
            }

            string valuesSubString = inputString.Substring(indexOfOpenBrace + 1, lengthOfValues);
            if (String.IsNullOrEmpty(valuesSubString))
            {
                return Point.Empty;
            }

            // Exactly two comma fields are required, so '(1,2,3)' returns Point.Empty.
            string[] values = valuesSubString.Split(',');
            if (values.Length != 2)
            {
                return Point.Empty;
            }

            int valueX, valueY;
            // Int32.TryParse with default styles allows surrounding spaces, so '( 12 , 34 )'
            // parses to (12,34). Every failure returns Point.Empty, which callers cannot tell
            // apart from a real '(0,0)'.
            if (!Int32.TryParse(values[0], out valueX))
            {
                return Point.Empty;
            }
            if (!Int32.TryParse(values[1], out valueY))
            {
                return Point.Empty;
            }
            return new Point(valueX, valueY);
        }

        // Parse a shape name; returns null if it is not recognized
        private static object ParseShapeOrNull(string value)
        {
            try
            {
                // Returns the boxed enum value so the caller can test it with Enum.IsDefined.
                // Numeric strings parse even when they name no member.
                return Enum.Parse(typeof(ChipDefinition.ChamberShape), value);
            }
            catch (ArgumentException)
            {
                // ArgumentException also covers ArgumentNullException, so a null name returns
                // null, as an empty or unknown name does.
                return null;
            }
            catch (OverflowException)
            {
                // Raised for a numeric string outside the range of the enum's underlying type.
                return null;
            }
        }

        // Parse string like "(XX,XX)"
        private static Size ParseSize(string inputString)
        {
            // Width and height come from X and Y, so text that cannot be parsed gives a 0x0 size.
            Point point = ParsePairIntValues(inputString);
            return new Size(point.X, point.Y);
        }

        // Parse string like "(XX,XX);(XX,XX);(XX,XX); ... " to an array
        private static Point[] ParseArrayOfPairIntValues(string inputString)
        {
            // Every ';' starts a new entry, so a trailing separator adds an entry: '(1,2);(3,4);'
            // gives three points, the last one (0,0).
            string[] strValues = inputString.Split(';');
            int numOfValues = strValues.Length;
            if (numOfValues < 1)
            {
                return null;
            }

            Point[] valuesArray = new Point[numOfValues];
            for (int i = 0; i < numOfValues; i++)
            {
                string subString = strValues[i];
                valuesArray[i] = ParsePairIntValues(subString);
            }

            return valuesArray;
        }

        // Parse string like "(XX,XX);(XX,XX);(XX,XX); ... " to an array
        private static Size[] ParseArrayOfSizes(string inputString)
        {
            // Splits the same way as the point array, then each point's X and Y become width and
            // height, so '(10,20);(30,40)' gives sizes 10x20 and 30x40.
            Point[] points = ParseArrayOfPairIntValues(inputString);
            Size[] sizes = new Size[points.Length];
            for (int i = 0; i < points.Length; ++i)
            {
                sizes[i].Width = points[i].X;
                sizes[i].Height = points[i].Y;
            }
            return sizes;
        }

        // Parse string like "(XX,XX,XX,XX)"
        private static Rectangle ParseRectangleValue(string inputString)
        {
            // Same brace rules as ParsePairIntValues, but the four values are left, top, right and
            // bottom.
            int indexOfOpenBrace = inputString.IndexOf('(');
            if (indexOfOpenBrace < 0)
            {
                return Rectangle.Empty;
            }
            int indexOfCloseBrace = inputString.IndexOf(')');
            if (indexOfCloseBrace < 0)
            {
                return Rectangle.Empty;
            }

            int lengthOfValues = indexOfCloseBrace - indexOfOpenBrace + 1 - 2 /* minus two braces */;
            // A coarse minimum. The four-field check below does the real validation, since four
            // numbers need at least seven characters, as in '1,2,3,4'.
            if (lengthOfValues < 3)
            {
                return Rectangle.Empty;
            }

            string valuesSubString = inputString.Substring(indexOfOpenBrace + 1, lengthOfValues);
            if (String.IsNullOrEmpty(valuesSubString))
            {
                return Rectangle.Empty;
            }

            string[] values = valuesSubString.Split(',');
            if (values.Length != 4)
            {
                return Rectangle.Empty;
            }

            int valueLeft, valueTop, valueRight, valueBottom;
            if (!Int32.TryParse(values[0], out valueLeft))
            {
                return Rectangle.Empty;
            }
            if (!Int32.TryParse(values[1], out valueTop))
            {
                return Rectangle.Empty;
            }
            if (!Int32.TryParse(values[2], out valueRight))
            {
                return Rectangle.Empty;
            }
            if (!Int32.TryParse(values[3], out valueBottom))
            {
                return Rectangle.Empty;
            }
            // FromLTRB computes width and height from the edges, so '(10,20,110,220)' gives X 10,
            // Y 20, width 100 and height 200. A right edge left of the left edge gives a negative
            // width.
            return Rectangle.FromLTRB(valueLeft, valueTop, valueRight, valueBottom);
        }

        // Parse string like "(XX,XX,XX,XX);(XX,XX,XX,XX);(XX,XX,XX,XX): ... " to an array
        private static Rectangle[] ParseArrayOfRectangleValues(string inputString)
        {
            // Each ';'-separated entry is parsed on its own. An entry that fails becomes
            // Rectangle.Empty without shortening the array, so entry i of the result always comes
            // from entry i of the text.
            string[] strValues = inputString.Split(';');
            int numOfValues = strValues.Length;
            if (numOfValues < 1)
            {
                return null;
            }

            Rectangle[] valuesArray = new Rectangle[numOfValues];
            for (int i = 0; i < numOfValues; i++)
            {
                string subString = strValues[i];
                valuesArray[i] = ParseRectangleValue(subString);
            }

            return valuesArray;
        }

        /// <summary>
        /// Parse string like "9;10;11;12;-2"
        /// Invalid input values are replaced with the Minimum int value in the array (Int32.MinValue).
        /// </summary>
        /// <param name="inputString">the semicolon-separated list of integers.</param>
        private static int[] ParseIntValueArray(string inputString)
        {
            // For '9;10;x;12' the result has four entries, the third being Int32.MinValue. The
            // array length always equals the number of ';'-separated parts, including an empty
            // trailing part.
            string[] valueStrings = inputString.Split(new char[]{';'});
            int arraySize = valueStrings.Length;
            if (arraySize < 1)
            {
                return null;
            }

            int[] values = new int[arraySize];
            for (int i = 0; i < arraySize; i++)
            {
                int value;
                if (Int32.TryParse(valueStrings[i], out value))
                {
                    values[i] = value;
                }
                else
                {
                    values[i] = Int32.MinValue;
                }
            }

            return values;
        }

        /// <summary>
        /// Check if the file is a valid Chip Definition file
        /// </summary>
        /// <param name="strFileName">File path</param>
        /// <returns>True if it is a valid file</returns>
        public bool IsValidChipDefinitionFile(string strFileName)
        {
            // Valid only means the file parses with the chip definition root; a file can pass here
            // and still fail the full attribute load.
            CXMLParser xmlHandler = new CXMLParser();

            // Load the CHIP definition file
            try
            {
                // Any exception thrown while parsing is swallowed and the file counts as not
                // valid, so one unreadable file does not stop the folder scan.
                return xmlHandler.ParseXMLFile(strFileName, XML_FILE_PATH.ChipDefinitionXmlRoot);
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
