/*
 * Fits a smooth surface to a grid of intensity readings and flags readings that sit far below it.
 * The surface is a least-squares fit over an n-by-m mesh of bicubic Hermite elements. Run must go
 * in a fixed order: build the node map, gather the valid intensities into X_i, build one
 * shape-matrix row per valid reading in S_ia, solve for the nodal parameters X_a, interpolate a
 * prediction at every reading, then flag outliers. FormRHS_LoadVector and
 * SetInterpolationPerInputData use the same IsGoodData filter and the same row-major scan, so row
 * k of X_i and row k of S_ia describe the same reading. The element and natural coordinates stored
 * while S_ia is built are reused for prediction.
 */
using DotNetMatrix;
using System;
using System.Collections.Generic;
using System.IO;

namespace Pelmemex.VelnoRia.DataModel
{
    public class FiniteElementBicubicHermiteSurfaceModel
    {
        /// <summary>
        /// Number of element rows; vertical positions are divided into n bands in
        /// CalculateElementIndexAndNaturalCoordinates.
        /// </summary>
        private int n;
        /// <summary>
        /// Number of element columns; horizontal positions are divided into m bands, and element
        /// indices are row * m + column.
        /// </summary>
        private int m;

        /// <summary>
        /// Nodes per element, passed to NodeMap.
        /// </summary>
        private int nen  = 4;
        /// <summary>
        /// Parameters per node; S_ia gets numberOfNodes * dof columns.
        /// </summary>
        private int dof = 4;
        private int numberOfNodes;

        private int numberOfElements;
        /// <summary>
        /// Input grid of readings with their positions and an invalid flag;
        /// InvalidateChamberIntensities writes into this same array, so the caller's array changes
        /// too.
        /// </summary>
        private (int centroidIntensity, double x, double y, bool invalid)[,] roxIntensity;
        
        private int numberOfDataPoints;
        private int numberOfValidDataPoints;
        /// <summary>
        /// For each reading in row-major order, its row in X_i, or -1 if IsGoodData rejected it.
        /// </summary>
        private int[] dataPointsToValidDataPointsMap;
        /// <summary>
        /// Column vector of valid intensities; it is the right-hand side of the fit.
        /// </summary>
        private GeneralMatrix X_i;
        /// <summary>
        /// Shape matrix with one row per valid reading and one column per nodal parameter.
        /// </summary>
        private GeneralMatrix S_ia;
        private int inputDataRows;
        private int inputDataColumns;
        private NodeMap nodeMap;

        (int elementIndex, double zai, double eta)[] nodalElementAndNaturalCoordinates;

        /// <summary>
        /// Fitted surface evaluated at every input position, valid or not, with x, y and the
        /// invalid flag copied from the input.
        /// </summary>
        public (double predictedIntensity, double x, double y, bool invalid)[,] predictedROXIntensity;
        /// <summary>
        /// Nodal parameters solved from S_ia and X_i, read by FE_Q4HermiteShape.Interpolate.
        /// </summary>
        public GeneralMatrix X_a;

        /// <summary>
        /// Grid positions whose reading falls more than five standard deviations below the mean
        /// residual; rebuilt on each InvalidateChambers call.
        /// </summary>
        public List<(int rowIndex, int columnIndex)> InvalidChamberIndices;

        /// <summary>
        /// A reading counts only if it is strictly greater than this value and not flagged invalid.
        /// </summary>
        public int EMPTY_CHAMBER_UPPER_BOUND = 10000;

        /// <summary>
        /// Stores the grid and derives its sizes; nothing is computed until Run is called.
        /// </summary>
        public FiniteElementBicubicHermiteSurfaceModel(int n, int m, (int centroidIntensity, double x, double y, bool invalid)[,] roxIntensity)
        {
            this.n = n;
            this.m = m;
            this.numberOfElements = this.n * this.m;
            this.roxIntensity = roxIntensity;
            this.inputDataRows = this.roxIntensity.GetLength(0);
            this.inputDataColumns = this.roxIntensity.GetLength(1);
            this.numberOfDataPoints = this.inputDataRows * this.inputDataColumns;
        }

