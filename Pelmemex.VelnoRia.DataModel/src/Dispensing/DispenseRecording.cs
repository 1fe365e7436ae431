/*
 * Holds a recorded dispense mapping: ordered steps from source wells to chip target wells,
 * WellMaps pairing target and source wells, and the pipette settings used while recording. Each
 * lookup searches WellMaps in list order. It first finds a ContainerWell by coordinates or index,
 * then finds its partner through the map holding that well object, so the first matching map
 * decides. Steps are added or retargeted by RecordStep and removed by DeleteLastStep or Reset. The
 * whole object, private fields included, is saved and loaded with the SOAP formatter, and file
 * errors are shown in a message box instead of being thrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
	/// <summary>
    /// Summary description for a dispense recording
    /// Contains description of velnoria chips as targets, pipettes, dispensing orientation, spacing, and steps recorded
    /// and the type (sample, reagent, etc.) of the source containers for the steps
	/// </summary>
	[Serializable()]
	public class DispenseRecording
	{
		/// <summary>
		/// Reagent and SampleInlet share the values of Reagents and Samples, so comparisons treat
		/// each pair as a single value.
		/// </summary>
		public enum DispensingType
		{
			Any,	//just a placeholder
			Samples,
			Reagents,
			Reagent = Reagents,
			SampleInlet = Samples,
		}
	
	    private string name			         = string.Empty;
	    private string description	         = string.Empty; //user descriptor of what recording file is
	    /// <summary>
	    /// Has no initializer, so a new recording starts with MappingType Any, the enum's zero
	    /// value.
	    /// </summary>
	    private DispensingType mappingtype;						//the type of dispensing - reagent, sample, or any
	    private DispensingOrientation        pipetteOrientation = DispensingOrientation.Columns; //orientation of pipettes in dispense head
	    private DispensingPipette        pipette   ; //name of pipette instrument used for recording
		private float pipetteSpacing      = 9f;      //space in mm of pipettes in dispense head
	    /// <summary>
	    /// Steps and WellMaps have no setters, so callers fill these lists through the getters.
	    /// </summary>
	    private ArrayList steps           = new ArrayList();  //steps of dispensing
        private ArrayList wellmaps        = new ArrayList();  //wells dispensed into
        
        /// <summary>
        /// Properties
        /// </summary>
        public string Name
        {
            get { return name; }
            set{ name = value;}
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

		public DispensingType MappingType
		{
			get { return mappingtype; }
			set { mappingtype = value; }
		}

		public DispensingOrientation PipetteOrientation
		{
			get { return pipetteOrientation; }
			set { pipetteOrientation = value; }
		}

		public DispensingPipette Pipette
		{
			get { return pipette; }
			set { pipette = value; }
		}

		public float PipetteSpacing
		{
			get { return pipetteSpacing; }
			set { pipetteSpacing = value; }
		}
        /// <summary>
        /// XmlArrayItem names the element type of the untyped list for XmlSerializer only; the SOAP
        /// save and load below do not use it.
        /// </summary>
        [XmlArrayItem(typeof(DispenseStep))]
        public ArrayList Steps
        {
            get { return steps; }
        }

        [XmlArrayItem(typeof(WellMap))]
        public ArrayList WellMaps
        {
            get { return wellmaps; }
        }

        /// <summary>
        /// Retrieve the target well
        /// </summary>
        public ContainerWell GetTargetWell(int targetrowindex, int targetcolumnindex)
        {
            // Takes row before column and compares them with RowNumericIndex and ColumnIndex. Null
            // maps and maps without a target are skipped, and the first match in list order is
            // returned, or null.
            for (int i = 0; i < WellMaps.Count; i++)
            {
                WellMap map = (WellMap)WellMaps[i];
                if (map == null)
                {
                    continue;
                }
                if (map.TargetWell == null)
                {
                    continue;
                }
                if (map.TargetWell.ColumnIndex == targetcolumnindex && 
                    map.TargetWell.RowNumericIndex == targetrowindex)
                {
                    return map.TargetWell;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as the target version, applied to each map's SourceWell.
        /// </summary>
        public ContainerWell GetSourceWell(int sourcerowindex, int sourcecolumnindex)
        {
            for (int i = 0; i < WellMaps.Count; i++)
            {
                WellMap map = (WellMap)WellMaps[i];
                if (map == null)
                {
                    continue;
                }
                if (map.SourceWell == null)
                {
                    continue;
                }
                if (map.SourceWell.ColumnIndex == sourcecolumnindex &&
                    map.SourceWell.RowNumericIndex == sourcerowindex)
                {
                    return map.SourceWell;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the well's Index instead of its coordinates; the first match wins, otherwise
        /// null.
        /// </summary>
        public ContainerWell GetTargetWell(int targetindex)
        {
            for (int i = 0; i < WellMaps.Count; i++)
            {
                WellMap map = (WellMap)WellMaps[i];
                if (map == null)
                {
                    continue;
                }
                if (map.TargetWell == null)
                {
                    continue;
                }
                if (map.TargetWell.Index == targetindex)
                {
                    return map.TargetWell;
                }
            }
            return null;
        }

        /// <summary>
        /// Index search over source wells, otherwise the same as the target version.
        /// </summary>
        public ContainerWell GetSourceWell(int sourceindex)
        {
            for (int i = 0; i < WellMaps.Count; i++)
            {
                WellMap map = (WellMap)WellMaps[i];
                if (map == null)
                {
                    continue;
                }
                if (map.SourceWell == null)
                {
                    continue;
                }
                if (map.SourceWell.Index == sourceindex)
                {
                    return map.SourceWell;
                }
            }
            return null;
        }

        /// <summary>
        /// Works in two steps: find the target well by coordinates, then read the source of its
        /// map. If a map pairs target (row 2, column 5) with source (row 1, column 3), the call
        /// sets the refs to 1 and 3. On false the refs keep whatever the caller passed in.
        /// </summary>
        public bool WellMapLookup(int targetrowindex, int targetcolumnindex, ref int sourcerowindex, ref int sourcecolindex)
        {
            ContainerWell well = GetTargetWell(targetrowindex, targetcolumnindex);
            if (well == null)
            {
                return false;
            }
            ContainerWell srcwell = null;
            if (!WellMapLookup(well, ref srcwell))
            {
                return false;
            }
            if (srcwell == null)
            {
                return false;
            }
            sourcerowindex = srcwell.RowNumericIndex;
            sourcecolindex = srcwell.ColumnIndex;
            return true;
        }

        /// <summary>
        /// sourcewell is cleared first, so it is null on false. True is returned for any map
        /// holding this target, even one with a null SourceWell, so the coordinate and index
        /// overloads recheck for null.
        /// </summary>
        public bool WellMapLookup(ContainerWell targetwell,ref ContainerWell sourcewell)
        {
            sourcewell = null;
            for (int i = 0; i < WellMaps.Count; i++)
            {
                WellMap map = (WellMap)WellMaps[i];
                if (map == null)
                {
                    continue;
                }
                // The well passed in by the other overloads was taken from this same list, so it
                // matches its own map or an earlier one holding the same well.
                if (map.TargetWell == targetwell)
                {
                    sourcewell = map.SourceWell;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Index version of the coordinate lookup; sourceindex is written only on success.
        /// </summary>
        public bool WellMapLookup(int targetindex, ref int sourceindex)
        {
            ContainerWell well = GetTargetWell(targetindex);
            if (well == null)
            {
                return false;
            }
            ContainerWell srcwell = null;
            if (!WellMapLookup(well, ref srcwell))
            {
                return false;
            }
            if (srcwell == null)
            {
                return false;
            }
            sourceindex = srcwell.Index;
            return true;
        }

        /// <summary>
        /// Reverse direction: source coordinates in, target coordinates out. Row comes before
        /// column, and the refs are written only on success.
        /// </summary>
        public bool GetTargetFromSourceWellMapLookup(int sourceRowIndex, int sourceColumnIndex,ref int targetRowIndex, ref int targetColumnIndex)
        {
            ContainerWell well = GetSourceWell(sourceRowIndex, sourceColumnIndex);
            if (null == well)
            {
                return false;
            }
            ContainerWell tgtWell = null;
            if (!GetTargetFromSourceWellMapLookup(well, ref tgtWell))
            {
                return false;
            }
            if (null == tgtWell)
            {
                return false;
            }
            targetRowIndex = tgtWell.RowNumericIndex;
            targetColumnIndex = tgtWell.ColumnIndex;
            return true;
        }

        /// <summary>
        /// Mirror of the target-to-source lookup: targetWell is cleared first, and true can come
        /// with a null target, which the other overloads reject.
        /// </summary>
        public bool GetTargetFromSourceWellMapLookup(ContainerWell sourceWell, ref ContainerWell targetWell)
        {
            targetWell = null;
            for (int i = 0; i < WellMaps.Count; i++)
            {
                WellMap map = (WellMap)WellMaps[i];
                if (null == map)
                {
                    continue;
                }
                if (map.SourceWell == sourceWell)
                {
                    targetWell = map.TargetWell;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverse index lookup; targetIndex is left untouched when no source well, map or target
        /// is found.
        /// </summary>
        public bool GetTargetFromSourceWellMapLookup(int sourceIndex, ref int targetIndex)
        {
            ContainerWell well = GetSourceWell(sourceIndex);
            if (null == well)
            {
                return false;
            }
            ContainerWell tgtWell = null;
            if (!GetTargetFromSourceWellMapLookup(well, ref tgtWell))
            {
                return false;
            }
            if (null == tgtWell)
            {
                return false;
            }
            targetIndex = tgtWell.Index;
            return true;
        }

        /// <summary>
        /// Walks the steps in recording order, and the first step that mentions the well decides.
        /// The result is true if the well is that step's SourceWell and false if it is among the
        /// step's HitWells. A well no step mentions, or an empty recording, gives true. Example:
        /// step 0 hits W and step 1 has source W, so the result is false because step 0 comes
        /// first.
        /// </summary>
        public bool IsValidSourceHit(ContainerWell source)
        {
            for (int i = 0; i < steps.Count; i++)
            {
                DispenseStep step = (DispenseStep)steps[i];
                if (step != null)
                {
                    // SourceWell is tested before HitWells, so a step whose own source is also one
                    // of its hit wells yields true.
                    if (source == step.SourceWell)
                    {
                        return true;
                    }
                    for (int j = 0; j < step.HitWells.Count; j++)
                    {
                        ContainerWell well = (ContainerWell)step.HitWells[j];
                        if (well != null)
                        {
                            if (well == source)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

	    /// <summary>
	    /// With bOverride, the first step with the same SourceWell gets its TargetWell replaced and
	    /// is returned, and no step is added. Otherwise, or when no step has that source, a new
	    /// step is appended and returned, carrying the bOverride flag. Without the override,
	    /// repeated calls for one source append duplicate steps.
	    /// </summary>
	    public DispenseStep RecordStep(ContainerWell target, ContainerWell source, bool bOverride)
	    {
            //the target wells get reused over and over in mapping but source wells are unique
            //so if on the source wells in question are checked is there a map between them and override only then when overridding
            if (bOverride)
            {
                for (int i = 0; i < Steps.Count; i++)
                {
                    DispenseStep iStep = (DispenseStep)Steps[i];
                    if (iStep != null )
                    {
                        if (iStep.SourceWell == source)
                        {
                            iStep.TargetWell = target;
                            return iStep;
                        }
                    }
                }
            }
            DispenseStep step = new DispenseStep(target, source, bOverride);
	        Steps.Add(step);
	        return step;

	    }

		/// <summary>
		/// Removes the newest step; an empty list is left as it is.
		/// </summary>
		public void DeleteLastStep()
		{
			if (Steps.Count == 0)
			{
				return;
			}
			DispenseStep lastStep = (DispenseStep)Steps[Steps.Count - 1];
			if (lastStep != null)
			{
				Steps.Remove(lastStep);
			}
		}

	    /// <summary>
	    /// Clears only steps and well maps; name, description, pipette settings and plate types
	    /// stay as they were.
	    /// </summary>
	    public void Reset()
	    {
	        Steps.Clear();
            WellMaps.Clear();
	    }

	    /// <summary>
	    /// Writes only when at least one step exists. With no steps, no file is created or
	    /// overwritten and the method still returns true. FileMode.Create truncates an existing
	    /// file.
	    /// </summary>
	    public bool SaveToFile(string strXMLFile)
	    {
	        FileStream fs = null;
	        try
	        {
	            if (steps.Count > 0)
	            {
		            fs             = new FileStream(strXMLFile, FileMode.Create, FileAccess.Write);
                    SoapFormatter format = new SoapFormatter();
                    format.Serialize(fs, this);
	            }
	        }
	        catch (Exception ex)
	        {
	            // Save failures are shown to the user and reported by returning false; the stream
	            // is still closed in finally.
	            MessageBox.Show(ex.Message, "File Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
	            return false;
	        }
	        finally
	        {
	            // fs is null when there were no steps or when opening the file threw.
	            if (fs != null)
	            {
	                fs.Close();
	            }
	        }
	        return true;
	    }

	    public static DispenseRecording ReadFromFile(string strXMLFile)
	    {
	        DispenseRecording recording = null;
	        FileStream fs = null;
	        try
	        {
	            fs             = new FileStream(strXMLFile, FileMode.Open, FileAccess.Read);
                SoapFormatter format = new SoapFormatter();
                // Uses the same binder and DateTime surrogate setup as ContainerBase.Open, so both
                // file kinds deserialize the same way.
                format.Binder = new ChipRunSerializationBinder();
                format.SurrogateSelector = SoapDateTimeSurrogate.CreateSelector();
                // "as" yields null without any message when the file holds an object of another
                // type.
                recording = format.Deserialize(fs) as DispenseRecording;
	        }
	        catch (Exception ex)
	        {
	            // A file that cannot be opened or parsed is reported in a message box, and the
	            // method returns null.
	            MessageBox.Show(ex.Message, "File Open", MessageBoxButtons.OK,
	                            MessageBoxIcon.Error);
	            recording = null;
	        }
	        finally
	        {
	            if (fs != null)
	            {
	                fs.Close();
	            }
	        }
	        return recording;
	    }

        /// <summary>
        /// These fields are serialized with the rest. A recording read from file takes their values
        /// from the file, because deserialization does not run field initializers.
        /// </summary>
        public eContainerType SourcePlateContainerType;
        public eContainerFormat SourcePlateContainerFormat;

        /// <summary>
        /// New recordings target an FICC in SBS384 format unless changed; the source type and
        /// format start at their enum zero values.
        /// </summary>
        public eContainerType TargetPlateContainerType = eContainerType.FICC;
        public eContainerFormat TargetPlateContainerFormat = eContainerFormat.SBS384;
        public ChipUIRenderingDefinition SourcePlateDefinition;
        public ChipUIRenderingDefinition TargetPlateDefinition;

	    public DispenseRecording()
        {
        }
	}
}
