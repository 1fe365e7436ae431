/*
 * Records how the input chip runs of a combined 2D result are placed: one lattice point per run,
 * indexed by run number, plus ordered key lists for the sample and reagent axes. Every lookup
 * scans linearly and returns the first matching index, or -1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This class captures the configuration of a specific Combined2D result. 
    /// </summary>
    public class Combined2DConfiguration
    {
        private Point[] latticeLocations;
        private List<string> sampleAxisKeys = new List<string>();
        private List<string> reagentAxisKeys = new List<string>();

        public Combined2DConfiguration(int numberOfChipRun)
        {
            // The array length is fixed at numberOfChipRun, and every entry starts at Point.Empty
            // (0,0). LatticeLocations hands out the array itself, so callers fill in positions in
            // place.
            latticeLocations = new Point[numberOfChipRun];
            for (int i = 0; i < numberOfChipRun; i++)
            {
                LatticeLocations[i] = Point.Empty; 
            }
        }

        public bool ReagentsInX { get; set; }

        public Point[] LatticeLocations => latticeLocations;

        public List<string> SampleAxisKeys
        {
            get => sampleAxisKeys;
            set => sampleAxisKeys = value;
        }

        public List<string> ReagentAxisKeys
        {
            get => reagentAxisKeys;
            set => reagentAxisKeys = value;
        }

        public int NumberOfSampleAxisChipRuns => sampleAxisKeys.Count;
        public int NumberOfReagentAxisChipRuns => reagentAxisKeys.Count;

        public bool Is2DMatching
        {
            get
            {
                // True only when both axis key lists are empty.
                return (sampleAxisKeys.Count == 0) && (reagentAxisKeys.Count == 0);
            }
        }

        /// <summary>
        /// Because unset entries stay at (0,0), a query for (0,0) matches the first run that has
        /// not been placed yet.
        /// </summary>
        public int GetInputChipRunIndexFromLatticePoint(Point latticeLocation)
        {
            int n = LatticeLocations.Length;
            if (n < 1) { return -1; }
            int lX = latticeLocation.X;
            int lY = latticeLocation.Y;
            for (int i = 0; i < n; i++)
            {
                if (latticeLocations[i].X == lX && latticeLocations[i].Y == lY)
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetSampleAxisChipRunIndex(string sampleKey)
        {
            // Keys are compared with case-sensitive string equality, and the first match wins; the
            // reagent lookup below works the same way.
            for (int i = sampleAxisKeys.Count, j = 0; j < i; j++)
            {
                if (sampleAxisKeys[j].Equals(sampleKey))
                {
                    return j;
                }
            }
            return -1;
        }

        public int GetReagentAxisChipRunIndex(string reagentKey)
        {
            for (int i = reagentAxisKeys.Count, j = 0; j < i; j++)
            {
                if (reagentAxisKeys[j].Equals(reagentKey))
                {
                    return j;
                }
            }
            return -1;
        }
    }
}
