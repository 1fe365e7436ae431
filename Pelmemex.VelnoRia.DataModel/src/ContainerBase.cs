using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Base of the sample, reagent and immuno containers: the well layout of a plate or of the
    /// chip inlets (FICC), its first inlet location and the per-inlet locations and types.
    /// Wells are numbered from 1; IndexedMethod tells whether they run row by row or column by column.
    /// </summary>
    [Serializable]
    public class ContainerBase : Element
    {
        [Serializable]
        public enum eIndexedMethod
        {
            RowByRow,
            ColumnByColumn
        }

        public eContainerType ContainerType = eContainerType.SBSPlate;
        public eContainerFormat ContainerFormat = eContainerFormat.SBS96;
        public string ContainerTypeName;

        public int iNumberOfWells;
        public int iNumberOfUsedWells;
        public int iNumberOfColumns;
        public int iNumberOfRows;
        public eIndexedMethod IndexedMethod = eIndexedMethod.RowByRow;

        /// <summary>
        /// Location of inlet 1 on the plate ("A1", "A01"), or one entry per inlet separated by ','
        /// or ';', each "Location" or "Location:Type" (an empty entry for a missing inlet).
        /// </summary>
        public string FirstInletLocation;

        /// <summary>Per-inlet locations from FirstInletLocation; null when it names one location only.</summary>
        public string[] ActualInletLocations;

        /// <summary>Per-inlet types ("NOTUSED", "Primary", ...), parallel to ActualInletLocations.</summary>
        public string[] ActualInletTypes;

        public ContainerBase()
        {
        }

        public virtual ArrayList SourcePlates
        {
            get { return null; }
            set { }
        }

        public virtual int NumberofSourcePlates
        {
            get { return 1; }
        }

        public virtual bool IsContentDefined()
        {
            return false;
        }

        public virtual bool IsWellUsed(int colIndex, int rowIndex)
        {
            return colIndex >= 1 && colIndex <= iNumberOfColumns && rowIndex >= 1 && rowIndex <= iNumberOfRows;
        }

        public virtual bool IsTypeDefined(int dataType)
        {
            return false;
        }

        /// <summary>
        /// Brings the container's own contents up to date with its source plates; a single container has none.
        /// </summary>
        public virtual bool UpdateContainer()
        {
            return true;
        }

        /// <summary>
        /// Splits FirstInletLocation into ActualInletLocations and ActualInletTypes when it lists one
        /// entry per inlet; a single location leaves both null.
        /// </summary>
        public void ParseFirstInletLocationData()
        {
            ActualInletLocations = null;
            ActualInletTypes = null;
            if (string.IsNullOrEmpty(FirstInletLocation))
            {
                return;
            }

            string[] entries = FirstInletLocation.Split(new char[] { ',', ';' });
            if (entries.Length < 2)
            {
                return;
            }

            ActualInletLocations = new string[entries.Length];
            ActualInletTypes = new string[entries.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                string[] parts = entries[i].Split(':');
                ActualInletLocations[i] = parts[0].Trim();
                ActualInletTypes[i] = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            }
        }

        /// <summary>Column number of the first inlet location ("B03" gives 3); 1 when it has none.</summary>
        public int FirstLocationColumnIndex()
        {
            string digits = string.Empty;
            foreach (char c in GetFirstLocation())
            {
                if (char.IsDigit(c))
                {
                    digits += c;
                }
            }
            return digits.Length > 0 ? Convert.ToInt32(digits) : 1;
        }

        /// <summary>Row letters of the first inlet location ("B03" gives "B"); "A" when it has none.</summary>
        public string FirstLocationRowIndex()
        {
            string letters = string.Empty;
            foreach (char c in GetFirstLocation())
            {
                if (char.IsLetter(c))
                {
                    letters += c;
                }
            }
            return letters.Length > 0 ? letters.ToUpper() : "A";
        }

        private string GetFirstLocation()
        {
            if (ActualInletLocations != null)
            {
                foreach (string loc in ActualInletLocations)
                {
                    if (!string.IsNullOrEmpty(loc))
                    {
                        return loc;
                    }
                }
                return string.Empty;
            }
            return FirstInletLocation ?? string.Empty;
        }

        /// <summary>Copies the well layout (not the contents) of another container.</summary>
        protected void CopyLayout(ContainerBase source)
        {
            ContainerTypeName = source.ContainerTypeName == null ? null : string.Copy(source.ContainerTypeName);
            ContainerType = source.ContainerType;
            ContainerFormat = source.ContainerFormat;
            FirstInletLocation = source.FirstInletLocation == null ? null : string.Copy(source.FirstInletLocation);
            ActualInletLocations = source.ActualInletLocations;
            ActualInletTypes = source.ActualInletTypes;
            iNumberOfColumns = source.iNumberOfColumns;
            iNumberOfRows = source.iNumberOfRows;
            iNumberOfWells = source.iNumberOfWells;
            IndexedMethod = source.IndexedMethod;
        }

        /// <summary>Sets the layout of an SBS plate of the given format, wells indexed row by row.</summary>
        protected void SetPlateLayout(eContainerFormat format)
        {
            ContainerType = eContainerType.SBSPlate;
            ContainerFormat = format;
            FirstInletLocation = "A01";
            IndexedMethod = eIndexedMethod.RowByRow;
            if (format == eContainerFormat.SBS96)
            {
                iNumberOfColumns = 12;
                iNumberOfRows = 8;
                ContainerTypeName = "96 Wellplate";
            }
            else if (format == eContainerFormat.SBS1536)
            {
                iNumberOfColumns = 48;
                iNumberOfRows = 32;
                ContainerTypeName = "1536 Wellplate";
            }
            else
            {
                iNumberOfColumns = 24;
                iNumberOfRows = 16;
                ContainerTypeName = "384 Wellplate";
            }
            iNumberOfWells = iNumberOfColumns * iNumberOfRows;
        }

        /// <summary>0-based array index of the well (col, row), both from 1, under IndexedMethod; -1 outside.</summary>
        protected int GetWellArrayIndex(int col_index, int row_index)
        {
            if (col_index < 1 || row_index < 1 || col_index > iNumberOfColumns || row_index > iNumberOfRows)
            {
                return -1;
            }
            int index = (IndexedMethod == eIndexedMethod.RowByRow)
                ? (row_index - 1) * iNumberOfColumns + (col_index - 1)
                : (col_index - 1) * iNumberOfRows + (row_index - 1);
            return index < iNumberOfWells ? index : -1;
        }

        /// <summary>
        /// Opens a container saved with the SOAP formatter (the format of chip-run files).
        /// </summary>
        /// <returns>The container, or null when the file cannot be read as one.</returns>
        public static ContainerBase Open(string fileName)
        {
            try
            {
                using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    SoapFormatter formatter = new SoapFormatter();
                    formatter.Binder = new ChipRunSerializationBinder();
                    formatter.SurrogateSelector = SoapDateTimeSurrogate.CreateSelector();
                    return formatter.Deserialize(stream) as ContainerBase;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error to deserialize " + fileName + " \nException: " + ex.Message);
                return null;
            }
        }
    }
}
