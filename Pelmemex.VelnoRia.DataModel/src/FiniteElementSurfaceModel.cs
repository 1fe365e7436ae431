/*
 * Fits a least-squares surface of nine-node biquadratic elements to a grid of chamber intensities
 * and uses it to find outliers. The constructor only records the grid and its size. Run then does
 * the following in order: it numbers the nodes, collects the usable intensities into a column
 * vector, and builds one shape-function row per usable chamber in the same order. It then solves
 * for the nodal values, evaluates the surface at every chamber, and lists chambers whose residual
 * falls far below the rest. Every later step needs Run to have finished.
 * InvalidateChamberIntensities writes the flags back into the caller's array, so the next Run
 * refits without those chambers.
 */
using DotNetMatrix;
using System;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// FiniteElementSurfaceModel
    /// </summary>
    public class FiniteElementSurfaceModel
    {
        /// <summary>
        /// Element counts: n rows of elements along y and m columns along x; an element number e is
        /// row * m + column.
        /// </summary>
        int n, m;
        /// <summary>
        /// Nodes per element, passed on to NodeMap; the shape-function code always reads nine local
        /// nodes per element, so only nen = 9 gives a working fit.
        /// </summary>
        int nen;
        /// <summary>
        /// Size of the nodal solution and column count of S_ia, taken from the node map, e.g. (2n +
        /// 1) * (2m + 1) = 35 for n = 2, m = 3.
        /// </summary>
        int numberOfNodes;
        int numberOfElements;

        (int intensity, double x, double y, bool invalid)[,] roxIntensity;
        /// <summary>
        /// Every chamber in the grid, usable or not; chambers are numbered row-major as i *
        /// inputDataColumns + j throughout this class.
        /// </summary>
        int numberOfDataPoints;
        /// <summary>
        /// Chambers that pass IsGoodData; this is the row count of both X_i and S_ia.
        /// </summary>
        int numberOfValidDataPoints;
        /// <summary>
        /// Maps a row-major chamber number to its row in X_i and S_ia, or -1 when the chamber is
        /// left out of the fit.
        /// </summary>
        int[] dataPointsToValidDataPointsMap;
        /// <summary>
        /// Column of measured intensities of the usable chambers, in row-major chamber order.
        /// </summary>
        GeneralMatrix X_i;
        /// <summary>
        /// One row per usable chamber holding the weights that turn nodal values into the surface
        /// value at that chamber, so S_ia * X_a approximates X_i.
        /// </summary>
        GeneralMatrix S_ia;
        int inputDataRows;
        int inputDataColumns;

        /// <summary>
        /// Built by GenerateNodeMap; turns element-local node numbers into columns of S_ia and rows
        /// of X_a.
        /// </summary>
        NodeMap nodeMap;

        (int elementIndex, double zai, double eta)[] nodalElementAndNaturalCoordinates;

        /// <summary>
        /// The predicted rox intensity.
        /// </summary>
        public (double intensity, double x, double y, bool invalid)[,] predictedROXIntensity;

        /// <summary>
        /// The solved vector in the linear system.
        /// </summary>
        public GeneralMatrix X_a;

        /// <summary>
        /// The indices of the chambers found to be invalid.
        /// </summary>
        public List<(int i, int j)> InvalidChamberIndices;

        /// <summary>
        /// The empty chamber upper bound.
        /// </summary>
        public int EMPTY_CHAMBER_UPPER_BOUND = 10000;

        /// <summary>
        /// Initializes a new instance of the <see cref="FiniteElementSurfaceModel"/> class.
        /// </summary>
        /// <param name="n">The number of elements on the y-axis.</param>
        /// <param name="m">The number of elements on the x-axis.</param>
        /// <param name="nen">The number of nodes per element.</param>
        /// <param name="constrainConstantSlope">If true, constrain the constant slope.</param>
        /// <param name="roxIntensity">The rox intensities.</param>
        public FiniteElementSurfaceModel(int n, int m, int nen, bool constrainConstantSlope, (int intensity, double x, double y, bool invalid)[,] roxIntensity)
        {
            // Example:
            // n = 2, m = 3, nen = 9

            // (2 * 2 + 1) * (3 * 2 + 1) = 35 nodes
            // Element numbers:
            //       0     1     2
            //
            //
            //   x -----     ------ x ----- x
            //   |           |      |       |
            // 0 |           |      |       |
            //   x -----     ------ x ----- x
            //
            //
            //   x -----     ------ x ----- x
            //   |           |      |       |
            // 1 |           |      |       |
            //   x -----     ------ x ----- x

            // number of elements is 2 * 3 = 6
            this.n = n;
            this.m = m;
            this.nen = nen;
            numberOfElements = this.n * this.m;

            // Arrays are reference types, so this keeps the caller's own array:
            // InvalidateChamberIntensities changes the caller's data, and changes the caller makes
            // are seen by the next Run.
            this.roxIntensity = roxIntensity;

            inputDataRows = this.roxIntensity.GetLength(0);
            inputDataColumns = this.roxIntensity.GetLength(1);
            // Counts every chamber, including ones later excluded; this sizes the per-chamber
            // lookup arrays.
            numberOfDataPoints = inputDataRows * inputDataColumns;
        }

        /// <summary>
        /// Runs the finite element solver.
        /// </summary>
        public void Run()
        {
            // DI: Tian, Zhihao, et al. "Finite element smoothing of noisy fluorescence background in 
            // DNA microarray images." IEEE/ACM Transactions on Computational Biology and Bioinformatics 
            // (TCBB) 9.4 (2012): 991-1003.
            //
            // +------------+
            // | Generate   |
            // |   node map |
            // +------------+
            //        |
            //        |
            // +------v------------+
            // | Form RHS/load     |
            // | vector (X_i)      |
            // +------|------------+
            //        |  +--------------+
            //        |  |              |
            // +------v--v----------+   |
            // | Form LHS/shape    |   |
            // | matrix (S_ia)     |   |
            // +-------------------+   |
            //        |                |
            // +------v------------+   |
            // | Solve for         <---+
            // |      X_a          |   
            // +-------------------+   

            GenerateNodeMap();
            // Must come after GenerateNodeMap and before FormLHS_ShapeMatrix, because the shape
            // matrix takes its row count from the valid count set here and its column count from
            // the node map.
            FormRHS_LoadVector();
            FormLHS_ShapeMatrix();
            // S_ia has one row per usable chamber and one column per global node, so when there
            // are more chambers than nodes the library's Solve returns the least-squares nodal
            // values; X_a is a column with one value per node.
            X_a = S_ia.Solve(X_i);

            // Calculate the predicted values at each chamber
            CalculatePredicted();

            // Only fills InvalidChamberIndices; the invalid flags in roxIntensity stay as they
            // were until InvalidateChamberIntensities is called.
            InvalidateChambers();
        }

        /// <summary>
        /// Builds the element-to-node numbering and records how many global nodes the solution has;
        /// NodeMap throws for element node counts other than 4 or 9.
        /// </summary>
        void GenerateNodeMap()
        {
            try
            {
                nodeMap = new NodeMap(n, m, nen);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            numberOfNodes = nodeMap.NumberOfNodes;
        }

        /// <summary>
        /// Gathers the intensities of usable chambers into X_i and records, for every chamber,
        /// which row of X_i (and of S_ia) it occupies.
        /// </summary>
        void FormRHS_LoadVector()
        {
            List<(double intensity, int index)> X_iList = new List<(double intensity, int index)>();
            // Advances for every chamber, usable or not, so the stored index is always the
            // row-major chamber number.
            int dataCounter = 0;
            for (int i = 0; i < inputDataRows; i++)
            {
                for (int j = 0; j < inputDataColumns; j++)
                {
                    (int intensity, double x, double y, bool invalid) roxItem = roxIntensity[i, j];
                    int intensity = roxItem.intensity;
                    bool invalid = roxItem.invalid;

                    // Chambers that are flagged or too dim are left out;
                    // SetInterpolationPerInputData applies the same test in the same loop order,
                    // so both passes pick the same chambers in the same sequence.
                    if (IsGoodData(invalid, intensity))
                    {
                        X_iList.Add((intensity, dataCounter));
                    }

                    dataCounter++;
                }
            }

            // Every chamber starts at -1 (not in the fit), and only usable ones are overwritten
            // below.
            dataPointsToValidDataPointsMap = new int[numberOfDataPoints];
            for (int i = 0; i < numberOfDataPoints; i++)
            {
                dataPointsToValidDataPointsMap[i] = -1;
            }

            numberOfValidDataPoints = X_iList.Count;

            int rows = numberOfValidDataPoints;
            // With no usable chambers this is a zero-row matrix and the solve in Run has nothing
            // to fit.
            X_i = new GeneralMatrix(rows, 1);

            int validDataCounter = 0;
            foreach ((double intensity, int index) x in X_iList)
            {
                X_i.Array[validDataCounter][0] = x.intensity;
                // Example: if chambers 0 and 2 are usable and chamber 1 is not, the map becomes
                // [0, -1, 1] and X_i holds the intensities of chambers 0 and 2.
                dataPointsToValidDataPointsMap[x.index] = validDataCounter;
                validDataCounter++;
            }
        }

        /// <summary>
        /// A chamber is fitted only when it is not flagged and its intensity is strictly above
        /// EMPTY_CHAMBER_UPPER_BOUND; with the default bound, 10000 is excluded and 10001 is kept.
        /// </summary>
        bool IsGoodData(bool invalid, int intensity)
        {
            return (!invalid && intensity > EMPTY_CHAMBER_UPPER_BOUND);
        }

        void FormLHS_ShapeMatrix()
        {
            int rows = numberOfValidDataPoints;
            // Starts zero-filled, which the accumulating writes of the shape-function routines
            // rely on.
            S_ia = new GeneralMatrix(rows, numberOfNodes);

            SetInterpolationPerInputData();
        }

        /// <summary>
        /// Finds each chamber's element and natural coordinates and caches them; for usable
        /// chambers it also adds shape-function weights into the next row of S_ia. Rows follow the
        /// same row-major order and filter as X_i, which keeps row k of S_ia paired with intensity
        /// k of X_i. The return value is the number of rows written, equal to
        /// numberOfValidDataPoints.
        /// </summary>
        int SetInterpolationPerInputData()
        {
            // The element grid is stretched over the bounding box of all chamber positions,
            // excluded chambers included.
            var xyRange = CalculateInputDataXYRanges();

            double minXRange = xyRange.minXRange;
            double maxXRange = xyRange.maxXRange;

            double minYRange = xyRange.minYRange;
            double maxYRange = xyRange.maxYRange;

            nodalElementAndNaturalCoordinates = new (int elementIndex, double zai, double eta)[numberOfDataPoints];

            int validDataCounter = 0;

            for (int i = 0; i < inputDataRows; i++)
            {
                // Index of beginning of row i
                int r = i * inputDataColumns;

                for (int j = 0; j < inputDataColumns; j++)
                {
                    (int intensity, double x, double y, bool invalid) roxItem = roxIntensity[i, j];
                    int intensity = roxItem.intensity;
                    double x_ij = roxItem.x;
                    double y_ij = roxItem.y;
                    bool invalid = roxItem.invalid;

                    int idx = r + j;
                    // Cached for every chamber, not only usable ones, so CalculatePredicted can
                    // evaluate the surface at excluded chambers too.
                    var zaiEta = nodalElementAndNaturalCoordinates[idx] = CalculateElementIndexAndNaturalCoordinates(x_ij, y_ij, xyRange);

                    int element = zaiEta.elementIndex;
                    double zai = zaiEta.zai;
                    double eta = zaiEta.eta;

                    bool setParam = IsGoodData(invalid, intensity);

                    if (setParam)
                    {
                        // Element numbers run row-major, so with m = 3 element 4 sits in row 1,
                        // column 1.
                        int elementRowIndex = element / this.m;
                        int elementColumnIndex = element % this.m;
                        // A chamber within tolerance of an element edge or corner has its weight
                        // shared with the neighbouring elements instead of going to one element
                        // alone.
                        BoundaryType boundaryType = GetBoundaryTypeForDataOnElementBoundary(zai, eta);
                        SetShapeMatrixByBoundaryType(elementRowIndex, elementColumnIndex, boundaryType, validDataCounter, element, zai, eta);

                        // Advances only for usable chambers, so it always matches the row order of
                        // X_i.
                        validDataCounter++;
                    }
                }

            }

            return validDataCounter;
        }

        (double minXRange, double maxXRange, double minYRange, double maxYRange) CalculateInputDataXYRanges()
        {
            // Starting from the opposite extremes lets the first chamber set all four bounds; an
            // empty grid returns these starting values unchanged.
            double minXRange = double.MaxValue;
            double maxXRange = double.MinValue;

            double minYRange = double.MaxValue;
            double maxYRange = double.MinValue;

            for (int i = 0; i < inputDataRows; i++)
            {
                for (int j = 0; j < inputDataColumns; j++)
                {
                    (int intensity, double x, double y, bool invalid) roxItem = roxIntensity[i, j];
                    double x_ij = roxItem.x;
                    double y_ij = roxItem.y;

                    if (x_ij < minXRange)
                    {
                        minXRange = x_ij;
                    }

                    if (x_ij > maxXRange)
                    {
                        maxXRange = x_ij;
                    }

                    if (y_ij < minYRange)
                    {
                        minYRange = y_ij;
                    }

                    if (y_ij > maxYRange)
                    {
                        maxYRange = y_ij;
                    }
                }

            }

            return (minXRange, maxXRange, minYRange, maxYRange);
        }

        (int elementIndex, double zai, double eta) CalculateElementIndexAndNaturalCoordinates(double x, double y, (double minXRange, double maxXRange, double minYRange, double maxYRange) xyRange)
        {
            // calculate the natural coordinate
            // -1 <= eta, zai <= 1
            // Note: see the Finite Element notebook to generate the global coordinates
            //       to local natural coordinates equations. The notebook
            //       is in the ROX Intensity Prediction directory.

            double xRange = (xyRange.maxXRange - xyRange.minXRange) / this.m;
            // Each of the m element columns covers an equal share xRange of the bounding box; x is
            // shifted so the box starts at 0.
            x -= xyRange.minXRange;
            // Truncation picks the column: with x from 0 to 30 and m = 3, xRange = 10, so x = 25
            // falls in column 2.
            int element_j = (int)(x / xRange);
            // Only the chamber at the largest x gives exactly m; it is folded into the last
            // column, where it lands on that element's right edge.
            if (element_j == m) // could be at the end of the range
            {
                element_j--;
            }

            double element_j_offset = element_j * xRange;
            double x_prime = x - element_j_offset;

            double fillerXOffset = xRange / 2.0;
            // Maps the element's span 0..xRange onto -1..1. Continuing the example, x' = 25 - 20 =
            // 5 with half-width 5 gives zai = 0, the element centre, while x = 30 gives x' = 10
            // and zai = 1.
            double zai = (x_prime - fillerXOffset) / fillerXOffset;

            double yRange = (xyRange.maxYRange - xyRange.minYRange) / this.n;

            // Relative to center (0, 0), we need y to be at the bottom.
            y = xyRange.maxYRange - y;
            // Distance is measured down from the largest y, so element row 0 is the one at the top
            // of the bounding box, and eta = -1 is the edge of each element nearest that top.
            int element_i = (int)(y / yRange);
            // The chamber at the smallest y gives exactly n and is moved into the last element
            // row, at eta = 1.
            if (element_i == n) // could be at the end of the range
            {
                element_i--;
            }

            double element_i_offset = element_i * yRange;
            double y_prime = y - element_i_offset;

            double fillerYOffset = yRange / 2.0;
            double eta = (y_prime - fillerYOffset) / fillerYOffset;

            // Row-major element number, matching the element order used by NodeMap.
            return (element_i * m + element_j, zai, eta);
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        enum BoundaryType
        {
            /// <summary>
            /// Corner names follow the 0-3 sketch above, where "lower" means eta = -1 and "left"
            /// means zai = -1.
            /// </summary>
            LowerLeft,      // 0
            LowerRight,     // 1
            UpperRight,     // 2
            UpperLeft,      // 3
            Bottom,         // 4
            Right,          // 5
            Top,            // 6
            Left,           // 7
            Interior,       // 8
        }

        /// <summary>
        /// Classifies a point by the element edges it lies on, allowing 0.005 in natural
        /// coordinates. Corners are tested first, so a point close to two edges counts as a corner,
        /// not an edge. Anything not near an edge is Interior.
        /// </summary>
        BoundaryType GetBoundaryTypeForDataOnElementBoundary(double zai, double eta)
        {
            // Boundary can be:
            //      N0, N3 at x/zai = -1
            //      N1, N2 at x/zai = +1
            //      N0, N1 at y/eta = -1
            //      N3, N2 at y/eta = +1 

            // Margin of error to account for floating point error.
            double error = 0.005; // allowed difference

            if (Math.Abs(zai - (-1.0)) < error && Math.Abs(eta - (-1.0)) < error)
            {
                return BoundaryType.LowerLeft;
            }

            if (Math.Abs(zai - (1.0)) < error && Math.Abs(eta - (-1.0)) < error)
            {
                return BoundaryType.LowerRight;
            }

            if (Math.Abs(zai - (1.0)) < error && Math.Abs(eta - (1.0)) < error)
            {
                return BoundaryType.UpperRight;
            }

            if (Math.Abs(zai - (-1.0)) < error && Math.Abs(eta - (1.0)) < error)
            {
                return BoundaryType.UpperLeft;
            }

            if (Math.Abs(eta - (-1.0)) < error)
            {
                return BoundaryType.Bottom;
            }
            else if (Math.Abs(zai - (1.0)) < error)
            {
                return BoundaryType.Right;
            }
            else if (Math.Abs(eta - (1.0)) < error)
            {
                return BoundaryType.Top;
            }
            else if (Math.Abs(zai - (-1.0)) < error)
            {
                return BoundaryType.Left;
            }
            else // Interior
            {
                return BoundaryType.Interior;
            }
        }

        /// <summary>
        /// Sends the chamber to the routine that adds its weights into row validDataPointsCount of
        /// S_ia; interior points use this element alone, and boundary points are spread over every
        /// element sharing that edge or corner.
        /// </summary>
        void SetShapeMatrixByBoundaryType(int elementRowIndex, int elementColumnIndex, BoundaryType boundaryType, int validDataPointsCount, int e, double zai, double eta)
        {
            if (boundaryType == BoundaryType.Interior)
            {
                SetShapeMatrix(validDataPointsCount, e, zai: zai, eta: eta);
            }
            else if (boundaryType == BoundaryType.Bottom)
            {
                SetShapeMatrixBottomType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.Right)
            {
                SetShapeMatrixRightType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.Top)
            {
                SetShapeMatrixTopType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.Left)
            {
                SetShapeMatrixLeftType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.LowerLeft)
            {
                SetShapeMatrixLowerLeftType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.LowerRight)
            {
                SetShapeMatrixLowerRightType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.UpperRight)
            {
                SetShapeMatrixUpperRightType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.UpperLeft)
            {
                SetShapeMatrixUpperLeftType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void SetShapeMatrixBottomType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            // Row 0 has no element with a lower row number; otherwise element e - m shares this
            // eta = -1 edge as its own eta = +1 edge.
            bool hasElementsBelow = elementRowIndex > 0;

            double factorBelow = 1.0;
            if (hasElementsBelow)
            {
                // Each of the two elements gets half the weight, so the row still sums to 1.
                factorBelow = 0.5;
            }

            // eta is snapped to exactly -1 so the tolerance offset does not enter the weights. On
            // a shared edge only the three edge nodes have non-zero weights, and both elements map
            // them to the same global nodes with equal values. The two halves therefore add up to
            // the single-element row on the exact edge.
            SetShapeMatrix(validDataPointsCount, e, zai: zai, eta: -1.0, factorBelow);
            if (hasElementsBelow)
            {
                SetShapeMatrix(validDataPointsCount, e - m, zai: zai, eta: 1.0, factorBelow);
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void SetShapeMatrixRightType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            // The last element column has no right neighbour; otherwise element e + 1 shares this
            // zai = +1 edge as its zai = -1 edge, and the weight is halved between them as on the
            // bottom edge.
            bool hasElementsRight = elementColumnIndex < m - 1;

            double factorRight = 1.0;
            if (hasElementsRight)
            {
                factorRight = 0.5;
            }

            SetShapeMatrix(validDataPointsCount, e, zai: 1.0, eta: eta, factorRight);
            if (hasElementsRight)
            {
                SetShapeMatrix(validDataPointsCount, e + 1, zai: -1.0, eta: eta, factorRight);
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void SetShapeMatrixTopType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            // The eta = +1 edge is shared with element e + m in the next element row, except in
            // the last row.
            bool hasElementsAbove = elementRowIndex < n - 1;

            double factorAbove = 1.0;
            if (hasElementsAbove)
            {
                factorAbove = 0.5;
            }

            SetShapeMatrix(validDataPointsCount, e, zai: zai, eta: 1.0, factorAbove);
            if (hasElementsAbove)
            {
                SetShapeMatrix(validDataPointsCount, e + m, zai: zai, eta: -1.0, factorAbove);
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void SetShapeMatrixLeftType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            // The zai = -1 edge is shared with element e - 1, except in the first element column.
            bool hasElementsLeft = elementColumnIndex > 0;

            double factorLeft = 1.0;
            if (hasElementsLeft)
            {
                factorLeft = 0.5;
            }

            SetShapeMatrix(validDataPointsCount, e, zai: -1.0, eta: eta, factorLeft);
            if (hasElementsLeft)
            {
                SetShapeMatrix(validDataPointsCount, e - 1, zai: 1.0, eta: eta, factorLeft);
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void SetShapeMatrixLowerLeftType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            // A corner can touch up to four elements: this one, e - m, e - 1 and the diagonal e -
            // 1 - m.
            bool hasElementsBelow = elementRowIndex > 0;
            bool hasElementsLeft = elementColumnIndex > 0;

            double factorLowerLeft = 1.0;
            if (hasElementsBelow && hasElementsLeft)
            {
                // The weight is split evenly. Four elements get 0.25 each, two get 0.5, and a
                // corner of the whole grid keeps 1. Example: element 4 with m = 3 is at row 1,
                // column 1, so elements 4, 1, 3 and 0 each receive a quarter.
                factorLowerLeft = 0.25;
            }
            else if (hasElementsBelow || hasElementsLeft)
            {
                factorLowerLeft = 0.5;
            }

            // Each element is evaluated at the natural coordinates that this same corner has
            // within that element.
            SetShapeMatrix(validDataPointsCount, e, zai: -1.0, eta: -1.0, factorLowerLeft);
            if (hasElementsBelow)
            {
                SetShapeMatrix(validDataPointsCount, e - m, zai: -1.0, eta: 1.0, factorLowerLeft);
            }

            if (hasElementsLeft)
            {
                SetShapeMatrix(validDataPointsCount, e - 1, zai: 1.0, eta: -1.0, factorLowerLeft);
            }

            if (hasElementsBelow && hasElementsLeft)
            {
                SetShapeMatrix(validDataPointsCount, e - 1 - m, zai: 1.0, eta: 1.0, factorLowerLeft);
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void SetShapeMatrixLowerRightType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            // Same scheme as the lower-left corner, with the neighbours e - m, e + 1 and the
            // diagonal e + 1 - m.
            bool hasElementsBelow = elementRowIndex > 0;
            bool hasElementsRight = elementColumnIndex < m - 1;

            double factorLowerRight = 1.0;
            if (hasElementsBelow && hasElementsRight)
            {
                factorLowerRight = 0.25;
            }
            else if (hasElementsBelow || hasElementsRight)
            {
                factorLowerRight = 0.5;
            }

            SetShapeMatrix(validDataPointsCount, e, zai: 1.0, eta: -1.0, factorLowerRight);
            if (hasElementsBelow)
            {
                SetShapeMatrix(validDataPointsCount, e - m, zai: 1.0, eta: 1.0, factorLowerRight);
            }

            if (hasElementsRight)
            {
                SetShapeMatrix(validDataPointsCount, e + 1, zai: -1.0, eta: -1.0, factorLowerRight);
            }

            if (hasElementsBelow && hasElementsRight)
            {
                SetShapeMatrix(validDataPointsCount, e + 1 - m, zai: -1.0, eta: 1.0, factorLowerRight);
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void SetShapeMatrixUpperRightType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            // Neighbours are e + m, e + 1 and the diagonal e + 1 + m, with the weight split as for
            // the other corners.
            bool hasElementsAbove = elementRowIndex < n - 1;
            bool hasElementsRight = elementColumnIndex < m - 1;

            double factorUpperRight = 1.0;
            if (hasElementsAbove && hasElementsRight)
            {
                factorUpperRight = 0.25;
            }
            else if (hasElementsAbove || hasElementsRight)
            {
                factorUpperRight = 0.5;
            }

            SetShapeMatrix(validDataPointsCount, e, zai: 1.0, eta: 1.0, factorUpperRight);
            if (hasElementsAbove)
            {
                SetShapeMatrix(validDataPointsCount, e + m, zai: 1.0, eta: -1.0, factorUpperRight);
            }

            if (hasElementsRight)
            {
                SetShapeMatrix(validDataPointsCount, e + 1, zai: -1.0, eta: 1.0, factorUpperRight);
            }

            if (hasElementsAbove && hasElementsRight)
            {
                SetShapeMatrix(validDataPointsCount, e + 1 + m, zai: -1.0, eta: -1.0, factorUpperRight);
            }
        }

        //  3 --- 2
        //  |     |
        //  0 --- 1

        void SetShapeMatrixUpperLeftType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            // Elements e + m and e - 1 share this corner; the weight split follows the same count
            // of neighbours as the other corners.
            bool hasElementsAbove = elementRowIndex < n - 1;
            bool hasElementsLeft = elementColumnIndex > 0;

            double factorUpperLeft = 1.0;
            if (hasElementsAbove && hasElementsLeft)
            {
                factorUpperLeft = 0.25;
            }
            else if (hasElementsAbove || hasElementsLeft)
            {
                factorUpperLeft = 0.5;
            }

            SetShapeMatrix(validDataPointsCount, e, zai: -1.0, eta: 1.0, factorUpperLeft);
            if (hasElementsAbove)
            {
                SetShapeMatrix(validDataPointsCount, e + m, zai: -1.0, eta: -1.0, factorUpperLeft);
            }

            if (hasElementsLeft)
            {
                SetShapeMatrix(validDataPointsCount, e - 1, zai: 1.0, eta: 1.0, factorUpperLeft);
            }

            if (hasElementsAbove && hasElementsLeft)
            {
                SetShapeMatrix(validDataPointsCount, e - 1 + m, zai: 1.0, eta: -1.0, factorUpperLeft);
            }
        }

        /// <summary>
        /// Evaluates the nine shape functions at (zai, eta) in element e and adds them, scaled by
        /// factor, into row validDataPointsCount of S_ia; adding rather than overwriting lets
        /// several elements contribute to one row.
        /// </summary>
        void SetShapeMatrix(int validDataPointsCount, int e, double zai, double eta, double factor = 1.0)
        {
            FE_BiquadraticQ9 N = new FE_BiquadraticQ9((zai, eta));
            N.SetShapeMatrix(S_ia, validDataPointsCount, elementIndex: e, nodeMap: nodeMap, factor: factor);
        }

        /// <summary>
        /// Evaluates the fitted surface at every chamber, excluded ones included, from the element
        /// and natural coordinates cached by SetInterpolationPerInputData; each chamber's position
        /// and invalid flag are kept alongside.
        /// </summary>
        void CalculatePredicted()
        {
            predictedROXIntensity = new (double intensity, double x, double y, bool invalid)[inputDataRows, inputDataColumns];

            for (int i = 0; i < inputDataRows; i++)
            {
                // Index of beginning of row i
                int r = i * inputDataColumns;

                for (int j = 0; j < inputDataColumns; j++)
                {
                    int idx = r + j;
                    (int elementIndex, double zai, double eta) zaiEta = nodalElementAndNaturalCoordinates[idx];
                    int element = zaiEta.elementIndex;
                    double zai = zaiEta.zai;
                    double eta = zaiEta.eta;

                    FE_BiquadraticQ9 N = new FE_BiquadraticQ9((zai, eta));

                    // Weighted sum of the element's nine nodal values. A chamber on a shared edge
                    // is evaluated in its own element only, which gives the same value because
                    // neighbouring elements share the nodes on that edge.
                    double intensity = N.Interpolate(X_a, e: element, nodeMap: nodeMap);
                    (int intensity, double x, double y, bool invalid) roxItem = roxIntensity[i, j];
                    double x = roxItem.x;
                    double y = roxItem.y;
                    bool invalid = roxItem.invalid;

                    predictedROXIntensity[i, j] = (intensity, x, y, invalid);
                }

            }
        }

        /// <summary>
        /// Flags chambers whose residual (measured minus predicted) lies more than five population
        /// standard deviations below the mean residual. Mean and spread are taken over every
        /// chamber in the grid, including those left out of the fit, but chambers already flagged
        /// invalid are never listed. Example: mean 0 and σ = 200 give a threshold of -1000, so a
        /// chamber 1200 below its prediction is listed. Needs CalculatePredicted to have run.
        /// </summary>
        void InvalidateChambers()
        {
            // 1. Calculate error/residuals
            double[,] errors = new double[inputDataRows, inputDataColumns];
            errors.Initialize();
            double entryCount = 0;
            double errorSum = 0;
            double squaredErrorSum = 0;

            for (int i = 0; i < inputDataRows; i++)
            {
                for (int j = 0; j < inputDataColumns; j++)
                {
                    double intensity = predictedROXIntensity[i, j].intensity;
                    (int intensity, double x, double y, bool invalid) roxItem = roxIntensity[i, j];
                    int givenIntensity = roxItem.intensity;

                    double err = givenIntensity - intensity;
                    errors[i, j] = err;

                    errorSum += err;
                    squaredErrorSum += Math.Pow(err, 2.0);
                    entryCount += 1.0;
                }
            }

            // 2. Calculate error/residuals mean and standard deviation
            double errorMean = errorSum / entryCount;
            // Population standard deviation, from the mean of the squares minus the square of the
            // mean.
            double errorStdDev = Math.Sqrt(squaredErrorSum / entryCount - Math.Pow(errorMean, 2.0));

            // 3. invalidate chambers:
            // invalidate chamber content if value < mean + -5 * std_dev     
            double threshold = errorMean + -1.0 * 5 * errorStdDev;

            InvalidChamberIndices = new List<(int i, int j)>();

            for (int i = 0; i < inputDataRows; i++)
            {
                for (int j = 0; j < inputDataColumns; j++)
                {
                    // Only chambers far below the surface are caught; a chamber far above its
                    // prediction is never listed.
                    if (!roxIntensity[i, j].invalid && errors[i, j] < threshold && !InvalidChamberIndices.Contains((i, j)))
                    {
                        InvalidChamberIndices.Add((i, j));
                    }
                }
            }
        }

        /// <summary>
        /// Marks as invalid the chambers whose residual lies more than
        /// 5 standard deviations below the mean residual.
        /// </summary>
        public void InvalidateChamberIntensities()
        {
            // Must follow Run, since the residuals come from predictedROXIntensity; the list is
            // rebuilt from the current flags rather than reused.
            InvalidateChambers();

            foreach ((int i, int j) idx in InvalidChamberIndices)
            {
                int i = idx.i;
                int j = idx.j;

                // Writes into the array passed to the constructor, so the next Run leaves these
                // chambers out of both X_i and S_ia.
                roxIntensity[i, j].invalid = true;
            }
        }

        /// <summary>
        /// Exports the ROX output to Excel's surface plot.
        /// </summary>
        /// <param name="filepath">The filepath to write the output.</param>
        public void ExportForExcelSurfacePlot(string filepath)
        {
            // An existing file is overwritten; Run must have filled predictedROXIntensity first.
            bool append = false;
            using (System.IO.StreamWriter outputFile = new System.IO.StreamWriter(filepath, append))
            {
                outputFile.WriteLine("Raw ROX Intensity");

                for (int i = 0; i < inputDataRows; i++)
                {
                    for (int j = 0; j < inputDataColumns; j++)
                    {
                        (int intensity, double x, double y, bool invalid) roxItem = roxIntensity[i, j];
                        int intensity = roxItem.intensity;

                        // The integer is printed with four decimals, so 12345 becomes 12345.0000;
                        // every value, the last in a row included, is followed by a comma.
                        outputFile.Write(intensity.ToString("F4") + ",");
                    }

                    outputFile.WriteLine();
                }

                outputFile.WriteLine();
                outputFile.WriteLine("Predicted ROX Intensity");
                for (int i = 0; i < inputDataRows; i++)
                {
                    for (int j = 0; j < inputDataColumns; ++j)
                    {
                        double intensity = predictedROXIntensity[i, j].intensity;
                        outputFile.Write(intensity.ToString("F4") + ",");
                    }
                    outputFile.WriteLine();
                }

                outputFile.WriteLine();
                outputFile.WriteLine("Residuals");

                // 3. calculate residuals mean and standard deviation
                double errorEntryCount = 0;
                double errorSum = 0;
                double squaredErrorSum = 0;

                for (int i = 0; i < inputDataRows; i++)
                {
                    for (int j = 0; j < inputDataColumns; j++)
                    {
                        double intensityPrediction = predictedROXIntensity[i, j].intensity;
                        (int intensity, double x, double y, bool invalid) roxItem = roxIntensity[i, j];
                        int intensity = roxItem.intensity;

                        // Same residual over the same chambers as InvalidateChambers, so the σ
                        // written below is the spread that sets its threshold for this fit.
                        double err = intensity - intensityPrediction;
                        errorSum += err;
                        squaredErrorSum += Math.Pow(err, 2.0);
                        errorEntryCount += 1.0;

                        outputFile.Write(err.ToString("F4") + ",");
                    }
                    outputFile.WriteLine();
                }

                outputFile.WriteLine();
                // calculate residuals mean and standard deviation
                double errorMean = errorSum / errorEntryCount;
                double errorStdDev = Math.Sqrt(squaredErrorSum / errorEntryCount - Math.Pow(errorMean, 2.0));

                outputFile.WriteLine($"Residuals Standard Deviation: σ = {errorStdDev.ToString("F4")}");
                outputFile.WriteLine();
            }
        }
    }
}
