/*
 * Computes the sixteen cubic shape function values of a 4-by-4-node element at one local point
 * (zai, eta) in the range -1 to 1, and writes them into one row of a DotNetMatrix GeneralMatrix.
 * The constructor fixes the point and caches its squares, and SetShapeMatrix then asks N for nodes
 * 0 to 15 in order. Building one instance per sample point and one row per point produces the
 * interpolation matrix. Each function is a product of one cubic factor in zai and one in eta.
 */
using System;
using System.Drawing;

using DotNetMatrix;

namespace Pelmemex.VelnoRia.DataModel
{
    public class Q16Shapes
    {
       
        /// <summary>
        /// Local coordinates of the evaluation point; they are set once in the constructor and read
        /// by every shape property.
        /// </summary>
        private float zai; 
        private float eta;
        private float zai_2;
        private float eta_2;


        /// <summary>
        /// The X of the point becomes zai and the Y becomes eta; nothing checks the range, so
        /// points outside -1 to 1 extrapolate.
        /// </summary>
        public Q16Shapes(PointF Zai)
        {
            zai = Zai.X;
            eta = Zai.Y;

            // The squares are cached because every shape function uses the 9x²-1 or 1-x² factor,
            // so they are computed once rather than sixteen times per row.
            zai_2 = (float)Math.Pow(zai, 2);
            eta_2 = (float)Math.Pow(eta, 2);

        }

        /// <summary>
        /// Writes N(0) to N(15) into columns 0 to 15 of rowIndex, so shapeMatrix needs at least 16
        /// columns and a row at rowIndex; any other columns are left unchanged.
        /// </summary>
        public void SetShapeMatrix(GeneralMatrix shapeMatrix, int rowIndex)
        {
            for(int j = 0;j<16;j++)
                shapeMatrix.SetElement(rowIndex, j, N(j));

        }

        /// <summary>
        /// Maps a zero-based column index to the matching one-based shape property.
        /// </summary>
        private float N(int nodeIndex)
        {
            if (nodeIndex == 0) // 1
                return N1;

            if (nodeIndex == 1) // 2
                return N2;

            if (nodeIndex == 2) // 3
                return N3;

            if (nodeIndex == 3) // 4
                return N4;

            if (nodeIndex == 4) //5
                return N5;

            if (nodeIndex == 5) //6
                return N6;

            if (nodeIndex == 6) //7
                return N7;

            if (nodeIndex == 7) //8
                return N8;

            if (nodeIndex == 8) //9
                return N9;

            if (nodeIndex == 9) //10
                return N10;

            if (nodeIndex == 10) //11
                return N11;

            if (nodeIndex == 11) //12
                return N12;

            if (nodeIndex == 12) //13
                return N13;

            if (nodeIndex == 13) //14
                return N14;

            if (nodeIndex == 14) //15
                return N15;

            if (nodeIndex == 15) //16
                return N16;

            // Unreachable from SetShapeMatrix, whose loop only passes 0 to 15.
            return Single.NaN;
        }

        /// <summary>
        /// The corner functions N1 to N4 use the ±1 factors. For example, at zai = eta = -1
        /// (squares 1), N1 = 2·8·2·8/256 = 1 and N2 = 0·8·2·8/256 = 0; at zai = eta = 0, N1 =
        /// 1·(-1)·1·(-1)/256 = 1/256.
        /// </summary>
        private float N1
        {
            get
            {
                return (1 - zai) * (9 * zai_2 - 1) * (1 - eta) * (9 * eta_2 - 1) / 256;
            }
        }

        private float N2
        {
            get
            {
                return (1 + zai) * (9 * zai_2 - 1) * (1 - eta) * (9 * eta_2 - 1) / 256;
            }
        }

        private float N3
        {
            get
            {

                return (1 - zai) * (9 * zai_2 - 1) * (1 + eta) * (9 * eta_2 - 1) / 256;
            }
        }

        private float N4
        {
            get
            {
                
                return (1 + zai) * (9 * zai_2 - 1) * (1 + eta) * (9 * eta_2 - 1) / 256;
            }
        }

        /// <summary>
        /// N5 to N12 take a cubic factor with ±1/3 in one direction and a corner factor in the
        /// other, scaled by 27/256.
        /// </summary>
        private float N5
        {
            get
            {
                
                return 27 * (1f / 3 - zai) * (1 - zai_2) * (1 - eta) * (9 * eta_2 - 1) / 256;
            }
        }

        private float N6
        {
            get
            {
                
                return 27 * (1 + zai) * (9 * zai_2 - 1) * (1f / 3 - eta) * (1 - eta_2) / 256;
            }
        }

        private float N7
        {
            get
            {
                
                return 27 * (1f / 3 + zai) * (1 - zai_2) * (1 + eta) * (9 * eta_2 - 1) / 256;
            }
        }

        private float N8
        {
            get
            {
                
                return 27 * (1 - zai) * (9 * zai_2 - 1) * (1f / 3 + eta) * (1 - eta_2) / 256;
            }
        }

        private float N9
        {
            get
            {

                return 27 * (1f / 3 + zai) * (1 - zai_2) * (1 - eta) * (9 * eta_2 - 1) / 256;
            }
        }

        private float N10
        {
            get
            {

                return 27 * (1 + zai) * (9 * zai_2 - 1) * (1f / 3 + eta) * (1 - eta_2) / 256;
            }
        }

        private float N11
        {
            get
            {
                
                return 27 * (1f / 3 - zai) * (1 - zai_2) * (1 + eta) * (9 * eta_2 - 1) / 256;
            }
        }

        private float N12
        {
            get
            {
                
                return 27 * (1 - zai) * (9 * zai_2 - 1) * (1f / 3 - eta) * (1 - eta_2) / 256;
            }
        }

        /// <summary>
        /// N13 to N16 use ±1/3 factors in both directions. Their constant scale differs from the
        /// other functions.
        /// </summary>
        private float N13
        {
            get
            {

                return 729f * (1f / 3 - zai) * (1 - zai_2) * (1f / 3 - eta) * (1 - eta_2) / 256;
            }
        }

        private float N14
        {
            get
            {

                return 729f * (1f / 3 + zai) * (1 - zai_2) * (1f / 3 - eta) * (1 - eta_2) / 256;
            }
        }

        private float N15
        {
            get
            {

                return 729f * (1f / 3 + zai) * (1 - zai_2) * (1f / 3 + eta) * (1 - eta_2) / 256;
            }
        }

        private float N16
        {
            get
            {

                return 729f * (1f / 3 - zai) * (1 - zai_2) * (1f / 3 + eta) * (1 - eta_2) / 256;
            }
        }


    }
}
