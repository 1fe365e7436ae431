/*
 * A container that holds one ReagentMix per well and maps well coordinates to mixes. For FICC
 * containers the index comes straight from row-major or column-major order; for other types it
 * goes through a DispenseRecording that maps source wells to target wells. Checks built on this
 * report whether content is defined, which wells are used, whether plates are tied to a chip and
 * whether plates' mappings overlap. The virtual plate-lookup, refresh, update and init methods are
 * single-container defaults, several of which MultiSBS96DetectorContainer overrides. A
 * ParameterCollection can be set directly, loaded from an XML file or saved to one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class ReagentContainer : ContainerBase, Pelmemex.VelnoRia.Common.IParameterStore
    {
        /// <summary>
        /// Holds one mix per well, indexed by zero-based well index; IsContentDefined requires its
        /// length to equal iNumberOfWells.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.ReagentMix[] ReagentMixArray;

        /// <summary>
        /// Source-to-target well mapping used by every non-FICC index lookup; while it is null,
        /// non-FICC wells resolve to no index.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.Dispensing.DispenseRecording ToChipContainerMapping = null;

        public object ReagentMixMap = null;

        /// <summary>
        /// OptionalField lets data serialized without this field still deserialize, leaving
        /// parameters null.
        /// </summary>
        [OptionalField]
        private Pelmemex.VelnoRia.Common.ParameterCollection parameters;

        /// <summary>
        /// A single container is always its own current container.
        /// </summary>
        virtual public ReagentContainer GetCurrentReagentContainer()
        {
            return this;
        }

        /// <summary>
        /// Returns this only when the name equals ContainerTypeName, otherwise null.
        /// </summary>
        virtual public ReagentContainer GetCurrentReagentContainer(string szName)
        {
            ReagentContainer rc = null;
            if (this.ContainerTypeName == szName)
            {
                rc = this;
            }
            return rc;
        }

        /// <summary>
        /// A single container only answers index 0.
        /// </summary>
        virtual public ReagentContainer GetReagentContainerByIndex(int index)
        {
            ReagentContainer rc = null;
            if (index == 0)
            {
                rc = this;
            }
            return rc;
        }

        /// <summary>
        /// A length mismatch fails first. FICC containers need a non-null mix in every well. Other
        /// types ignore the mixes and need a mapping whose WellMaps entries are all WellMap
        /// objects; an empty WellMaps passes, and a missing mapping fails.
        /// </summary>
        override public bool IsContentDefined()
        {
            bool bVal = false;
            if (this.ReagentMixArray == null || this.ReagentMixArray.Length != this.iNumberOfWells)
            {
                return false;
            }

            if (this.ContainerType == Pelmemex.VelnoRia.DataModel.eContainerType.FICC)
            {
                bVal = true;
                for (int i = 0; i < this.ReagentMixArray.Length; i++)
                {
                    if (this.ReagentMixArray[i] == null)
                    {
                        bVal = false;
                        break;
                    }
                }
            }
            else
            {
                if (this.ToChipContainerMapping != null && this.ToChipContainerMapping.WellMaps != null)
                {
                    bVal = true;
                    for (int i = 0; i < this.ToChipContainerMapping.WellMaps.Count; i++)
                    {
                        if (!(this.ToChipContainerMapping.WellMaps[i] is Pelmemex.VelnoRia.DataModel.Dispensing.WellMap))
                        {
                            bVal = false;
                            break;
                        }
                    }
                }
            }
            return bVal;
        }

        /// <summary>
        /// Takes 1-based column and row numbers. For FICC, row-by-row with 24 columns maps column
        /// 3, row 2 to (2-1)*24+(3-1)=26; column-wise with 16 rows the same well gives
        /// (3-1)*16+(2-1)=33. Otherwise the source well goes through the mapping (row first, then
        /// column) to a target well, whose 1-based Index minus one is returned; -1 means no mapping
        /// or no target well.
        /// </summary>
        public int GetReagentInletIndex(int columnOrder, int rowOrder)
        {
            int iVal = -1;

            if (this.ContainerType == Pelmemex.VelnoRia.DataModel.eContainerType.FICC)
            {
                if (this.IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
                {
                    iVal = (rowOrder - 1) * this.iNumberOfColumns + (columnOrder - 1);
                }
                else
                {
                    iVal = (columnOrder - 1) * this.iNumberOfRows + (rowOrder - 1);
                }
            }
            else
            {
                if (this.ToChipContainerMapping == null)
                    return iVal;
                int iTargetRow = 0;
                int iTargetCol = 0;
                this.ToChipContainerMapping.GetTargetFromSourceWellMapLookup(rowOrder, columnOrder, ref  iTargetRow, ref  iTargetCol);
                Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell ctrlWell = this.ToChipContainerMapping.GetTargetWell(iTargetRow, iTargetCol);
                if (ctrlWell != null)
                {
                    iVal = ctrlWell.Index - 1;
                }
            }
            return iVal;
        }
        /// <summary>
        /// Always uses the direct row- or column-order index, whatever the container type, without
        /// going through the mapping. An index out of range gives null. Entries of ReagentArray are
        /// dereferenced without a null check, so the array must not hold nulls; the first reagent
        /// whose probe type name matches is returned.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.Reagent GetReagent(int col_index, int row_index, string probeTypeName)
        {
            Pelmemex.VelnoRia.DataModel.ReagentMix reaMix = null;
            if (ReagentMixArray == null || ReagentMixArray.Length < 1)
            {
                return null;
            }

            int reagMixIdx = -1;
            if (IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
            {
                reagMixIdx = (row_index - 1) * iNumberOfColumns + (col_index - 1);
            }
            else
            {
                reagMixIdx = (col_index - 1) * iNumberOfRows + (row_index - 1);
            }

            if (reagMixIdx >= 0 && reagMixIdx < iNumberOfWells)
            {
                reaMix = ReagentMixArray[reagMixIdx];
            }

            Pelmemex.VelnoRia.DataModel.Reagent reagent = null;
            if (reaMix != null && reaMix.ReagentArray != null)
            {
                for (int i = 0; i < reaMix.ReagentArray.Length; i++)
                {
                    if (reaMix.ReagentArray[i].GetProbeTypeName() == probeTypeName)
                    {
                        reagent = reaMix.ReagentArray[i];
                        break;
                    }
                }
            }
            return reagent;
        }

        /// <summary>
        /// Same index calculation as GetReagent: returns the mix at that index, or null when the
        /// array is empty or the index falls outside 0..iNumberOfWells-1.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.ReagentMix GetReagentMix(int col_index, int row_index)
        {
            Pelmemex.VelnoRia.DataModel.ReagentMix reaMix = null;
            if (ReagentMixArray == null || ReagentMixArray.Length < 1)
            {
                return null;
            }

            int reagMixIdx = -1;
            if (IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
            {
                reagMixIdx = (row_index - 1) * iNumberOfColumns + (col_index - 1);
            }
            else
            {
                reagMixIdx = (col_index - 1) * iNumberOfRows + (row_index - 1);
            }

            if (reagMixIdx >= 0 && reagMixIdx < iNumberOfWells)
            {
                reaMix = ReagentMixArray[reagMixIdx];
            }

            return reaMix;
        }

        /// <summary>
        /// With a plate list, it is true only when every plate has a mapping, so an empty list
        /// gives true. Without one, FICC is always true, Plate384 depends on whether a mapping
        /// exists, and any other type gives false.
        /// </summary>
        public bool IsPlateAssociatedToChip()
        {
            bool bVal = false;
            if (SourcePlates != null)
            {
                foreach (ReagentContainer plate in SourcePlates)
                {
                    if (plate.ToChipContainerMapping == null)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                if (ContainerType == eContainerType.FICC)
                {
                    return true;
                }
                else
                {
                    if (ToChipContainerMapping == null && ContainerType == eContainerType.Plate384)
                        return false;           // no mapping found
                    if (ToChipContainerMapping != null && ContainerType == eContainerType.Plate384)
                        return true;
                    else
                        return bVal;
                }
            }
        }

        /// <summary>
        /// Checks every ordered pair of distinct plates that both have mappings, comparing each
        /// 1-based source well of one plate with each source well of the other. It returns true as
        /// soon as two wells map to the same positive target index; the cost grows with plates
        /// squared times wells squared.
        /// </summary>
        public bool IsPlateAssociationOverlapping()
        {
            bool bVal = false;
            if (NumberofSourcePlates > 1)
            {
                foreach (ReagentContainer plate1 in SourcePlates)
                {
                    foreach (ReagentContainer plate2 in SourcePlates)
                    {
                        if (plate1 != plate2 && plate1.ToChipContainerMapping != null && plate2.ToChipContainerMapping != null)
                        {
                            for (int indexI = 1; indexI <= plate1.iNumberOfWells; indexI++)
                            {
                                for (int indexJ = 1; indexJ <= plate2.iNumberOfWells; indexJ++)
                                {
                                    int index1 = -1;
                                    int index2 = -1;
                                    plate1.ToChipContainerMapping.GetTargetFromSourceWellMapLookup(indexI, ref index1);
                                    plate2.ToChipContainerMapping.GetTargetFromSourceWellMapLookup(indexJ, ref index2);
                                    if (index1 > 0 && index2 > 0 && index1 == index2)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bVal;
        }

        /// <summary>
        /// For FICC every well counts as used. For other types a well is used only when some
        /// WellMap has a source well with that column index and row numeric index; without a
        /// mapping no well is used.
        /// </summary>
        override public bool IsWellUsed(int colIndex, int rowIndex)
        {
            bool bUsed = false;
            if (this.ContainerType == Pelmemex.VelnoRia.DataModel.eContainerType.FICC)
            {
                return true;
            }

            if (this.ToChipContainerMapping == null)
            {
                return false;
            }
            for (int index = 0; index < this.ToChipContainerMapping.WellMaps.Count; index++)
            {
                Pelmemex.VelnoRia.DataModel.Dispensing.WellMap sMap = this.ToChipContainerMapping.WellMaps[index] as Pelmemex.VelnoRia.DataModel.Dispensing.WellMap;
                if (sMap != null)
                {
                    if (sMap.SourceWell.ColumnIndex == colIndex && sMap.SourceWell.RowNumericIndex == rowIndex)
                    {
                        bUsed = true;
                        break;
                    }
                }
            }
            return bUsed;
        }

        /// <summary>
        /// Scans every 1-based well for a reagent of this probe type whose GetTypeName equals
        /// szReagentType, for a Detector the enum name such as "NRC". It stops at the first hit.
        /// </summary>
        virtual public bool IsReagentTypeUsed(string szReagentType, string probeTypeName)
        {
            for (int r = 1; r <= this.iNumberOfRows; r++)
            {
                for (int c = 1; c <= this.iNumberOfColumns; c++)
                {
                    if (this.GetReagent(c, r, probeTypeName) != null && this.GetReagent(c, r, probeTypeName).GetTypeName() == szReagentType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Default for a container with nothing to refresh: it always returns false.
        /// </summary>
        virtual public bool RefreshReferenceContents(List<DetectorContainer> detectorContainers = null)
        {
            return false;
        }

        virtual public bool RefreshReferenceContents(string ProbeTypeName, List<DetectorContainer> detectorContainers)
        {
            return false;
        }

        /// <summary>
        /// A Plate384 without a mapping is incomplete straight away. Otherwise each used well needs
        /// a mix that is fully defined. Once bVal turns false both loop conditions end the scan,
        /// and the continue skips the mix check for that well. A mix whose ReagentArray has zero
        /// length skips the inner check and passes.
        /// </summary>
        virtual public bool IsReagentPlateDefinitionCompleted()
        {
            bool bVal = true;
            if (ContainerType == eContainerType.Plate384 && this.ToChipContainerMapping == null)
            {
                return false;
            }

            for (int r = 1; r <= this.iNumberOfRows && bVal; r++)
            {
                for (int c = 1; c <= this.iNumberOfColumns && bVal; c++)
                {
                    if (IsWellUsed(c, r))
                    {
                        Pelmemex.VelnoRia.DataModel.ReagentMix rmx = this.GetReagentMix(c, r);
                        if (rmx == null)
                        {
                            bVal = false;
                            continue;
                        }
                        for (int j = 0; j < rmx.ReagentArray.Length; j++)
                        {
                            if (!rmx.IsReagentMixDefined())
                            {
                                bVal = false;
                            }
                        }
                    }
                }
            }

            return bVal;

        }
        /// <summary>
        /// Both UpdateDataType overloads are defaults that change nothing and return false.
        /// </summary>
        virtual public bool UpdateDataType(System.Collections.ArrayList changedLocs, string probeTypeName)
        {
            return false;
        }

        virtual public bool UpdateDataType(string probeTypeName, List<Reagent> changedReagents, List<DetectorContainer> detectorContainers)
        {
            return false;
        }

        /// <summary>
        /// Does nothing here; MultiSBS96DetectorContainer calls it through base before initializing
        /// its plates.
        /// </summary>
        virtual public void InitReagents(object objInfo)
        {
        }

        virtual public void UpdateProbeTypes(object objInfo)
        {
        }

        /// <summary>
        /// Stores and accesses analysis parameters for user extensions.
        /// </summary>
        public Common.ParameterCollection Params
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        /// <summary>
        /// The result is cast with as, so a null result or a result of another type keeps the
        /// current parameters.
        /// </summary>
        public void LoadParametersFromFile(string filePath)
        {
            Common.ParameterCollection newParams = Common.ParameterCollection.ReadXmlFromFile(filePath) as Common.ParameterCollection;
            if (newParams != null)
            {
                parameters = newParams;
            }
        }
        /// <summary>
        /// Saves the ParameterCollection as Xml to the file path given.
        /// </summary>
        public void SaveParametersToFile(string filePath)
        {
            // Nothing is written while parameters is null.
            if (parameters != null)
            {
                parameters.SaveXmlToFile(filePath);
            }
        }
    }
}