        /// <summary>
        /// The order matters: numberOfNodes and numberOfValidDataPoints must exist before S_ia is
        /// sized, and X_a must exist before predictions are made.
        /// </summary>
        public void Run()
        {
            this.GenerateNodeMap();
            this.FormRHS_LoadVector();
            this.FormLHS_ShapeMatrix();
            // S_ia usually has more rows than columns, so the DotNetMatrix Solve returns the
            // least-squares solution.
            this.X_a = this.S_ia.Solve(this.X_i);
            this.CalculatePredicted();
            this.InvalidateChambers();
        }

        private void GenerateNodeMap()
        {
            try
            {
                this.nodeMap = new NodeMap(this.n, this.m, this.nen);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Read here because FormLHS_ShapeMatrix sizes S_ia from it.
            this.numberOfNodes = this.nodeMap.NumberOfNodes;
        }

        /// <summary>
        /// Builds X_i from the valid readings in row-major order and records where each reading
        /// landed in the map. For example, with 3 columns, reading (1,2) gets data point index 5.
        /// </summary>
        private void FormRHS_LoadVector()
        {
            List<(double intensity, int dataPointIndex)> validIntensitiesWithDataPointIndex = new List<(double, int)>();

            int dataPointIndex = 0;
            int centroidIntensity;

            double x;
            double y;

            bool invalid;


            // Collect the valid intensity values from the input data array to create the right hand side of the
            // least squares problem.
            for (int i = 0; i < this.inputDataRows; i++)
            {
                for (int j = 0; j < this.inputDataColumns; j++)
                {
                    (centroidIntensity, x, y, invalid) = this.roxIntensity[i, j];

                    if (IsGoodData(invalid, centroidIntensity))
                    {
                        validIntensitiesWithDataPointIndex.Add((centroidIntensity, dataPointIndex));
                    }

                    dataPointIndex++;
                }
            }

            // Every entry starts at -1, and only readings that pass the filter are overwritten
            // below.
            this.dataPointsToValidDataPointsMap = new int[this.numberOfDataPoints];

            for (int i = 0; i < this.numberOfDataPoints; i++)
            {
                this.dataPointsToValidDataPointsMap[i] = -1;
            }

            this.numberOfValidDataPoints = validIntensitiesWithDataPointIndex.Count;

            // Store the intensity values into a matrix of size numberOfValidDataPoints X 1.
            this.X_i = new GeneralMatrix(this.numberOfValidDataPoints, 1);

            int validDataPointIndex = 0;
            // Keeping the list order means that X_i row k matches the k-th valid reading that
            // SetInterpolationPerInputData writes into S_ia.
            foreach ((double intensity, int index) in validIntensitiesWithDataPointIndex)
            {
                this.X_i.Array[validDataPointIndex][0] = intensity;
                this.dataPointsToValidDataPointsMap[index] = validDataPointIndex;
                validDataPointIndex++;
            }
        }
        
        /// <summary>
        /// Example: an intensity of 10000 is rejected as empty and 10001 is accepted, as long as
        /// the invalid flag is not set.
        /// </summary>
        private bool IsGoodData(bool invalid, int intensity)
        {
            return (!invalid && (intensity > this.EMPTY_CHAMBER_UPPER_BOUND));
        }

        private void FormLHS_ShapeMatrix()
        {
            // Compute the shape functions
            int validDataPointsCount = this.numberOfValidDataPoints;
            // Sized from values set by GenerateNodeMap and FormRHS_LoadVector, so both must run
            // first.
            this.S_ia = new GeneralMatrix(validDataPointsCount, numberOfNodes * dof);

            this.SetInterpolationPerInputData();
        }

        /// <summary>
        /// Locates every reading in the mesh and stores its element and natural coordinates,
        /// including rejected readings so that CalculatePredicted covers the whole grid. Only valid
        /// readings get a row in S_ia, and the row counter advances in the same scan order as
        /// FormRHS_LoadVector. Returns the number of rows written.
        /// </summary>
        int SetInterpolationPerInputData()
        {
            double chamberCenterXMax;
            double chamberCenterXMin;

            double chamberCenterYMax ;
            double chamberCenterYMin;

            (chamberCenterXMin, chamberCenterXMax, chamberCenterYMin, chamberCenterYMax) = this.CalculateInputDataXYRanges();

            this.nodalElementAndNaturalCoordinates = new (int elementIndex, double zai, double eta)[this.numberOfDataPoints];

            int validDataPointsCount = 0;
            bool invalid;
            int centroidIntensity;
            double x;
            double y;
            double zai;
            double eta;
            int e;
            for (int i = 0; i < this.inputDataRows; i++)
            {
                // index of the first data point in this input row
                int elementRowIndex = i * this.inputDataColumns;

                for (int j = 0; j < this.inputDataColumns; j++)
                {
                    (centroidIntensity, x, y, invalid) = this.roxIntensity[i, j];
                    int dataPointIndex = elementRowIndex + j;

                    // get element index and natural coordinates
                    (e, zai, eta) = this.nodalElementAndNaturalCoordinates[dataPointIndex] = this.CalculateElementIndexAndNaturalCoordinates(x, y, ( chamberCenterXMin, chamberCenterXMax, chamberCenterYMin, chamberCenterYMax ));

                    if (this.IsGoodData(invalid, centroidIntensity))
                    {
                        // position of the element in the mesh
                        int meshRowIndex = e / this.m;
                        int meshColumnIndex = e % this.m;

                        // get the characteristic boundary-type at the data point - given the ext. nodal coords
                        var boundaryType = this.GetBoundaryTypeForDataOnElementBoundary(zai, eta);

                        this.SetShapeMatrixByBoundaryType(meshRowIndex, meshColumnIndex, boundaryType, validDataPointsCount, e, zai, eta);

                        validDataPointsCount++;
                    }
                }
            }

            return validDataPointsCount;
        }

        /// <summary>
        /// Bounding box of all reading positions, invalid ones included, so the mesh spans the
        /// whole grid. On an empty grid the minimums stay at Double.MaxValue and the maximums at
        /// Double.MinValue.
        /// </summary>
        private (double chamberCenterXMin, double chamberCenterXMax, double chamberCenterYMin, double chamberCenterYMax) CalculateInputDataXYRanges()
        {
            double chamberCenterXMax;
            double chamberCenterXMin;

            double chamberCenterYMax;
            double chamberCenterYMin;

            chamberCenterXMin = Double.MaxValue;
            chamberCenterXMax = Double.MinValue;

            chamberCenterYMin = Double.MaxValue;
            chamberCenterYMax = Double.MinValue;

            // Calculate row/col ranges
            for (int i = 0; i < this.inputDataRows; i++)
            {
                for (int j = 0; j < this.inputDataColumns; j++)
                {
                    var (_, x, y , _) = this.roxIntensity[i, j];
                    if (x < chamberCenterXMin)
                    {
                        chamberCenterXMin = x;
                    }

                    if (x > chamberCenterXMax)
                    {
                        chamberCenterXMax = x;
                    }

                    if (y < chamberCenterYMin)
                    {
                        chamberCenterYMin = y;
                    }

                    if (y > chamberCenterYMax)
                    {
                        chamberCenterYMax = y;
                    }
                }
            }

            return (chamberCenterXMin, chamberCenterXMax, chamberCenterYMin, chamberCenterYMax);
        }

        /// <summary>
        /// Maps a position to its element and to natural coordinates in [-1, 1]. Example: with X
        /// from 0 to 10 and m = 5, each element is 2 wide, and x = 3 gives element column 1 and zai
        /// = (1 - 1) / 1 = 0.
        /// </summary>
        private (int elementIndex, double zai, double eta) CalculateElementIndexAndNaturalCoordinates(double x, double y, (double chamberCenterXMin, double chamberCenterXMax, double chamberCenterYMin, double chamberCenterYMax) xyRange)
        {
            double xLocalCoord;
            double yLocalCoord;
            int elementXIndex;
            int elementYIndex;

            double elementWidth = (xyRange.chamberCenterXMax - xyRange.chamberCenterXMin) / this.m;
            x -= xyRange.chamberCenterXMin;

            // Compute the index of the element that this position is in
            elementXIndex = (int)(x / elementWidth);

            // A point exactly on the maximum edge gives index m, so it is pulled back into the
            // last element, where zai becomes 1.
            if (elementXIndex == this.m)
            {
                elementXIndex--;
            }

            double xElementStart = elementXIndex * elementWidth;

            double xElementOffset = x - xElementStart;

            double xElementRadius = elementWidth / 2;

            xLocalCoord = (xElementOffset - xElementRadius) / xElementRadius;

            double elementHeight = (xyRange.chamberCenterYMax - xyRange.chamberCenterYMin) / this.n;

            // y is measured down from the top of the box, so element row 0 holds the largest y
            // values and eta = -1 lies on an element's top edge.
            y = xyRange.chamberCenterYMax - y;

            // Compute the index of the element that this position is in
            elementYIndex = (int)(y / elementHeight);

            if (elementYIndex == this.n)
            {
                elementYIndex--;
            }

            double yElementStart = elementYIndex * elementHeight;

            double yElementOffset = y - yElementStart;

            double yElementRadius = elementHeight / 2;

            yLocalCoord = (yElementOffset - yElementRadius) / yElementRadius;


            // The element index is row-major: row * m + column.
            return (elementIndex: elementYIndex * this.m + elementXIndex, zai: xLocalCoord, eta: yLocalCoord);
        }

        enum BoundaryType
        {
            LowerLeft,
            LowerRight,
            UpperRight,
            UpperLeft,
            Interior
        }

        /// <summary>
        /// Detects readings that lie within 0.005 of an element corner in both natural coordinates.
        /// Readings that lie only on an edge, not at a corner, are returned as Interior.
        /// </summary>
        private BoundaryType GetBoundaryTypeForDataOnElementBoundary(double zai, double eta)
        {
            double etaBoundary = 0.005;

            var retVal = BoundaryType.Interior;

            if ( Math.Abs(zai + 1.0) < etaBoundary && Math.Abs(eta + 1.0) < etaBoundary)
            {
                retVal = BoundaryType.LowerLeft;
            }
            else if (Math.Abs(zai - 1.0) < etaBoundary && Math.Abs(eta + 1.0) < etaBoundary)
            {
                retVal = BoundaryType.LowerRight;
            }
            else if (Math.Abs(zai - 1.0) < etaBoundary && Math.Abs(eta - 1.0) < etaBoundary)
            {
                retVal = BoundaryType.UpperRight;
            }
            else if (Math.Abs(zai + 1.0) < etaBoundary && Math.Abs(eta - 1.0) < etaBoundary)
            {
                retVal = BoundaryType.UpperLeft;
            }

            return retVal;
        }

        /// <summary>
        /// Interior readings use their own natural coordinates. The corner cases snap to exact
        /// corner coordinates, so zai and eta are not passed on.
        /// </summary>
        private void SetShapeMatrixByBoundaryType(int elementRowIndex, int elementColumnIndex, BoundaryType boundaryType, int validDataPointsCount, int e, double zai, double eta)
        {
            if (boundaryType == BoundaryType.Interior)
            {
                this.SetShapeMatrix(validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.LowerLeft)
            {
                this.SetShapeMatrixLowerLeftType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.LowerRight)
            {
                this.SetShapeMatrixLowerRightType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.UpperRight)
            {
                this.SetShapeMatrixUpperRightType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
            else if (boundaryType == BoundaryType.UpperLeft)
            {
                this.SetShapeMatrixUpperLeftType(elementRowIndex, elementColumnIndex, validDataPointsCount, e, zai, eta);
            }
        }

        /// <summary>
        /// The node at corner (-1,-1) of element e is shared with e - m at (-1,1), e - 1 at (1,-1)
        /// and e - 1 - m at (1,1), whenever those elements exist. The factor splits the weight
        /// evenly: 0.25 for four elements, 0.5 for two, 1.0 for one. For example, mesh row 0,
        /// column 2 gives two contributions of 0.5.
        /// </summary>
        private void SetShapeMatrixLowerLeftType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            var boundaryTypeFactor = 1.0;

            if (elementRowIndex > 0 && elementColumnIndex > 0)
            {
                boundaryTypeFactor = 0.25;
            }
            else if (elementRowIndex > 0 || elementColumnIndex > 0)
            {
                boundaryTypeFactor = 0.50;
            }

            this.SetShapeMatrix(validDataPointsCount, e, -1.0, -1.0, boundaryTypeFactor);

            if (elementRowIndex > 0)
            {
                this.SetShapeMatrix(validDataPointsCount, e - m, -1.0, 1.0, boundaryTypeFactor);
            }

            if (elementColumnIndex > 0)
            {
                this.SetShapeMatrix(validDataPointsCount, e - 1, 1.0, -1.0, boundaryTypeFactor);
            }

            if (elementRowIndex > 0 && elementColumnIndex > 0)
            {
                this.SetShapeMatrix(validDataPointsCount, e - 1 - m, 1.0, 1.0, boundaryTypeFactor);
            }
        }

        /// <summary>
        /// Corner (1,-1) of e is shared with e - m at (1,1), e + 1 at (-1,-1) and e + 1 - m at
        /// (-1,1). Factors follow the same count of existing neighbours.
        /// </summary>
        private void SetShapeMatrixLowerRightType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            var boundaryTypeFactor = 1.0;

            if (elementRowIndex > 0 && elementColumnIndex < m - 1)
            {
                boundaryTypeFactor = 0.25;
            }
            else if (elementRowIndex > 0 || elementColumnIndex < m - 1)
            {
                boundaryTypeFactor = 0.50;
            }

            this.SetShapeMatrix(validDataPointsCount, e, 1.0, -1.0, boundaryTypeFactor);

            if (elementRowIndex > 0)
            {
                this.SetShapeMatrix(validDataPointsCount, e - m, 1.0, 1.0, boundaryTypeFactor);
            }

            if (elementColumnIndex < m - 1)
            {
                this.SetShapeMatrix(validDataPointsCount, e + 1, -1.0, -1.0, boundaryTypeFactor);
            }

            if (elementRowIndex > 0 && elementColumnIndex < m - 1)
            {
                this.SetShapeMatrix(validDataPointsCount, e + 1 - m, -1.0, 1.0, boundaryTypeFactor);
            }
        }

        /// <summary>
        /// Corner (1,1) of e is shared with e + m at (1,-1), e + 1 at (-1,1) and e + 1 + m at
        /// (-1,-1). Neighbours are limited by the last mesh row and the last mesh column.
        /// </summary>
        private void SetShapeMatrixUpperRightType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            var boundaryTypeFactor = 1.0;

            if (elementRowIndex < n - 1 && elementColumnIndex < m - 1)
            {
                boundaryTypeFactor = 0.25;
            }
            else if (elementRowIndex < n - 1 || elementColumnIndex < m - 1)
            {
                boundaryTypeFactor = 0.50;
            }

            this.SetShapeMatrix(validDataPointsCount, e, 1.0, 1.0, boundaryTypeFactor);

            if (elementRowIndex < n - 1)
            {
                this.SetShapeMatrix(validDataPointsCount, e + m, 1.0, -1.0, boundaryTypeFactor);
            }

            if (elementColumnIndex < m - 1)
            {
                this.SetShapeMatrix(validDataPointsCount, e + 1, -1.0, 1.0, boundaryTypeFactor);
            }

            if (elementRowIndex < n - 1 && elementColumnIndex < m - 1)
            {
                this.SetShapeMatrix(validDataPointsCount, e + 1 + m, -1.0, -1.0, boundaryTypeFactor);
            }
        }

