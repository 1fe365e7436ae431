/*
 * Builds, for a chip run, the image position of every chamber grouped by sample, and serves the
 * positions in image order or inlet order. ChipSamplesIterator's constructor reads the sample and
 * assay counts and sets the chamber grid size. It then creates one SampleChambersIterator per
 * sample image index, with its inlet index and two location lists. A second list holds those
 * objects ordered by inlet index. The Ordering property picks, at each access, which list is read,
 * on the outer object and separately on each inner one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Iterator for each sample inlet in a PrilaZo chip run.
    /// </summary>
    public class SampleChambersIterator : IEnumerable
    {
        /// <summary>
        /// Index of inlet of Sample. The index is according to image coordinates.
        /// </summary>
        public int SampleInletIndex { get; set; }

        /// <summary>
        /// Chamber locations of the Sample in normalized image pixel coordinates.
        /// </summary>
        public List<Point> ChamberLocations { get; set; }

        /// <summary>
        /// Chamber locations of the Sample in normalized image pixel coordinates ordered by Assay inlet index.
        /// </summary>
        public List<Point> ChamberLocationsByInletOrder { get; set; }

        /// <summary>
        /// ChamberOrder selects ChamberLocations; any other value selects
        /// ChamberLocationsByInletOrder.
        /// </summary>
        private ChipIteratorOrdering ordering;
        public ChipIteratorOrdering Ordering
        {
            get { return ordering; }
            set { ordering = value; }
        }

        /// <summary>
        /// Looks up one chamber in the list picked by Ordering. An i below 0, or at or past Count,
        /// throws a plain Exception. A new instance whose lists were never filled throws
        /// NullReferenceException.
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
        /// Implementation of IEnumerable.GetEnumerator() method. Return chamber locations in sample.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The body runs at the first MoveNext, so Ordering is read then, not when
            // GetEnumerator is called.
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
    /// Sample chambers iterator for a chip run. Also provided methods to access specific chamber data.
    /// </summary>
    public class ChipSamplesIterator : ChipIteratorBase
    {
        /// <summary>
        /// The same SampleChambersIterator objects are kept in sample image order and in sample
        /// inlet order. Both lists stay empty if Initialize returns early.
        /// </summary>
        private List<SampleChambersIterator> sampleChambersIterators = new List<SampleChambersIterator>();
        private List<SampleChambersIterator> sampleChambersIteratorsByInletOrder = new List<SampleChambersIterator>();

        /// <summary>
        /// Number of samples counted by inlets on x axis.
        /// </summary>
        public int NumberOfSamples { get; set; }

        /// <summary>
        /// Number of assays per sample counted by inlets on y axis.
        /// </summary>
        public int NumberOfAssaysPerSample { get; set; }

        /// <summary>
        /// Number of samples per assay counted by inlets on y axis.
        /// </summary>
        public int NumberOfSamplesPerAssay { get; set; }

        /// <summary>
        /// With ChamberOrder, i is the sample image index; otherwise it is the sample inlet index.
        /// An out-of-range i throws a plain Exception.
        /// </summary>
        public SampleChambersIterator this[int i]
        {
            get
            {
                List<SampleChambersIterator> chambersIteratorsToReturn = null;
                if (Ordering == ChipIteratorOrdering.ChamberOrder)
                {
                    chambersIteratorsToReturn = sampleChambersIterators;
                }
                else
                {
                    chambersIteratorsToReturn = sampleChambersIteratorsByInletOrder;
                }

                if (i < 0 || i > chambersIteratorsToReturn.Count - 1)
                {
                    throw new Exception("Index out of bound in ChipAssaysIterator indexer.");
                }
                return chambersIteratorsToReturn[i];
            }
        }

        public ChipSamplesIterator(ChipRun chipRun)
        {
            this.chipRun = chipRun;
            Initialize();
        }

        /// <summary>
        /// Deferred: GetIterators runs at the first MoveNext, and the yielded items are the inner
        /// iterators themselves.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            var iteratorsToEnumrate = GetIterators();

            foreach (SampleChambersIterator sampleChambersIterator in iteratorsToEnumrate)
            {
                yield return sampleChambersIterator;
            }
        }

        private List<SampleChambersIterator> GetIterators()
        {
            List<SampleChambersIterator> iterators = null;
            if (Ordering == ChipIteratorOrdering.ChamberOrder)
            {
                iterators = sampleChambersIterators;
            }
            else
            {
                iterators = sampleChambersIteratorsByInletOrder;
            }

            return iterators;
        }

        /// <summary>
        /// Returns early when there is no run or camera, leaving all counts at 0 and both lists
        /// empty. Otherwise the counts and chamberDimensions must be set before chamber placement
        /// reads them.
        /// </summary>
        private void Initialize()
        {
            if (chipRun == null || chipRun.CCDCamera == null)
            {
                return;
            }
            SetDimensions();
            SetupChamberLocationsHierarchy();
        }

        private void SetDimensions()
        {
            NumberOfSamples = chipRun.chipDefinition.sampleContainer.iNumberOfWells;
            NumberOfAssaysPerSample = chipRun.chipDefinition.reagentContainer.iNumberOfWells;
            // Comes from the same well count as NumberOfSamples, so the two match after
            // SetDimensions; GenerateChamberLocation reads this one.
            NumberOfSamplesPerAssay = chipRun.chipDefinition.sampleContainer.iNumberOfWells;

            SetChamberDimensions();
        }

        /// <summary>
        /// Calculate location of each chamber according to image coordinates and setup two dimensional data lists.
        /// </summary>
        private void SetupChamberLocationsHierarchy()
        {
            // Each sample gets its inlet index before its locations. Inlet ordering runs only
            // after every sample exists, because it scans their SampleInletIndex values.
            sampleChambersIterators = new List<SampleChambersIterator>();
            for (int sampleImageIndex = 0; sampleImageIndex < NumberOfSamples; sampleImageIndex++)
            {
                SampleChambersIterator sampleChambersIterator = new SampleChambersIterator();
                SetSampleInletIndex(sampleChambersIterator, sampleImageIndex);
                SetAssayChamberLocationsPerSample(sampleChambersIterator, sampleImageIndex);

                sampleChambersIterators.Add(sampleChambersIterator);
            }
            SetupSampleChambersIteratorByInletOrder();
        }

        /// <summary>
        /// Builds a SampleLocator for every sample with the rounded camera rotation, and uses its
        /// ImageToInlet result as that sample's inlet index.
        /// </summary>
        private void SetSampleInletIndex(SampleChambersIterator sampleChambersIterator, int sampleImageIndex)
        {
            int cameraRotation = GetCameraRotation();
            SampleLocator sampleLocator = new SampleLocator(chipRun.chipDefinition, cameraRotation);
            int sampleInletIndex = sampleLocator.ImageToInlet(sampleImageIndex);
            sampleChambersIterator.SampleInletIndex = sampleInletIndex;
        }

        private void SetAssayChamberLocationsPerSample(SampleChambersIterator sampleChambersIterator, int sampleImageIndex)
        {
            List<int> assayInletOrders = new List<int>();

            sampleChambersIterator.ChamberLocations = new List<Point>();
            int cameraRotation = GetCameraRotation();
            AssayLocator assayLocator = new AssayLocator(chipRun.chipDefinition, cameraRotation);
            // Records a location and an assay inlet index for each assay image position; the
            // second loop uses the inlet list to reorder the locations.
            for (int assayImageIndex = 0; assayImageIndex < NumberOfAssaysPerSample; assayImageIndex++)
            {
                Point chamberLocation = GenerateChamberLocation(assayImageIndex, sampleImageIndex);
                sampleChambersIterator.ChamberLocations.Add(chamberLocation);

                int assayInletIndex = assayLocator.ImageToInlet(assayImageIndex);
                assayInletOrders.Add(assayInletIndex);
            }

            sampleChambersIterator.ChamberLocationsByInletOrder = new List<Point>();
            // For inlet k, takes the location at the first image position whose assay inlet is k.
            // Example: assayInletOrders [1, 2, 0] gives the locations at positions 2, 0 and 1.
            for (int assayInletIndex = 0; assayInletIndex < NumberOfAssaysPerSample; assayInletIndex++)
            {
                Point chamberLocation = GetChamberLocationsByAssayInletIndex(sampleChambersIterator, assayInletOrders, assayInletIndex);
                sampleChambersIterator.ChamberLocationsByInletOrder.Add(chamberLocation);
            }
        }

        /// <summary>
        /// With assays as image columns, x is the assay and y the sample; assays past the last
        /// chamber column wrap to x modulo the grid width and move down one block. With assays as
        /// rows, x is the sample and y the assay, and samples past the last column wrap the same
        /// way and move down one block. Example: width 24, 48 assays, 16 chambers per block, assay
        /// 30 and sample 2 give (6, 18). Converted runs never wrap.
        /// </summary>
        private Point GenerateChamberLocation(int assayImageIndex, int sampleImageIndex)
        {
            int x = -1;
            int y = -1;

            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;
            bool isConvertedMoreSampleChipRun = chipRun.IsConvertedMoreSampleChipRun();
            // Block height in image rows is the per-block Y count, or the X count when the image
            // is turned 90 or 270 degrees.
            int numOfChambersPerBlock = chamberInfo.NumOfChambersPerBlock.Y;
            if (IsCameraRotated90or270Degrees())
            {
                numOfChambersPerBlock = chamberInfo.NumOfChambersPerBlock.X;
            }
            if (IsAssaysAsImageColumns())
            {
                x = assayImageIndex;
                y = sampleImageIndex;
                if (!isConvertedMoreSampleChipRun && NumberOfAssaysPerSample > chamberDimensions.X && assayImageIndex > chamberDimensions.X - 1)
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
                    y = y + numOfChambersPerBlock;
                }
            }
            return new Point(x, y);
        }

        /// <summary>
        /// Linear search. If no position has this inlet, indx reaches Count and the List indexer
        /// throws ArgumentOutOfRangeException. A repeated inlet index resolves to its first
        /// position.
        /// </summary>
        private Point GetChamberLocationsByAssayInletIndex(SampleChambersIterator sampleChambersIterator, List<int> assayInletOrders, int assayInletIndex)
        {
            int indx = 0;
            foreach (int assayInletOrder in assayInletOrders)
            {
                if (assayInletIndex == assayInletOrder)
                {
                    break;
                }
                indx++;
            }
            return sampleChambersIterator.ChamberLocations[indx];
        }

        /// <summary>
        /// For each inlet 0 to NumberOfSamples-1, picks the first sample iterator with that index
        /// and throws if one is missing. With exactly NumberOfSamples iterators, this succeeds only
        /// when their inlet indices cover the range once each.
        /// </summary>
        private void SetupSampleChambersIteratorByInletOrder()
        {
            sampleChambersIteratorsByInletOrder = new List<SampleChambersIterator>();
            for (int inletIndex = 0; inletIndex < NumberOfSamples; inletIndex++)
            {
                SampleChambersIterator sampleChambersIteratorFound = null;
                foreach (SampleChambersIterator sampleChambersIterator in sampleChambersIterators)
                {
                    if (sampleChambersIterator.SampleInletIndex == inletIndex)
                    {
                        sampleChambersIteratorFound = sampleChambersIterator;
                        break;
                    }
                }

                if (sampleChambersIteratorFound == null)
                {
                    throw new Exception("Can't find matched sample inlet index in ChipAssaysIterator.SetupChamberLocationsHierarchy() method.");
                }
                sampleChambersIteratorsByInletOrder.Add(sampleChambersIteratorFound);
            }
        }
    }
}
