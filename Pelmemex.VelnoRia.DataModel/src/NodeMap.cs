/*
 * Numbers the global nodes of a grid of n element rows by m element columns and records, for every
 * element, which global node each local node is. Nine-node elements share a (2n + 1) by (2m + 1)
 * lattice of nodes numbered row by row, so neighbouring elements reuse the nodes on their common
 * edges. LocalToGlobal places shape-function weights into matrix columns and reads nodal values
 * back.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// NodeMap - assigns nodes to elements in an ordered manner
    /// </summary>
    public class NodeMap
    {
        int n, m;
        int nen;
        int numberOfElements;
        int numberOfNodes;
        /// <summary>
        /// Indexed [element, local node], with elements in row-major order, e = row * m + column.
        /// </summary>
        int[,] localToGlobal;

        /// <summary>
        /// The local to global node indexes.
        /// </summary>
        public int[,] LocalToGlobal
        {
            get
            {
                return localToGlobal;
            }
        }

        /// <summary>
        /// The number of nodes.
        /// </summary>
        public int NumberOfNodes
        {
            get
            {
                return numberOfNodes;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeMap"/> class.
        /// </summary>
        /// <param name="n">The number of elements on the y-axis.</param>
        /// <param name="m">The number of elements on the x-axis.</param>
        /// <param name="nen">The number of nodes per element.</param>
        public NodeMap(int n, int m, int nen)
        {
            this.n = n;
            this.m = m;
            this.nen = nen;
            numberOfElements = this.n * this.m;

            // Only 4- and 9-node elements are accepted; the count decides both the number of nodes
            // and which mapping is built.
            if (nen == 4)
            {
                numberOfNodes = (this.n + 1) * (this.m + 1);
                Generate4NodeBicubicHermiteElementMapping();
            }
            else if (nen == 9)
            {
                int plotRows = this.n * 2 + 1;
                int plotCols = this.m * 2 + 1;
                // E.g. n = 2, m = 3 gives 5 * 7 = 35 nodes.
                numberOfNodes = plotRows * plotCols;
                Generate9NodeLagrageElementMapping();
            }
            else
            {
                throw new Exception("Number of element nodes not supported!");
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void Generate4NodeBicubicHermiteElementMapping()
        {
            localToGlobal = new int[numberOfElements, nen];

            // n = 2, m = 3, nen = 4

            // (2 + 1) * (3 + 1) = 12 nodes
            // Element numbers:
            //       0     1     2
            //   3 -----5---- 7----9
            //   |     |     |     |
            // 0 |     |     |     |
            //   1 -----4---- 6----8
            //   |     |     |     |
            // 1 |     |     |     |
            //   0 ----2---- 4----6

            int globalElementItr = 0;
            // Element (i, j) starts at (m + 1) * i + j, and corners 3 and 2 lie one stride of m +
            // 1 after corners 0 and 1.
            for (int i = 0; i < this.n; i++)
            {
                // Index to the beginning of the local element.
                int elementStartIndex = (this.m + 1) * i;
                for (int j = 0; j < this.m; j++)
                {
                    // Keep track of where the start of the element is.
                    // How to calculate - see above.
                    int localElementStartIndex = elementStartIndex + j;
                    localToGlobal[globalElementItr, 0] = localElementStartIndex;
                    localToGlobal[globalElementItr, 1] = localElementStartIndex + 1;
                    localToGlobal[globalElementItr, 2] = localElementStartIndex + (this.m + 1) + 1;
                    localToGlobal[globalElementItr, 3] = localElementStartIndex + (this.m + 1);

                    globalElementItr++;
                }
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void Generate9NodeLagrageElementMapping()
        {
            localToGlobal = new int[numberOfElements, nen];

            // n = 2, m = 3, nen = 9

            // (2 * 2 + 1) * (3 * 2 + 1) = 35 nodes

            int plotCols = this.m * 2 + 1;
            int globalElementItr = 0;
            for (int i = 0; i < n; i++)
            {
                // Each element row spans two lattice rows and each element column two lattice
                // columns, so element (i, j) starts at lattice index 2 * plotCols * i + 2 * j.
                int rowsPerElement = plotCols * 2;
                int elementStartIndex = rowsPerElement * i;

                for (int j = 0; j < m; j++)
                {
                    int colsPerElement = 2;
                    int localElementStartIndex = elementStartIndex + colsPerElement * j;

                    // Example with m = 3 (plotCols = 7): element 4, at row 1 and column 1, starts
                    // at 16 and gets nodes 16, 18, 32, 30, 17, 25, 31, 23, 24. These are the
                    // corners first, then the bottom, right, top and left midpoints, then the
                    // centre.
                    localToGlobal[globalElementItr, 0] = localElementStartIndex;
                    localToGlobal[globalElementItr, 1] = localElementStartIndex + 2;
                    localToGlobal[globalElementItr, 2] = localElementStartIndex + plotCols * 2 + 2;
                    localToGlobal[globalElementItr, 3] = localElementStartIndex + plotCols * 2;
                    localToGlobal[globalElementItr, 4] = localElementStartIndex + 1;
                    localToGlobal[globalElementItr, 5] = localElementStartIndex + plotCols + 2;
                    localToGlobal[globalElementItr, 6] = localElementStartIndex + plotCols * 2 + 1;
                    localToGlobal[globalElementItr, 7] = localElementStartIndex + plotCols;
                    localToGlobal[globalElementItr, 8] = localElementStartIndex + plotCols + 1;

                    globalElementItr++;
                }
            }
        }

        /// <summary>
        /// Globals the node to local node index.
        /// </summary>
        /// <param name="e">The global element.</param>
        /// <param name="N">The node.</param>
        /// <returns></returns>
        public int GlobalNodeToLocalNodeIndex(int e, int N)
        {
            // Linear search over the element's local nodes; returns -1 when global node N does not
            // belong to element e.
            for (int i = 0; i < nen; i++)
            {
                // if we find a matching node number, then return the i of the node
                if (localToGlobal[e, i] == N)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