        /// <summary>
        /// Corner (-1,1) of e is shared with e + m at (-1,-1), e - 1 at (1,1) and e - 1 + m at
        /// (1,-1). Neighbours exist below the last row and right of the first column.
        /// </summary>
        private void SetShapeMatrixUpperLeftType(int elementRowIndex, int elementColumnIndex, int validDataPointsCount, int e, double zai, double eta)
        {
            var boundaryTypeFactor = 1.0;

            if (elementRowIndex < n - 1 && elementColumnIndex > 0)
            {
                boundaryTypeFactor = 0.25;
            }
            else if (elementRowIndex < n - 1 || elementColumnIndex > 0)
            {
                boundaryTypeFactor = 0.50;
            }

            this.SetShapeMatrix(validDataPointsCount, e, -1.0, 1.0, boundaryTypeFactor);

            if (elementRowIndex < n - 1)
            {
                this.SetShapeMatrix(validDataPointsCount, e + m, -1.0, -1.0, boundaryTypeFactor);
            }

            if (elementColumnIndex > 0)
            {
                this.SetShapeMatrix(validDataPointsCount, e - 1, 1.0, 1.0, boundaryTypeFactor);
            }

            if (elementRowIndex < n - 1 && elementColumnIndex > 0)
            {
                this.SetShapeMatrix(validDataPointsCount, e - 1 + m, 1.0, -1.0, boundaryTypeFactor);
            }
        }


