/*
 * Stores samples by well for either a chip (FICC), whose wells map straight to SampleArray slots,
 * or a plate, whose wells reach chip wells through ToChipContainerMapping. A single container acts
 * as its own only source plate; the multi-plate variant overrides the plate getters. The checks
 * for completeness, chip association, overlap and well use are built from GetSample, IsWellUsed
 * and the mapping lookups. A null mapping on a plate is treated throughout as "not linked to the
 * chip".
 */
using System;
using System.Collections.Generic;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class SampleContainer : ContainerBase
    {
        public Sample[] SampleArray;

       
        public Pelmemex.VelnoRia.DataModel.Dispensing.DispenseRecording ToChipContainerMapping;
        

        public object SampleMap;
        public virtual SampleContainer GetCurrentSampleContainer()
        {
            return this;
        }

        /// <summary>
        /// Uses ordinal string equality, so the name must match exactly, including case.
        /// </summary>
        public virtual SampleContainer GetCurrentSampleContainer(string szName)
        {
            SampleContainer ret = null;
            if (ContainerTypeName == szName)
                ret = this;
            return ret;
        }

        public virtual SampleContainer GetSampleContainerByIndex(int index)
        {
            SampleContainer ret = null;
            // A single container answers only index 0.
            if (index == 0)
                ret = this;
            return ret;
        }

        /// <summary>
        /// Both branches require the array length to equal iNumberOfWells. A chip then needs every
        /// slot non-null. Any other type needs a mapping whose WellMaps entries are all WellMap
        /// objects, so an empty WellMaps counts as defined and a missing mapping does not.
        /// </summary>
        public override bool IsContentDefined()
        {
            bool Result = false;

            if (SampleArray == null || SampleArray.Length != iNumberOfWells)
            {
                Result = false;
            }
            else 
            {
                //ficc defined?
                if (ContainerType == eContainerType.FICC)
                {
                    Result = true;
                    foreach (Sample sample in this.SampleArray)
                    {
                        if (sample == null)
                        {
                            Result = false;
                            break;
                        }
                    }
                }
                else
                {
                    if (this.ToChipContainerMapping != null
                            && this.ToChipContainerMapping.WellMaps != null)
                    {
                        Result = true;
                        //all wells mapped?
                        foreach (object obj in this.ToChipContainerMapping.WellMaps)
                        {
                            WellMap map = obj as WellMap;
                            if (map == null)
                            {
                                Result = false;
                                break;
                            }                            
                        }
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// if the source palte is linked to a chip with its plate definitions
        /// </summary>
        public bool IsPlateAssociatedToChip()
        {
            bool Result = false;
  
            // When SourcePlates is set, every plate must have a mapping, and an empty list yields
            // true. Without source plates, a chip is associated, a plate is associated only with a
            // mapping, and any other type is not.
            if (this.SourcePlates != null)
            {
                //multi-source plates
                foreach (SampleContainer sampleActual in this.SourcePlates)
                {
                    if (sampleActual.ToChipContainerMapping == null)
                    {
                        return false;
                    }
                }
                return true;

            }

            else 
            {   if (this.ContainerType == eContainerType.FICC)
                {
                    return true;
                }
                else if (this.ToChipContainerMapping == null
                        && this.ContainerType == eContainerType.Plate)
                {
                    return false;
                }
                else if (this.ToChipContainerMapping != null
                        && this.ContainerType == eContainerType.Plate)
                {
                    return true;
                }
            
            }

            return Result;
        }


        /// <summary>
        /// checking out whether there is any overlappig the wells using source plates
        /// </summary>
        public bool IsPlateAssociationOverlapping()
        {
            bool Result = false;

            // Needs more than one source plate. Every ordered pair of distinct mapped plates is
            // compared over all well numbers, and the method returns true as soon as two wells map
            // to the same positive chip index. Example: plate A well 5 and plate B well 40 both
            // mapping to chip index 12. Two 96-well plates cost 9216 lookup pairs per ordered
            // pair.
            if (this.NumberofSourcePlates > 1)
            {
                //multi-source plates
                foreach (SampleContainer sc1 in this.SourcePlates)
                {
                    foreach (SampleContainer sc2 in this.SourcePlates)
                    {
                        if (object.ReferenceEquals(sc1, sc2) == false && sc1.ToChipContainerMapping != null && sc2.ToChipContainerMapping != null)
                        {
                            for (int i = 1; i <= sc1.iNumberOfWells; i++)
                            {
                                for (int j = 1; j <= sc2.iNumberOfWells; j++)
                                {
                                    int indexFoundSc1 = -1;
                                    int indexFoundSc2 = -1;
                                    sc1.ToChipContainerMapping.GetTargetFromSourceWellMapLookup(i, ref indexFoundSc1);
                                    sc2.ToChipContainerMapping.GetTargetFromSourceWellMapLookup(j, ref indexFoundSc2);
                                    if (indexFoundSc1 > 0 && indexFoundSc2 > 0 && indexFoundSc1 == indexFoundSc2)
                                    {
                                        return true;
                                    }

                                }
                            }
                        }
                    }
                }

            }
            return Result;
        }

        /// <summary>
        /// to tell whether the well (colIndex, rowIndex) has been used
        /// </summary>
        /// <param name="colIndex"></param>
        /// <param name="rowIndex"></param>
        public override bool IsWellUsed(int colIndex, int rowIndex)
        {
            bool res = false;

            // Every chip well counts as used, whatever the coordinates.
            if (ContainerType == eContainerType.FICC)
            {//ficc may not associated with any plates
                return true;
            }
            else
            {
                if (this.ToChipContainerMapping == null)
                {
                    return false;
                }

                // Once a mapping exists, WellMaps must be non-null. Callers in this class pass
                // 1-based coordinates, which are compared with each map's source column and
                // numeric row.
                for (int i = 0; i < ToChipContainerMapping.WellMaps.Count; i++)
                {
                    WellMap map2 = ToChipContainerMapping.WellMaps[i] as WellMap;
                    if (map2 != null &&
                        map2.SourceWell.ColumnIndex == colIndex &&
                        map2.SourceWell.RowNumericIndex == rowIndex)
                    {
                        res = true;
                        break;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Returns a 0-based chip index. For a chip read row by row with 12 columns, column 3 and
        /// row 2 give (2-1)*12+(3-1)=14. Read column by column with 8 rows, the same well gives
        /// (3-1)*8+(2-1)=17. A plate with no mapping returns -1.
        /// </summary>
        public int GetSampleInletIndex(int columnOrder, int rowOrder)
        {
            int useOrder = -1;

            if (this.ContainerType == eContainerType.FICC)
            {

                if (this.IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
                {
                    // index by row
                    useOrder = (rowOrder - 1) * iNumberOfColumns + (columnOrder - 1);
                }
                else
                {
                    // index by column
                    useOrder = (columnOrder - 1) * iNumberOfRows + (rowOrder - 1);
                }
            }
            else
            {
                if (this.ToChipContainerMapping == null)
                {
                    return useOrder;
                }
                int outOfTP = 0, outOfFC = 0;
                // The lookup takes the row before the column, the reverse of this method's
                // parameter order. outOfTP and outOfFC start at 0 and are filled by the lookup.
                this.ToChipContainerMapping.GetTargetFromSourceWellMapLookup(rowOrder, columnOrder, ref outOfTP, ref outOfFC);
                ContainerWell targetWell = this.ToChipContainerMapping.GetTargetWell(outOfTP, outOfFC);
                if (targetWell != null)
                {
                    // Chip well Index is 1-based, hence the minus one; a null target falls through
                    // and returns -1.
                    return targetWell.Index - 1;
                }

            }
            return useOrder;
        }




        /// <summary>
        /// Applies the same 1-based formula as a chip in GetSampleInletIndex, for any container
        /// type and without consulting the mapping.
        /// </summary>
        public Sample GetSample(int col_index, int row_index)
        {
            Sample ret = null;
            
            if (SampleArray == null)
                return null;

            int useOrder = -1;

            // Index starts with 1.
            if (IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
            {
                // index by row
                useOrder = (row_index - 1) * iNumberOfColumns + (col_index - 1);
            }
            else
            {
                // index by column
                useOrder = (col_index - 1) * iNumberOfRows + (row_index - 1);
            }

            // A computed position outside 0 to iNumberOfWells-1 returns null instead of reading
            // the array.
            if (useOrder >= 0 && useOrder < iNumberOfWells)
            {
                ret = SampleArray[useOrder];
            }

            return ret;
        }

        /// <summary>
        /// Refresh the reference type (EAT) content listed in the container
        /// </summary>
        /// <param name="sampleContainers"></param>
        public virtual bool RefreshReferenceContents(List<DNASampleContainer> sampleContainers=null)
        {
            // The base class does nothing and reports false.
            return false;
        }


        /// <summary>
        /// Check out whether the plate definition is completed
        /// </summary>
        public virtual bool IsSamplePlateDefinitionCompleted()
        {
            // An unmapped plate is incomplete at once. Otherwise the scan stops at the first used
            // well whose sample is missing or has no name. A grid with no used wells counts as
            // complete.
            bool res = true;
            if ( ContainerType==eContainerType.Plate && this.ToChipContainerMapping==null)
            {
                return false;
            }
            for (int j = 1; j <= iNumberOfRows && res; j++)
            {
                for (int i = 1; i <= iNumberOfColumns && res; i++)
                {
                    if (IsWellUsed(i, j))
                    {
                        Sample sample = GetSample(i, j);
                        if (sample == null || sample.IsSampleDefined() == false)
                        {
                            res = false;
                        }
                    }
                }
            }
            return res;
        }


        /// <summary>
        /// if a Sampletype or other annotation type has been used in the container
        /// </summary>
        /// <param name="szSampleType"></param>
        public virtual bool IsSampleTypeUsed(string szSampleType)
        {
            bool bFound = false;

            // Compares the sample's type name by exact string equality. Base Sample objects report
            // Sample.UnknownName.
            for (int j = 1; j <= this.iNumberOfRows; j++)
            {
                for (int i = 1; i <= this.iNumberOfColumns; i++)
                {
                    Sample sample = GetSample(i, j);
                    if (sample != null && sample.GetTypeName() == szSampleType)
                    {
                        bFound = true;
                        return true;
                    }
                }
            }

            return bFound;
        }


        /// <summary>
        /// Update passive reference information in the container. 
        /// For `VIC` the passive reference is ROX.
        /// Must be done after the chip with the processed run image is included into the analysis tree
        /// imageCaptureSettings information is needed.
        /// </summary>
        /// <param name="PassiveReferenceDye"></param>
        public virtual void UpdatePassiveReference(Dye PassiveReferenceDye)
        {
            //the family container should complete this job
            
        }
    }
}
