/*
 * Builds, for a chip run, the image position of every chamber grouped by assay, and serves the
 * positions in either image order or inlet order. ChipAssaysIterator's constructor runs
 * Initialize. Initialize makes an AssayLocator from the camera rotation, reads the assay and
 * sample counts and sets the chamber grid size. It then creates one AssayChambersIterator per
 * assay image index and fills its two location lists. Afterwards a second list holds the same
 * AssayChambersIterator objects sorted by inlet index. The Ordering property picks, at each
 * access, which list the indexer and enumerator read, on the outer object and separately on each
 * inner one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Iterator for each Assay inlet in a PrilaZo chip run.
    /// </summary>
    public class AssayChambersIterator : IEnumerable
    {
        /// <summary>
        /// Index of inlet of Assay. The index is according to image coordinates.
        /// </summary>
        public int AssayInletIndex { get; set; }

        /// <summary>
        /// Chamber locations of the Assay in normalized image pixel coordinates.
        /// </summary>
        public List<Point> ChamberLocations { get; set; }

        /// <summary>
        /// Chamber locations of the Assay in normalized image pixel coordinates ordered by sample inlet index.
        /// </summary>
        public List<Point> ChamberLocationsByInletOrder { get; set; }

        /// <summary>
        /// Chooses the list that the indexer and enumerator read: ChamberOrder picks
        /// ChamberLocations, and any other value picks ChamberLocationsByInletOrder. It is separate
        /// from the Ordering of the ChipAssaysIterator that holds this object.
        /// </summary>
        private ChipIteratorOrdering ordering;
        public ChipIteratorOrdering Ordering
        {
            get { return ordering; }
            set { ordering = value; }
        }

        /// <summary>
        /// Looks up one chamber in the list picked by Ordering. An index below 0, or at or past
        /// Count, throws a plain Exception rather than ArgumentOutOfRangeException. Both lists stay
        /// null until ChipAssaysIterator fills them, so a newly built instance throws
        /// NullReferenceException here.
        /// </summary>
        public Point this[int i]
        {
            get
            {
                List<Point> chamberLocationsToReturn = null;
                if (Ordering == ChipIteratorOrdering.ChamberOrder)
                {
                    chamberLocationsToReturn = ChamberLocations;
                }
                else
                {
                    chamberLocationsToReturn = ChamberLocationsByInletOrder;
                }

                if (i < 0 || i > chamberLocationsToReturn.Count - 1)
                {
                    throw new Exception("Index out of bound in ChipAssaysIterator indexer.");
                }
                return chamberLocationsToReturn[i];
            }
        }

        /// <summary>
        /// Implementation of IEnumerable.GetEnumerator() method. Return chamber locations in assay.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // As an iterator method, this body runs only at the first MoveNext. The list is
            // therefore picked from Ordering at that moment, not when GetEnumerator is called.
            List<Point> chamberLocationsToNumerate = null;
            if (Ordering == ChipIteratorOrdering.ChamberOrder)
            {
                chamberLocationsToNumerate = ChamberLocations;
            }
            else
            {
                chamberLocationsToNumerate = ChamberLocationsByInletOrder;
            }

            foreach (Point point in chamberLocationsToNumerate)
            {
                yield return point;
            }
        }

        public void ResetOrdering()
        {
            Ordering = ChipIteratorOrdering.ChamberOrder;
        }
    }

    /// <summary>
    /// Assay chambers iterator for a chip run. Also provided methods to access specific chamber data.
    /// </summary>
    public class ChipAssaysIterator : ChipIteratorBase
    {
        /// <summary>
        /// Both lists hold the same AssayChambersIterator objects, this one in assay image order
        /// and the next in assay inlet order. They stay empty if Initialize returns early.
        /// </summary>
        private List<AssayChambersIterator> assayChambersIterators = new List<AssayChambersIterator>();
        private List<AssayChambersIterator> assayChambersIteratorsByInletOrder = new List<AssayChambersIterator>();

        /// <summary>
        /// Number of assays counted by inlets on x axis.
        /// </summary>
        public int NumberOfAssays { get; set; }

        /// <summary>
        /// Number of samples per assay counted by inlets on y axis.
        /// </summary>
        public int NumberOfSamplesPerAssay { get; set; }

        /// <summary>
        /// With ChamberOrder, i is the assay image index; otherwise it is the assay inlet index. An
        /// i outside the list throws a plain Exception.
        /// </summary>
        public AssayChambersIterator this[int i]
        {
            get
            {
                List<AssayChambersIterator> chambersIteratorsToReturn = null;
                if (Ordering == ChipIteratorOrdering.ChamberOrder)
                {
                    chambersIteratorsToReturn = assayChambersIterators;
                }
                else
                {
                    chambersIteratorsToReturn = assayChambersIteratorsByInletOrder;
                }

                if (i < 0 || i > chambersIteratorsToReturn.Count - 1)
                {
                    throw new Exception("Index out of bound in ChipAssaysIterator indexer.");
                }
                return chambersIteratorsToReturn[i];
            }
        }

        /// <summary>
        /// Set only by Initialize, so it stays null when the run or its camera is null.
        /// </summary>
        public AssayLocator assayLocator;
        public AssayLocator AssayLocator { get { return assayLocator; } }

        public ChipAssaysIterator(ChipRun chipRun)
        {
            this.chipRun = chipRun;
            Initialize();
        }

        /// <summary>
        /// Deferred like the inner enumerator: GetIterators runs at the first MoveNext, and the
        /// yielded items are the inner iterators themselves, so callers can set their Ordering.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            var iteratorsToEnumrate = GetIterators();

            foreach (AssayChambersIterator assayChambersIterator in iteratorsToEnumrate)
            {
                yield return assayChambersIterator;
            }
        }

        private List<AssayChambersIterator> GetIterators()
        {
            List<AssayChambersIterator> iterators = null;
            if (Ordering == ChipIteratorOrdering.ChamberOrder)
            {
                iterators = assayChambersIterators;
            }
            else
            {
                iterators = assayChambersIteratorsByInletOrder;
            }

            return iterators;
        }

        /// <summary>
        /// Returns without building anything when the run or its camera is missing, which leaves
        /// the counts at 0, the lists empty and AssayLocator null. SetDimensions must run before
        /// SetupChamberLocationsHierarchy because the placement code reads the counts and
        /// chamberDimensions.
        /// </summary>
        private void Initialize()
        {
            if (chipRun == null || chipRun.CCDCamera == null)
            {
                return;
            }
            int cameraRotation = GetCameraRotation();
            assayLocator = new AssayLocator(chipRun.chipDefinition, cameraRotation);
            SetDimensions();
            SetupChamberLocationsHierarchy();
        }

        /// <summary>
        /// The assay count comes from the reagent container's well count, and the samples per assay
        /// from the sample container's well count.
        /// </summary>
        private void SetDimensions()
        {
            NumberOfAssays = chipRun.chipDefinition.reagentContainer.iNumberOfWells;
            NumberOfSamplesPerAssay = chipRun.chipDefinition.sampleContainer.iNumberOfWells;

            SetChamberDimensions();
        }

        /// <summary>
        /// Calculate location of each chamber according to image coordinates and setup two dimensional data lists.
        /// </summary>
        private void SetupChamberLocationsHierarchy()
        {
            // Each assay gets its inlet index and lower-block row before its locations are made,
            // because the row layout of GenerateChamberLocation needs that row.
            assayChambersIterators = new List<AssayChambersIterator>();
            for (int assayImageIndex = 0; assayImageIndex < NumberOfAssays; assayImageIndex++)
            {
                AssayChambersIterator assayChambersIterator = new AssayChambersIterator();
                // Reset for each assay. A value of -1 means either that the layout needs no lower
                // block or that no matching image index was found.
                int lowerBlockAssayImageIndex = -1;
                SetAssayInletIndex(assayChambersIterator, assayImageIndex, ref lowerBlockAssayImageIndex);
                SetSampleChamberLocationsPerAssay(assayChambersIterator, assayImageIndex, lowerBlockAssayImageIndex);

                assayChambersIterators.Add(assayChambersIterator);
            }
            // Must run after the loop, because inlet ordering reads AssayInletIndex from every
            // finished iterator.
            SetupAssayChambersIteratorByInletOrder();
        }

        private void SetAssayInletIndex(AssayChambersIterator assayChambersIterator, int assayImageIndex, ref int lowerBlockAssayImageIndex)
        {
            int assayInletIndex = assayLocator.ImageToInlet(assayImageIndex);
            assayChambersIterator.AssayInletIndex = assayInletIndex;

            // Only the row layout with fewer assays than chamber rows needs a second row for an
            // assay. Image indices NumberOfAssays to 2*NumberOfAssays-1 are searched for the first
            // one mapping to the same inlet, and that index becomes the row for the wrapped
            // chambers. Example: with 24 assays, if image index 30 maps to the same inlet as image
            // index 6, assay 6 gets 30.
            if (!IsAssaysAsImageColumns() && NumberOfAssays < chamberDimensions.Y)
            {
                for (int index = NumberOfAssays; index < 2 * NumberOfAssays; index++)
                {
                    int inletIndex = assayLocator.ImageToInlet(index);
                    if (assayInletIndex == inletIndex)
                    {
                        lowerBlockAssayImageIndex = index;
                        break;
                    }
                }
            }
        }

        private void SetSampleChamberLocationsPerAssay(AssayChambersIterator assayChambersIterator, int assayImageIndex, int lowerBlockAssayImageIndex)
        {
            List<int> sampleInletOrders = new List<int>();

            assayChambersIterator.ChamberLocations = new List<Point>();
            // Uses the same rounding as GetCameraRotation (add 0.5, then truncate, so 89.7 gives
            // 90), but reads the camera directly.
            int cameraRotation = (int)(chipRun.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            SampleLocator sampleLocator = new SampleLocator(chipRun.chipDefinition, cameraRotation);
            for (int sampleImageIndex = 0; sampleImageIndex < NumberOfSamplesPerAssay; sampleImageIndex++)
            {
                Point chamberLocation = GenerateChamberLocation(assayImageIndex, sampleImageIndex, lowerBlockAssayImageIndex);
                assayChambersIterator.ChamberLocations.Add(chamberLocation);

                // Records which sample inlet each image position belongs to; the second loop
                // inverts this mapping.
                int sampleInletIndex = sampleLocator.ImageToInlet(sampleImageIndex);
                sampleInletOrders.Add(sampleInletIndex);
            }

            assayChambersIterator.ChamberLocationsByInletOrder = new List<Point>();
            // For inlet k, takes the location at the first image position whose sample inlet is k.
            // Example: sampleInletOrders [2, 0, 1] gives the locations at image positions 1, 2 and
            // 0.
            for (int sampleInletIndex = 0; sampleInletIndex < NumberOfSamplesPerAssay; sampleInletIndex++)
            {
                Point chamberLocation = GetChamberLocationsBySampleInletIndex(assayChambersIterator, sampleInletOrders, sampleInletIndex);
                assayChambersIterator.ChamberLocationsByInletOrder.Add(chamberLocation);
            }
        }

        /// <summary>
        /// Maps an assay and sample image index to a chamber grid point. With assays as columns, x
        /// is the assay and y the sample; assays past the last column wrap to x modulo the width
        /// and move down one block. Example: width 24, 48 assays, 16 chambers per block, assay 30
        /// and sample 2 give (6, 18). With assays as rows, x is the sample and y the assay; samples
        /// past the last column wrap onto row lowerBlockAssayImageIndex. Converted runs never wrap.
        /// </summary>
        private Point GenerateChamberLocation(int assayImageIndex, int sampleImageIndex, int lowerBlockAssayImageIndex)
        {
            int x = -1;
            int y = -1;

            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;
            bool isConvertedMoreSampleChipRun = chipRun.IsConvertedMoreSampleChipRun();
            // Block height in image rows is the per-block Y count, or the X count when the image
            // is turned 90 or 270 degrees, matching the swap in chamberDimensions.
            int numOfChambersPerBlock = chamberInfo.NumOfChambersPerBlock.Y;
            if (IsCameraRotated90or270Degrees())
            {
                numOfChambersPerBlock = chamberInfo.NumOfChambersPerBlock.X;
            }
            if (IsAssaysAsImageColumns())
            {
                x = assayImageIndex;
                y = sampleImageIndex;
                if (!isConvertedMoreSampleChipRun && NumberOfAssays > chamberDimensions.X && assayImageIndex > chamberDimensions.X - 1)
                {
                    x = assayImageIndex % chamberDimensions.X;
                    y = y + numOfChambersPerBlock;
                }
            }
            else
            {
                x = sampleImageIndex;
                y = assayImageIndex;
                if (!isConvertedMoreSampleChipRun && NumberOfSamplesPerAssay > chamberDimensions.X && sampleImageIndex > chamberDimensions.X - 1)
                {
                    x = sampleImageIndex % chamberDimensions.X;
                    y = lowerBlockAssayImageIndex;
                }
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Linear search for the first position whose inlet equals sampleInletIndex. With no match,
        /// indx ends at Count and the List indexer throws ArgumentOutOfRangeException.
        /// </summary>
        private Point GetChamberLocationsBySampleInletIndex(AssayChambersIterator assayChambersIterator, List<int> sampleInletOrders, int sampleInletIndex)
        {
            int indx = 0;
            foreach (int sampleInletOrder in sampleInletOrders)
            {
                if (sampleInletIndex == sampleInletOrder)
                {
                    break;
                }
                indx++;
            }
            return assayChambersIterator.ChamberLocations[indx];
        }

        /// <summary>
        /// For each inlet 0 to NumberOfAssays-1, picks the first iterator carrying that index and
        /// throws if none does. With exactly NumberOfAssays iterators, this succeeds only when
        /// their inlet indices cover the range once each.
        /// </summary>
        private void SetupAssayChambersIteratorByInletOrder()
        {
            assayChambersIteratorsByInletOrder = new List<AssayChambersIterator>();
            for (int inletIndex = 0; inletIndex < NumberOfAssays; inletIndex++)
            {
                AssayChambersIterator assayChambersIteratorFound = null;
                foreach (AssayChambersIterator assayChambersIterator in assayChambersIterators)
                {
                    if (assayChambersIterator.AssayInletIndex == inletIndex)
                    {
                        assayChambersIteratorFound = assayChambersIterator;
                        break;
                    }
                }

                if (assayChambersIteratorFound == null)
                {
                    throw new Exception("Can't find matched assay inlet index in ChipAssaysIterator.SetupChamberLocationsHierarchy() method.");
                }
                assayChambersIteratorsByInletOrder.Add(assayChambersIteratorFound);
            }
        }
    }
}