        /// <summary>
        /// Evaluates the Hermite shape functions at the given natural coordinates and writes them,
        /// scaled by factor, into row validDataPointsCount of S_ia for the nodes of element e.
        /// </summary>
        void SetShapeMatrix(int validDataPointsCount, int e, double zai, double eta, double factor = 1.0)
        {
            var femShape = new FE_Q4HermiteShape((zai, eta));

            femShape.SetShapeMatrix(this.S_ia, validDataPointsCount, e, this.nodeMap, factor);
        }

        /// <summary>
        /// Uses the element and natural coordinates stored during the S_ia build, so it must run
        /// after SetInterpolationPerInputData and after the solve.
        /// </summary>
        private void CalculatePredicted()
        {
            this.predictedROXIntensity = new (double predictedIntensity, double x, double y, bool invalid)[this.inputDataRows, this.inputDataColumns];
            for (int i = 0; i < this.inputDataRows; i++)
            {
                int rowIndex = i * this.inputDataColumns;
                for (int j = 0; j < this.inputDataColumns; j++)
                {
                    int dataPointIndex = rowIndex + j;

                    var (e, zai, eta) = this.nodalElementAndNaturalCoordinates[dataPointIndex];

                    FE_Q4HermiteShape femShape = new FE_Q4HermiteShape((zai, eta));
                    
                    double predictedIntensity = femShape.Interpolate(this.X_a, e, this.nodeMap);

                    var (centroidIntensity, x, y, invalid) = roxIntensity[i, j];


                    this.predictedROXIntensity[i, j] = (predictedIntensity, x, y, invalid);
                }
            }
        }

