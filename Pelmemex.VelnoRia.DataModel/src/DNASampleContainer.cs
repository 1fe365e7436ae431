/*
 * A serializable DNA sample plate that pairs the base container's well grid with a
 * DNASampleContents record holding reference sample names and the passive reference dye name. Each
 * public constructor sets the SBS plate layout, row-by-row indexing and a fresh DNASample in every
 * well. RefreshReferenceContents gathers the names of Reference-type samples from this plate or
 * from a set of plates. AddOrRemoveReferences then makes each contents list match those names and
 * clears sample links to references that disappeared. The UpdateDataType overloads copy a changed
 * sample's type, relative concentration and compare-to-reference link onto every well whose sample
 * has the same name.
 */
using System;
using System.Collections;
using System.Drawing;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class DNASampleContainer : SampleContainer
    {
        /// <summary>
        /// Holds this plate's reference list and passive reference name. RefreshReferenceContents
        /// returns false, and UpdatePassiveReference records nothing, while it is null.
        /// </summary>
        public DNASampleContents dnaSampleContents;

        /// <summary>
        /// Default constructor
        /// </summary>
        protected DNASampleContainer()
        {
        }
        public DNASampleContainer(VelnoRiaApplications appType)
        {
            // Builds a 96-well plate of 12 columns by 8 rows, first inlet A01, with an empty
            // DNASample in each well.
            ContainerType = eContainerType.SBSPlate;
            ContainerFormat = eContainerFormat.SBS96;
            FirstInletLocation = "A01";

            iNumberOfColumns = 12;
            iNumberOfRows = 8;
            iNumberOfWells = 96;

            IndexedMethod = ContainerBase.eIndexedMethod.RowByRow;

            dnaSampleContents = new DNASampleContents(appType);

            SampleArray = new Sample[iNumberOfWells];
            for (int i = 0; i < iNumberOfWells; i++)
            {
                SampleArray[i] = new DNASample();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cformat"></param>
        public DNASampleContainer(eContainerFormat cformat, VelnoRiaApplications appType)
        {
            ContainerType = eContainerType.SBSPlate;
            ContainerFormat = cformat;
            FirstInletLocation = "A01";
            // Only 96 and 384 are matched explicitly. Any other format, not just SBS1536, gets the
            // 48 by 32, 1536-well layout, while ContainerFormat keeps the value passed in.
            if (cformat == eContainerFormat.SBS96)
            {
                iNumberOfColumns = 12;
                iNumberOfRows = 8;
                iNumberOfWells = 96;
                ContainerTypeName = "96 Wellplate";
            }
            else if (cformat == eContainerFormat.SBS384)
            {
                iNumberOfColumns = 24;
                iNumberOfRows = 16;
                iNumberOfWells = 384;
                ContainerTypeName = "384 Wellplate";
            }
            else
            {
                iNumberOfColumns = 48;
                iNumberOfRows = 32;
                iNumberOfWells = 1536;
                ContainerTypeName = "1536 Wellplate";
            }

            IndexedMethod = ContainerBase.eIndexedMethod.RowByRow;

            dnaSampleContents = new DNASampleContents(appType);

            // Creates one DNASample per well, so SampleArray length equals iNumberOfWells once
            // construction ends.
            SampleArray = new Sample[iNumberOfWells];
            for (int i = 0; i < iNumberOfWells; i++)
            {
                DNASample s = new DNASample();
                SampleArray[i] = s;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source"></param>
        public DNASampleContainer(SampleContainer source, VelnoRiaApplications appType)
        {
            // Copies only the plate layout, names and indexing of source. Its samples and contents
            // are not carried over: this plate starts with new empty DNASamples and new
            // DNASampleContents for appType. String.Copy gives this container its own string
            // instances.
            if (source.ContainerTypeName != null)
            {
                ContainerTypeName = String.Copy(source.ContainerTypeName);
            }
            else
            {
                ContainerTypeName = null;
            }

            this.ContainerType = source.ContainerType;
            this.ContainerFormat = source.ContainerFormat;
            if (source.FirstInletLocation != null)
            {
                FirstInletLocation = String.Copy(source.FirstInletLocation);
            }
            else
            {
                FirstInletLocation = null;
            }
            this.iNumberOfColumns = source.iNumberOfColumns;
            this.iNumberOfRows = source.iNumberOfRows;
            this.iNumberOfWells = source.iNumberOfWells;

            this.IndexedMethod = source.IndexedMethod;

            dnaSampleContents = new DNASampleContents(appType);

            SampleArray = new Sample[iNumberOfWells];
            for (int i = 0; i < iNumberOfWells; i++)
            {
                DNASample s = new DNASample();
                SampleArray[i] = s;
            }
        }

        /// <summary>
        /// Refresh reference contents based on current state
        /// </summary>
        public override bool RefreshReferenceContents(System.Collections.Generic.List<DNASampleContainer> sampleContainers = null)
        {
            // True means at least one contents reference list gained or lost a name.
            bool returnValue = false;
            if ((SampleArray == null) || (dnaSampleContents == null))
            {
                return false;
            }

            // With no list, or a list of at most one container, only this plate's samples and
            // contents are used, even if the single listed container is a different plate.
            if (sampleContainers == null || sampleContainers.Count <= 1)
            {
                // Collect the References from the SampleContainer
                ArrayList newReferences = this.GetReferences(this);

                // Update the sampleContents with the new references.
                if (dnaSampleContents == null)
                {
                    return false;
                }

                returnValue = AddOrRemoveReferences(newReferences, this.dnaSampleContents, this);

            }
            else
            {
                // Builds the union of reference names across all listed plates, in first-seen
                // order and without duplicates, so every plate receives the same reference list.
                ArrayList newReferences = new ArrayList();
                foreach (DNASampleContainer sCont in sampleContainers)
                {
                    ArrayList sampleContainerReferences = GetReferences(sCont);
                    foreach (string refSampleID in sampleContainerReferences)
                    {
                        if (!newReferences.Contains(refSampleID))
                        {
                            newReferences.Add(refSampleID);
                        }
                    }
                }

                returnValue = false;

                foreach (DNASampleContainer sCont in sampleContainers)
                {
                    DNASampleContents activeContents = sCont.dnaSampleContents;

                    // A plate with no contents ends the loop and the method returns false, even if
                    // AddOrRemoveReferences already changed earlier plates.
                    if (activeContents == null)
                    {
                        returnValue = false;
                        break;
                    }

                    // OR-accumulates, so one changed plate makes the result true.
                    returnValue |= AddOrRemoveReferences(newReferences, activeContents, sCont);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Examine samples and extract references.
        /// </summary>
        /// <param name="sampleContainer"></param>
        /// <returns></returns>
        private ArrayList GetReferences(DNASampleContainer sampleContainer)
        {
            // Collects distinct, non-empty names of samples whose type is Reference, in
            // SampleArray order, using Utilities.ContainString to drop repeats.
            ArrayList newReferences = new ArrayList();

            foreach (DNASample s in sampleContainer.SampleArray)
            {
                if ((s != null) &&
                    (s.SampleType == eDNASampleType.Reference) &&
                    (s.Name != null) &&
                    (s.Name.Length > 0) &&
                    (!Utilities.ContainString(newReferences, s.Name)))
                {
                    newReferences.Add(s.Name);
                }
            }

            return newReferences;
        }

        /// <summary>
        /// Update the DNASampleContent with new references.
        /// </summary>
        /// <param name="referenceNames"></param>
        /// <param name="sampleContents"></param>
        /// <param name="sampleContainer"></param>
        private bool AddOrRemoveReferences(ArrayList referenceNames, DNASampleContents sampleContents, DNASampleContainer sampleContainer)
        {
            // Makes sampleContents.References hold exactly the names in referenceNames by removing
            // stale names first and then appending missing ones, so kept names stay in order and
            // new names go at the end. For an active list [A, B] and names [B, C], the result is
            // [B, C], the method returns true, and samples whose CompareRefToID was A get null.
            bool invalidate = false;

            if (sampleContents.References == null)
            {
                sampleContents.References = new ArrayList();
            }

            ArrayList activeReferences = sampleContents.References;

            bool resetCompareRefTo = false;

            // Walks from the end so that removing an item does not shift the indexes still to be
            // visited.
            for (int i = (sampleContents.References.Count - 1); i > -1; i--)
            {
                if (!Utilities.ContainString(referenceNames, activeReferences[i] as string))
                {
                    activeReferences.Remove(activeReferences[i] as string);
                    resetCompareRefTo = true;
                    invalidate = true; // FR 284485 requires this to be true even on remove.
                }
            }

            foreach (string refName in referenceNames)
            {
                if (!Utilities.ContainString(activeReferences, refName))
                {
                    activeReferences.Add(refName);
                    invalidate = true;
                }
            }

            // If references were removed, need to check for references in the sample data.
            if (resetCompareRefTo)
            {
                // Runs only after a removal: any sample whose CompareRefToID no longer names an
                // active reference loses that link.
                foreach (DNASample s in sampleContainer.SampleArray)
                {
                    if ((s != null) && (!Utilities.ContainString(activeReferences, s.CompareRefToID)))
                    {
                        s.CompareRefToID = null;
                    }
                }
            }

            return invalidate;
        }


        /// <summary>
        /// A virtual method to determine if a given sample type has been defined.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public override bool IsTypeDefined(int dataType)
        {
            UpdateContainer();

            bool defined = false;

            // After UpdateContainer, scans every used well by 1-based column and row and reports
            // whether any well holds a DNASample whose SampleType, as an int, equals dataType.
            for (int row = 0; row < iNumberOfRows; row++)
            {
                for (int col = 0; col < iNumberOfColumns; col++)
                {
                    // check if a sample exists in this well and get a handle to it
                    if (this.IsWellUsed(col + 1, row + 1))
                    {
                        DNASample curSample = this.GetSample(col + 1, row + 1) as DNASample;

                        if (curSample != null && dataType == (int)curSample.SampleType)
                        {
                            defined = true;
                        }
                    }
                }
            }
            return defined;
        }

        /// <summary>
        /// A virtual method to update the reference name for all samples.
        /// </summary>
        /// <param name="PassiveReferenceDye"> The PassiveReferenceDye</param>
        public override void UpdatePassiveReference(Dye PassiveReferenceDye)
        {
            if (dnaSampleContents != null)
            {
                // A null dye stores an empty name rather than null.
                if (PassiveReferenceDye != null)
                {
                    dnaSampleContents.PassiveReferenceName = PassiveReferenceDye.Name;
                }
                else
                {
                    dnaSampleContents.PassiveReferenceName = "";
                }
            }
        }


        /// <summary>
        /// Sets the data type for the sample in the same location as currently selected.
        /// </summary>
        /// <param name="changedSamples"></param>
        /// <returns></returns>
        public bool UpdateDataType(System.Collections.Generic.List<Sample> changedSamples, 
            System.Collections.Generic.List<DNASampleContainer> sampleContainers)
        {
            // For each plate in sampleContainers, every named changed sample is applied to each
            // well of that plate holding a sample with the same Name, scanning with this plate's
            // row and column counts. The result is true if any field changed, on the changed
            // samples themselves or on matching wells.
            bool modified = false;
            if (changedSamples == null || changedSamples.Count < 0)
            {
                return false;
            }

            foreach (DNASampleContainer sampleContainer in sampleContainers)
            {
                foreach (DNASample changedSample in changedSamples)
                {
                    if (changedSample == null)
                    {
                        continue;
                    }

                    // Samples without a name are skipped because matching is done by name.
                    if (changedSample.Name == null || changedSample.Name.Length <= 0)
                    {
                        continue;
                    }

                    // A changed sample of any type other than Unknown loses its CompareRefToID
                    // before propagation, so matching wells then receive an empty link. Only
                    // Unknown samples carry a compare-to-reference link on to other wells.
                    if (changedSample.SampleType != eDNASampleType.Unknown &&
                        changedSample.CompareRefToID != null && changedSample.CompareRefToID.Length > 0)
                    {
                        changedSample.CompareRefToID = null;
                        modified = true;
                    }

                    for (int row = 0; row < iNumberOfRows; row++)
                    {
                        for (int col = 0; col < iNumberOfColumns; col++)
                        {
                            DNASample curSample = sampleContainer.GetSample(col + 1, row + 1) as DNASample;
                            if (curSample == null || changedSample.Name != curSample.Name)
                            {
                                continue;
                            }

                            // The type is copied before the checks below, so those checks see the
                            // changed sample's type.
                            if (changedSample.SampleType != curSample.SampleType)
                            {
                                curSample.SampleType = changedSample.SampleType;
                                modified = true;
                            }

                            // Reference wells never point at another reference, and they take the
                            // changed sample's relative concentration.
                            if (curSample.SampleType == eDNASampleType.Reference)
                            {
                                if (curSample.CompareRefToID != null && curSample.CompareRefToID.Length > 0)
                                {
                                    curSample.CompareRefToID = null;
                                    modified = true;
                                }

                                if (changedSample.dRelativeConcentration != curSample.dRelativeConcentration)
                                {
                                    curSample.dRelativeConcentration = changedSample.dRelativeConcentration;
                                    modified = true;
                                }
                            }

                            // For other types the link is copied whenever it differs, with null
                            // and empty treated as the same value. One empty and one set, or both
                            // set and different, copies the link; both empty leaves the well
                            // untouched.
                            if (curSample.SampleType != eDNASampleType.Reference)
                            {
                                bool changeCompareID = (changedSample.CompareRefToID == null ||
                                    changedSample.CompareRefToID.Length == 0);
                                bool targetCompareID = (curSample.CompareRefToID == null ||
                                    curSample.CompareRefToID.Length == 0);

                                if (changeCompareID != targetCompareID)
                                {
                                    curSample.CompareRefToID = changedSample.CompareRefToID;
                                    modified = true;
                                }
                                else if (!(targetCompareID || changeCompareID) &&
                                    changedSample.CompareRefToID != curSample.CompareRefToID)
                                {
                                    curSample.CompareRefToID = changedSample.CompareRefToID;
                                    modified = true;
                                }
                            }
                        }
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Sets the data type for the sample in the same location as currently selected.
        /// </summary>
        /// <param name="changedLocs"></param>
        /// <returns></returns>
        public bool UpdateDataType(ArrayList changedLocs)
        {
            // Applies the same propagation as the list overload, but within this plate only.
            // changedLocs holds Point values with zero-based X as column and Y as row, shifted to
            // 1-based for GetSample, so Point (2, 0) selects the sample at column 3, row 1.
            bool modified = false;
            if (changedLocs == null || changedLocs.Count < 0)
            {
                return false;
            }

            for (int n = 0; n < changedLocs.Count; n++)
            {
                // Each entry must be a boxed Point, because the unboxing cast throws
                // InvalidCastException for anything else.
                Point point = (Point)changedLocs[n];
                DNASample changedSample = this.GetSample(point.X + 1, point.Y + 1) as DNASample;
                if (changedSample == null || changedSample.Name == null || changedSample.Name.Length <= 0)
                {
                    continue;
                }

                // The clearing is done on the sample at the changed location itself, before the
                // scan. When the scan reaches that same sample, it finds nothing left to copy.
                if (changedSample.SampleType != eDNASampleType.Unknown &&
                    changedSample.CompareRefToID != null && changedSample.CompareRefToID.Length > 0)
                {
                    changedSample.CompareRefToID = null;
                    modified = true;
                }

                for (int row = 0; row < iNumberOfRows; row++)
                {
                    for (int col = 0; col < iNumberOfColumns; col++)
                    {
                        DNASample curSample = this.GetSample(col + 1, row + 1) as DNASample;
                        if (curSample == null || changedSample.Name != curSample.Name)
                        {
                            continue;
                        }

                        if (changedSample.SampleType != curSample.SampleType)
                        {
                            curSample.SampleType = changedSample.SampleType;
                            modified = true;
                        }

                        // Reference wells get their link cleared and take the changed sample's
                        // relative concentration, as in the list overload.
                        if (curSample.SampleType == eDNASampleType.Reference)
                        {
                            if (curSample.CompareRefToID != null && curSample.CompareRefToID.Length > 0)
                            {
                                curSample.CompareRefToID = null;
                                modified = true;
                            }

                            if (changedSample.dRelativeConcentration != curSample.dRelativeConcentration)
                            {
                                curSample.dRelativeConcentration = changedSample.dRelativeConcentration;
                                modified = true;
                            }
                        }

                        if (curSample.SampleType != eDNASampleType.Reference)
                        {
                            bool changeCompareID = (changedSample.CompareRefToID == null ||
                                changedSample.CompareRefToID.Length == 0);
                            bool targetCompareID = (curSample.CompareRefToID == null ||
                                curSample.CompareRefToID.Length == 0);

                            // A link is copied when exactly one side is empty or when both are set
                            // but differ; two empty links leave the well as it is.
                            if (changeCompareID != targetCompareID)
                            {
                                curSample.CompareRefToID = changedSample.CompareRefToID;
                                modified = true;
                            }
                            else if (!targetCompareID && !changeCompareID &&
                                changedSample.CompareRefToID != curSample.CompareRefToID)
                            {
                                curSample.CompareRefToID = changedSample.CompareRefToID;
                                modified = true;
                            }
                        }
                    }
                }
            }
            // True if the sample at any changed location, or any same-named well, was altered.
            return modified;
        }

    }
}
