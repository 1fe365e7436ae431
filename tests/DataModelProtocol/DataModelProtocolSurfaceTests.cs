/*
 * Fits two finite-element surface models, a biquadratic one and a bicubic Hermite one, to a 9x9
 * grid of chamber intensities. The grid is exactly bilinear, so any correct fit must reproduce it.
 * Each chamber is a tuple of intensity, x, y and an invalid flag, and the models write that flag
 * back into the array they were given. One test plants an outlier to check flagging and refitting,
 * one moves a chamber onto an element boundary, and one checks a standalone bicubic surface and
 * its 16 shape functions.
 */
using System.IO;
using DotNetMatrix;
using Pelmemex.VelnoRia.DataModel;
using Xunit;

namespace Pelmemex.Tests.DataModelProtocol
{
    public class DataModelProtocolSurfaceTests
    {
        /// <summary>A 9x9 chamber grid whose intensity is exactly bilinear in x and y.</summary>
        private static (int, double, double, bool)[,] BilinearChambers()
        {
            var data = new (int, double, double, bool)[9, 9];
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    // Column j is x and row i is y, so for example chamber [4, 6] holds 100000 +
                    // 6000 + 2000 = 108000.
                    data[i, j] = (100000 + 1000 * j + 500 * i, j, i, false);
                }
            }
            return data;
        }

        [Fact]
        public void BiquadraticSurfaceFitsPredictsFlagsTheOutlierAndExports()
        {
            var data = BilinearChambers();
            // This is far below the chamber's bilinear value of 108000, so it is the one chamber
            // expected to be flagged.
            data[4, 6].Item1 = 10001;
            FiniteElementSurfaceModel model = new FiniteElementSurfaceModel(2, 2, 9, false, data);

            model.Run();
            model.InvalidateChamberIntensities();

            Assert.Equal(new[] { (4, 6) }, model.InvalidChamberIndices);
            Assert.True(data[4, 6].Item4);
            // Two elements per side with quadratic nodes give 5 x 5 = 25 nodal coefficients.
            Assert.Equal(25, model.X_a.Array.Length);
            // The flag set above is stored in the shared data array, which is why this second fit
            // leaves the chamber out.
            model.Run(); // the flagged chamber is left out: the bilinear surface comes back exactly
            Assert.Equal(100000 + 6000 + 2000, model.predictedROXIntensity[4, 6].intensity, 3);
            string export = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "surface.csv");
            model.ExportForExcelSurfacePlot(export);
            Assert.StartsWith("Raw ROX Intensity", File.ReadAllText(export));
        }

        [Fact]
        public void BicubicHermiteSurfaceReproducesABilinearField()
        {
            var data = BilinearChambers();
            FiniteElementBicubicHermiteSurfaceModel model = new FiniteElementBicubicHermiteSurfaceModel(2, 2, data);

            model.Run();

            // Four unknowns per node over the 3 x 3 nodes of a 2 x 2 element mesh give 36.
            Assert.Equal(4 * 3 * 3, model.X_a.Array.Length);
            Assert.Empty(model.InvalidChamberIndices);
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    Assert.Equal(data[i, j].Item1, model.predictedROXIntensity[i, j].predictedIntensity, 3);
                }
            }
        }

        [Fact]
        public void ChamberOnAnUpperLeftCornerOfTheFirstElementRowIsFitted()
        {
            // chamber (4, 4) sits a hair above the element boundary: element 1 (row 0, column 1) at zai = -1, eta ~ +1
            var data = BilinearChambers();
            data[4, 4].Item3 = 4.001;
            FiniteElementSurfaceModel q9 = new FiniteElementSurfaceModel(2, 2, 9, false, data);
            q9.Run();
            // 100000 + 1000 * 4 + 500 * 4.001 = 106000.5, so the point just past the boundary must
            // still follow the bilinear field.
            Assert.Equal(106000.5, q9.predictedROXIntensity[4, 4].intensity, 3);

            FiniteElementBicubicHermiteSurfaceModel hermite = new FiniteElementBicubicHermiteSurfaceModel(2, 2, data);
            hermite.Run();
            Assert.Equal(106000.5, hermite.predictedROXIntensity[4, 4].predictedIntensity, 3);
        }

        [Fact]
        public void BicubicSurfaceOfUnitCoefficientsIsFlat()
        {
            double[] u = new double[16];
            for (int i = 0; i < 16; i++)
            {
                u[i] = 1;
            }
            BicubicSurface surface = new BicubicSurface(u);

            Assert.Equal(1.0, surface.CalculateValueFromImagePixelCoordinates(0, 0, 100, 100), 6);
            Assert.Equal(1.0, surface.CalculateValueFromImagePixelCoordinates(50, 50, 100, 100), 6);
            double[,] grid = surface.GenerateSurface(5, 5);
            Assert.Equal(1.0, grid[2, 2], 6);
            surface.Normalize();
            // The test expects Normalize to leave a flat surface of ones at 1.
            Assert.Equal(1.0, u[0], 6);

            GeneralMatrix row = new GeneralMatrix(1, 16);
            new Q16Shapes(new System.Drawing.PointF(0, 0)).SetShapeMatrix(row, 0);
            double sum = 0;
            for (int j = 0; j < 16; j++)
            {
                sum += row.GetElement(0, j);
            }
            // The 16 shape functions must sum to one at any point, so a row of them reproduces a
            // constant.
            Assert.Equal(1.0, sum, 5);
        }
    }
}
