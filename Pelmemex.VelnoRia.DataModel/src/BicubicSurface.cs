/*
 * Represents a surface over the square [-1,1]x[-1,1] as a sum of 16 cubic shape functions weighted
 * by the coefficients in u. Setting Zai stores a point and its squares, which the N1 to N16
 * getters read. Every evaluation therefore sets Zai first and then sums N(i)*u[i].
 * CalculateValueFromImagePixelCoordinates evaluates one pixel, and Normalize rescales u so the
 * surface averages 1. GenerateSurface samples a grid that GetLastError later compares with
 * measured data.
 */
using System;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This bicubic surface element interpolate x, y to z value.
    /// </summary>
    public class BicubicSurface
    {
        /// <summary>
        /// Holds one coefficient per shape function, with indices 0 to 15 matching N(0) to N(15).
        /// The array is kept by reference, so Normalize changes the caller's array too.
        /// </summary>
        public double[] u { get; set; }
        /// <summary>
        /// The setter converts from float and caches zai² and eta². Every N getter reads those
        /// cached values, so Zai has to be set for a point before N is read.
        /// </summary>
        public PointF Zai { get { return new PointF((float)zai, (float)eta); } set { zai = value.X; eta = value.Y; zai_2 = zai * zai; eta_2 = eta * eta; } }

        private double zai;
        private double eta;
        private double zai_2;
        private double eta_2;

        public BicubicSurface(double[] u)
        {
            this.u = u;
        }

        public double CalculateValueFromImagePixelCoordinates(double x, double y, double imageWidth, double imageHeight)
        {
            // Maps pixel coordinates onto [-1,1]: x = 0 gives -1, x = imageWidth/2 gives 0 and x =
            // imageWidth gives 1. These locals only feed the Zai setter, which narrows them to
            // float.
            double zai = (x / imageWidth) * 2 - 1;
            double eta = (y / imageHeight) * 2 - 1;

            Zai = new PointF((float)zai, (float)eta);

            double result = 0;
            for (int i = 0; i < 16; i++)
            {
                result += N(i) * u[i];
            }
            return result;
        }

        /// <summary>
        /// Scales u so the surface's mean over the square becomes 1. The integral uses 3x3
        /// Gauss–Legendre quadrature with points 0 and ±sqrt(3/5) and weights 8/9 and 5/9 per axis,
        /// exact for a per-axis cubic apart from float rounding. The weights sum to (5/9+8/9+5/9)²
        /// = 4, the square's area, so dividing by 4 gives the mean. A zero mean makes every
        /// coefficient infinite or NaN.
        /// </summary>
        public void Normalize()
        {
            int numberOfSamplePoints = 9;
            float a = (float)Math.Sqrt(3.0 / 5.0);

            PointF[] samplePoints = { new PointF(-a, -a), new PointF(0, -a), new PointF(a, -a),
                                         new PointF(-a, 0), new PointF(0, 0), new PointF(a, 0),
                                         new PointF(-a, a), new PointF(0, a), new PointF(a, a) };
            double[] weights = { 5.0 / 9 * 5.0 / 9, 8.0 / 9 * 5.0 / 9, 5.0 / 9 * 5.0 / 9,
                                    5.0 / 9 * 8.0 / 9, 8.0 / 9 * 8.0 / 9, 5.0 / 9 * 8.0 / 9,
                                    5.0 / 9 * 5.0 / 9, 8.0 / 9 * 5.0 / 9, 5.0 / 9 * 5.0 / 9 };

            int numberOfNodes = 16;
            double normalizedZ = 0;
            for (int i = 0; i < numberOfSamplePoints; i++)
            {
                Zai = samplePoints[i];
                double sum = 0;
                for (int j = 0; j < numberOfNodes; j++)
                {
                    sum += N(j) * u[j];
                }
                normalizedZ += weights[i] * sum;
            }
            normalizedZ /= 4;

            for (int i = 0; i < numberOfNodes; i++)
            {
                u[i] /= normalizedZ;
            }
        }

        /// <summary>
        /// Samples the surface on a row-by-column grid from -1 to 1 on both axes, stores it in the
        /// surface field and returns it. Example: column = 5 gives dx = 0.5 and x values -1, -0.5,
        /// 0, 0.5 and 1. When row or column is 1 the step is infinite, but only the first value,
        /// -1, is used.
        /// </summary>
        public double[,] GenerateSurface(int row, int column)
        {
            surface = new double[row, column];
            int numberOfNodes = 16;

            double dx = 2.0 / (column - 1);
            double dy = 2.0 / (row - 1);

            double y = -1;
            for (int i = 0; i < row; i++)
            {
                double x = -1;
                for (int j = 0; j < column; j++)
                {
                    Zai = new PointF((float)x, (float)y);
                    surface[i, j] = 0;
                    for (int k = 0; k < numberOfNodes; k++)
                    {
                        surface[i, j] += N(k) * u[k];
                    }
                    x += dx;
                }
                y += dy;
            }
            return surface;
        }

        /// <summary>
        /// Set only by GenerateSurface. GetLastError needs it to exist with at least the dimensions
        /// of data.
        /// </summary>
        private double[,] surface;

        /// <summary>
        /// Returns data minus the last generated surface, cell by cell, with NaN data cells giving
        /// 0. GenerateSurface must have run first with a grid at least as large as data, or the
        /// surface lookup throws.
        /// </summary>
        public double[,] GetLastError(double[,] data)
        {
            int row = data.GetLength(0);
            int column = data.GetLength(1);

            double[,] error = new double[row, column];

            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < column; j++)
                {
                    if (!double.IsNaN(data[i, j]))
                    {
                        error[i, j] = data[i, j] - surface[i, j];
                    }
                    else
                    {
                        error[i, j] = 0;
                    }
                    
                }
            }
            return error;
        }

        /// <summary>
        /// Maps index 0 to 15 onto N1 to N16. Any other index yields NaN, which spreads into any
        /// sum it joins.
        /// </summary>
        private double N(int nodeIndex)
        {
            if (nodeIndex == 0)
            {
                return N1;
            }
            else if (nodeIndex == 1)
            {
                return N2;
            }
            else if (nodeIndex == 2)
            {
                return N3;
            }
            else if (nodeIndex == 3)
            {
                return N4;
            }
            else if (nodeIndex == 4)
            {
                return N5; 
            }
            else if (nodeIndex == 5)
            {
                return N6;
            }
            else if (nodeIndex == 6)
            {
                return N7;
            }
            else if (nodeIndex == 7)
            {
                return N8;
            }
            else if (nodeIndex == 8)
            {
                return N9;
            }
            else if (nodeIndex == 9)
            {
                return N10;
            }
            else if (nodeIndex == 10)
            {
                return N11;
            }
            else if (nodeIndex == 11)
            {
                return N12;
            }
            else if (nodeIndex == 12)
            {
                return N13;
            }
            else if (nodeIndex == 13)
            {
                return N14;
            }
            else if (nodeIndex == 14)
            {
                return N15;
            }
            else if (nodeIndex == 15)
            {
                return N16;
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// These are the corner functions: N1 is 1 at (-1,-1), N2 at (1,-1), N3 at (-1,1) and N4 at
        /// (1,1). Check for N1 at (-1,-1): (2)(8)(2)(8)/256 = 1. The factor 9x²-1 vanishes at ±1/3,
        /// so each one is 0 at the other grid nodes.
        /// </summary>
        private double N1 { get { return (1 - zai) * (9 * zai_2 - 1) * (1 - eta) * (9 * eta_2 - 1) / 256; } }
        private double N2 { get { return (1 + zai) * (9 * zai_2 - 1) * (1 - eta) * (9 * eta_2 - 1) / 256; } }
        private double N3 { get { return (1 - zai) * (9 * zai_2 - 1) * (1 + eta) * (9 * eta_2 - 1) / 256; } }
        private double N4 { get { return (1 + zai) * (9 * zai_2 - 1) * (1 + eta) * (9 * eta_2 - 1) / 256; } }

        /// <summary>
        /// These are the edge functions, with nodes at ±1/3 along one side. Example: N5 at
        /// (-1/3,-1) gives 27·(2/3)(8/9)·(2)(8)/256 = 1.
        /// </summary>
        private double N5 { get { return 27 * ((float)1.0 / 3 - zai) * (1 - zai_2) * (1 - eta) * (9 * eta_2 - 1) / 256; } }
        private double N6 { get { return 27 * (1 + zai) * (9 * zai_2 - 1) * ((float)1.0 / 3 - eta) * (1 - eta_2) / 256; } }
        private double N7 { get { return 27 * ((float)1.0 / 3 + zai) * (1 - zai_2) * (1 + eta) * (9 * eta_2 - 1) / 256; } }
        private double N8 { get { return 27 * (1 - zai) * (9 * zai_2 - 1) * ((float)1.0 / 3 + eta) * (1 - eta_2) / 256; } }

        private double N9 { get { return 27 * ((float)1.0 / 3 + zai) * (1 - zai_2) * (1 - eta) * (9 * eta_2 - 1) / 256; } }
        private double N10 { get { return 27 * (1 + zai) * (9 * zai_2 - 1) * ((float)1.0 / 3 + eta) * (1 - eta_2) / 256; } }
        private double N11 { get { return 27 * ((float)1.0 / 3 - zai) * (1 - zai_2) * (1 + eta) * (9 * eta_2 - 1) / 256; } }
        private double N12 { get { return 27 * (1 - zai) * (9 * zai_2 - 1) * ((float)1.0 / 3 - eta) * (1 - eta_2) / 256; } }

        /// <summary>
        /// These are the interior functions, with nodes at (±1/3, ±1/3). Example: N13 at
        /// (-1/3,-1/3) gives 729·(16/27)²/256 = 1.
        /// </summary>
        private double N13 { get { return 729f * ((float)1.0 / 3 - zai) * (1 - zai_2) * ((float)1.0 / 3 - eta) * (1 - eta_2) / 256; } }
        private double N14 { get { return 729f * ((float)1.0 / 3 + zai) * (1 - zai_2) * ((float)1.0 / 3 - eta) * (1 - eta_2) / 256; } }
        private double N15 { get { return 729f * ((float)1.0 / 3 + zai) * (1 - zai_2) * ((float)1.0 / 3 + eta) * (1 - eta_2) / 256; } }
        private double N16 { get { return 729f * ((float)1.0 / 3 - zai) * (1 - zai_2) * ((float)1.0 / 3 + eta) * (1 - eta_2) / 256; } }
    }
}