        /// <summary>
        /// The residual is measured minus predicted. The mean and population standard deviation use
        /// only readings that pass IsGoodData. Flagging, however, checks only the invalid flag, so
        /// a reading at or below EMPTY_CHAMBER_UPPER_BOUND can still be listed. If no reading is
        /// valid, count is 0, the mean is NaN, and the comparisons below are false, so nothing is
        /// flagged.
        /// </summary>
        private void InvalidateChambers()
        {
            double[,] residuals = new double[this.inputDataRows, this.inputDataColumns];

            residuals.Initialize();
            double count = 0;
            double sumOfResiduals = 0;
            double sumOfSquaresOfResiduals = 0;
            double predictedIntensity;
            for (int i = 0; i < this.inputDataRows; i++)
            {
                for (int j = 0; j < this.inputDataColumns; j++)
                {
                    predictedIntensity = this.predictedROXIntensity[i, j].predictedIntensity;

                    var (centroidIntensity, _, _, _) = this.roxIntensity[i, j];

                    double residual = centroidIntensity - predictedIntensity;

                    residuals[i, j] = residual;

                    if (this.IsGoodData(this.roxIntensity[i, j].invalid, centroidIntensity))
                    {
                        sumOfResiduals += residual;

                        sumOfSquaresOfResiduals += Math.Pow(residual, 2);

                        count++;
                    }
                }
            }

            double mean = sumOfResiduals / count;
            // Variance is computed as the mean of squares minus the square of the mean.
            double residualsStandardDev = Math.Sqrt((sumOfSquaresOfResiduals / count) - Math.Pow(mean, 2));

            const double NUMBER_OF_SIGMAS = 5;

            // Only low outliers are caught. For example, with mean 0 and σ = 200 the threshold is
            // -1000, so a reading 1200 below its prediction is flagged.
            double threshold = mean - (NUMBER_OF_SIGMAS * residualsStandardDev);

            this.InvalidChamberIndices = new List<(int rowIndex, int columnIndex)>();
            for (int i = 0; i < this.inputDataRows; i++)
            {
                for (int j = 0; j < this.inputDataColumns; j++)
                {
                    bool invalid = this.roxIntensity[i, j].invalid;
                    if ((!invalid) && (residuals[i, j] < threshold) && (!this.InvalidChamberIndices.Contains((i, j))))
                    {
                        this.InvalidChamberIndices.Add((i, j));
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the outlier list from the current predictions and marks those readings invalid
        /// in roxIntensity. A later Run then leaves them out of the fit.
        /// </summary>
        public void InvalidateChamberIntensities()
        {
            this.InvalidateChambers();

            foreach ((int i, int j) in this.InvalidChamberIndices)
            {
                this.roxIntensity[i, j].invalid = true;
            }
        }

        /// <summary>
        /// Overwrites the file with three blocks separated by blank lines: raw intensities,
        /// predictions and residuals. Each value is written in F4 format followed by a trailing
        /// comma. The σ written at the end is taken over every reading, invalid ones included,
        /// unlike in InvalidateChambers.
        /// </summary>
        public void ExportForExcelSurfacePlot(string filepath)
        {
            bool append = false;
            using (StreamWriter outfile = new StreamWriter(filepath, append))
            {
                outfile.WriteLine("Raw ROX Intensity");
                for (int i = 0; i < this.inputDataRows; i++)
                {
                    for (int j = 0; j < this.inputDataColumns; j++)
                    {
                        var (centroidIntensity, _, _, _) = this.roxIntensity[i, j];
                        outfile.Write(centroidIntensity.ToString("F4") + ",");
                    }

                    outfile.WriteLine();
                }

                outfile.WriteLine();
                outfile.WriteLine("Predicted ROX Intensity");

                for (int i = 0; i < this.inputDataRows; i++)
                {
                    for (int j = 0; j < this.inputDataColumns; j++)
                    {
                        var predictedIntensity = this.predictedROXIntensity[i, j].predictedIntensity;
                        outfile.Write(predictedIntensity.ToString("F4") + ",");
                    }

                    outfile.WriteLine();
                }

                outfile.WriteLine();
                outfile.WriteLine("Residuals");
                double count = 0;
                double sumOfResiduals = 0;
                double sumOfSquaresOfResiduals = 0;
                for (int i = 0; i < this.inputDataRows; i++)
                {
                    for (int j = 0; j < this.inputDataColumns; j++)
                    {
                        var predictedIntensity = this.predictedROXIntensity[i, j].predictedIntensity;

                        var centroidIntensity = this.roxIntensity[i, j].centroidIntensity;

                        double residual = centroidIntensity - predictedIntensity;

                        sumOfResiduals += residual;

                        sumOfSquaresOfResiduals += Math.Pow(residual, 2);

                        count++;

                        outfile.Write(residual.ToString("F4") + ",");
                    }

                    outfile.WriteLine();
                }

                outfile.WriteLine();

                double mean = sumOfResiduals / count;
                double residualsStandardDev = Math.Sqrt((sumOfSquaresOfResiduals / count) - Math.Pow(mean, 2));

                outfile.WriteLine("Residuals Standard Deviation: σ = " + residualsStandardDev.ToString("F4"));
                outfile.WriteLine();
            }
        }
    }
}
