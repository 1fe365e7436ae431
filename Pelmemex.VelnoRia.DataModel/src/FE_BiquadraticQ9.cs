/*
 * Evaluates the nine biquadratic Lagrange shape functions of a quadrilateral element at one point
 * in natural coordinates, with zai and eta in -1..1. It uses them either to add weights into a row
 * of a global matrix or to interpolate nodal values. An instance is tied to a single point, and
 * the constructor caches the squared coordinates that every shape function and derivative reuses.
 * Local nodes 0-3 are the corners, 4-7 the midpoints of the bottom, right, top and left edges, and
 * 8 the centre. NodeMap translates these local nodes into global node numbers.
 */
using DotNetMatrix;
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// FE_BiquadraticQ9
    /// </summary>
    public class FE_BiquadraticQ9
    {
        double zai;
        double eta;

        /// <summary>
        /// Squares of the coordinates, reused by every N, dN and d2N formula.
        /// </summary>
        double zai_2, eta_2;

        /// <summary>
        /// The number of nodes per element.
        /// </summary>
        public int NumberOfNodes
        {
            get
            {
                return numberOfNodes;
            }
        }
        /// <summary>
        /// Fixed at nine, so every loop here reads nine columns of LocalToGlobal.
        /// </summary>
        int numberOfNodes = 9;

        /// <summary>
        /// Initializes a new instance of the <see cref="FE_BiquadraticQ9"/> class.
        /// </summary>
        /// <param name="Zai">The relative position within the rectangular grid.</param>
        public FE_BiquadraticQ9((double zai, double eta) Zai)
        {
            zai = Zai.zai;
            eta = Zai.eta;
            zai_2 = Math.Pow(zai, 2.0);
            eta_2 = Math.Pow(eta, 2.0);
        }

        /// <summary>
        /// Sets the shape matrix.
        /// </summary>
        /// <param name="shapeMatrix">The shape matrix.</param>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="elementIndex">Index of the element.</param>
        /// <param name="nodeMap">The node map.</param>
        /// <param name="factor">The multiplicative factor.</param>
        public void SetShapeMatrix(GeneralMatrix shapeMatrix, int rowIndex, int elementIndex, NodeMap nodeMap, double factor = 1.0)
        {
            // Adds rather than overwrites, so calls for several elements sharing a boundary point
            // accumulate into the same row; a global node shared by those elements sums its
            // weights.
            for (int nodeIndex = 0; nodeIndex < numberOfNodes; nodeIndex++)
            {
                int globalNodeIndex = nodeMap.LocalToGlobal[elementIndex, nodeIndex];
                double ele = shapeMatrix.GetElement(rowIndex, globalNodeIndex);
                ele += N(nodeIndex) * factor;
                shapeMatrix.SetElement(rowIndex, globalNodeIndex, ele);
            }
        }

        /// <summary>
        /// Sets the shape matrix with the constant slope constrain.
        /// </summary>
        /// <param name="shapeMatrix">The shape matrix.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <param name="elementIndex">The element index.</param>
        /// <param name="nodeMap">The node map.</param>
        /// <param name="factor">The multiplicative factor.</param>
        /// <param name="derivativeIndex">The derivative index.</param>
        public void SetShapeMatrixConstantSlopeConstraint(GeneralMatrix shapeMatrix, int rowIndex, int elementIndex, NodeMap nodeMap, double factor, int derivativeIndex)
        {
            // Same accumulation, but adds each shape function's second derivative with respect to
            // zai when derivativeIndex is 0, and with respect to eta for any other value.
            for (int nodeIndex = 0; nodeIndex < numberOfNodes; nodeIndex++)
            {
                int globalNodeIndex = nodeMap.LocalToGlobal[elementIndex, nodeIndex];
                double ele = shapeMatrix.GetElement(rowIndex, globalNodeIndex);

                (double zai2, double eta2, double zai_eta) = d2N(nodeIndex);
                double constrain = (derivativeIndex == 0) ? zai2 : eta2;

                ele += constrain * factor;
                shapeMatrix.SetElement(rowIndex, globalNodeIndex, ele);
            }
        }

        /// <summary>
        /// Interpolates the value at the natural coordinates of this element.
        /// </summary>
        /// <param name="X_a">The solved nodal values.</param>
        /// <param name="e">The element index.</param>
        /// <param name="nodeMap">The node map.</param>
        /// <returns></returns>
        public double Interpolate(GeneralMatrix X_a, int e, NodeMap nodeMap)
        {
            // The nine shape functions sum to 1 everywhere, so equal nodal values interpolate to
            // that same value.
            double interpolatedValue = 0.0;

            for (int i = 0; i < numberOfNodes; i++)
            {
                int globalNodeIndex = nodeMap.LocalToGlobal[e, i];
                interpolatedValue += N(i) * X_a[globalNodeIndex, 0];
            }

            return interpolatedValue;
        }

        /// <summary>
        /// The N values.
        /// </summary>
        /// <param name="nodeIndex">The node number.</param>
        /// <returns></returns>
        public double N(int nodeIndex)
        {
            // Each function is 1 at its own node and 0 at the other eight. Example at zai = 1, eta
            // = -1 (node 1): N1 = (1 + 1)(1 + 1) / 4 = 1, while N0 has zai² - zai = 0. At the
            // centre only N8 is non-zero, and it equals 1.
            if (nodeIndex == 0)
            {
                return (zai_2 - zai) * (eta_2 - eta) / 4.0;
            }
            else if (nodeIndex == 1)
            {
                return (zai_2 + zai) * (eta_2 - eta) / 4.0;
            }
            else if (nodeIndex == 2)
            {
                return (zai_2 + zai) * (eta_2 + eta) / 4.0;
            }
            else if (nodeIndex == 3)
            {
                return (zai_2 - zai) * (eta_2 + eta) / 4.0;
            }
            else if (nodeIndex == 4)
            {
                return (1.0 - zai_2) * (eta_2 - eta) / 2.0;
            }
            else if (nodeIndex == 5)
            {
                return (zai_2 + zai) * (1.0 - eta_2) / 2.0;
            }
            else if (nodeIndex == 6)
            {
                return (1.0 - zai_2) * (eta_2 + eta) / 2.0;
            }
            else if (nodeIndex == 7)
            {
                return (zai_2 - zai) * (1.0 - eta_2) / 2.0;
            }
            else if (nodeIndex == 8)
            {
                return (1.0 - zai_2) * (1.0 - eta_2);
            }

            // An index outside 0-8 yields NaN, which then spreads into any sum it enters.
            return double.NaN;
        }

        /// <summary>
        /// The first order derivatives of N.
        /// </summary>
        /// <param name="nodeIndex">The node number.</param>
        /// <returns></returns>
        public (double zai, double eta) dN(int nodeIndex)
        {
            // Partial derivatives with respect to zai and eta, from differentiating one factor of
            // N at a time; for node 0, 2zai - 1 is the derivative of zai² - zai.
            if (nodeIndex == 0)
            {
                double d1 = (2.0 * zai - 1.0) * (eta_2 - eta) / 4.0;
                double d2 = (zai_2 - zai) * (2.0 * eta - 1.0) / 4.0;

                return (d1, d2);
            }
            else if (nodeIndex == 1)
            {
                double d1 = (2.0 * zai + 1.0) * (eta_2 - eta) / 4.0;
                double d2 = (zai_2 + zai) * (2.0 * eta - 1.0) / 4.0;

                return (d1, d2);
            }
            else if (nodeIndex == 2)
            {
                double d1 = (2.0 * zai + 1.0) * (eta_2 + eta) / 4.0;
                double d2 = (zai_2 + zai) * (2.0 * eta + 1.0) / 4.0;

                return (d1, d2);
            }
            else if (nodeIndex == 3)
            {
                double d1 = (2.0 * zai + -1.0) * (eta_2 + eta) / 4.0;
                double d2 = (zai_2 - zai) * (2.0 * eta + 1.0) / 4.0;

                return (d1, d2);
            }
            else if (nodeIndex == 4)
            {
                double d1 = -zai * (eta_2 - eta);
                double d2 = (1.0 - zai_2) * (2.0 * eta - 1.0) / 2.0;
                return (d1, d2);
            }
            else if (nodeIndex == 5)
            {
                double d1 = (2.0 * zai + 1.0) * (1.0 - eta_2) / 2.0;
                double d2 = -(zai_2 + zai) * eta;
                return (d1, d2);
            }
            else if (nodeIndex == 6)
            {
                double d1 = -zai * (eta_2 + eta);
                double d2 = (1.0 - zai_2) * (2.0 * eta + 1.0) / 2.0;
                return (d1, d2);
            }
            else if (nodeIndex == 7)
            {
                double d1 = (2.0 * zai - 1.0) * (1.0 - eta_2) / 2.0;
                double d2 = (zai_2 - zai) * (-eta);
                return (d1, d2);
            }
            else if (nodeIndex == 8)
            {
                double d1 = -2.0 * zai * (1.0 - eta_2);
                double d2 = (1.0 - zai_2) * -2.0 * eta;
                return (d1, d2);
            }

            // An index outside 0-8 gives NaN for both derivatives.
            return (d1: double.NaN, d2: double.NaN);
        }

        /// <summary>
        /// Get the second order derivatives of the N
        /// </summary>
        /// <param name="nodeIndex">The node number.</param>
        /// <returns></returns>
        public (double zai, double eta, double zai_eta) d2N(int nodeIndex)
        {
            // The first value is the second derivative with respect to zai and the second value
            // the second derivative with respect to eta; for node 8, differentiating (1 - zai²)
            // twice gives -2, hence -2(1 - eta²).
            if (nodeIndex == 0)
            {
                double d1 = (eta_2 - eta) / 2.0;
                double d2 = (zai_2 - zai) / 2.0;
                double d3 = (2.0 * zai - 1.0) * (2.0 * eta - 1.0) / 4.0;
                return (d1, d2, d3);
            }
            else if (nodeIndex == 1)
            {
                double d1 = (eta_2 - eta) / 2.0;
                double d2 = (zai_2 + zai) / 2.0;
                double d3 = (2.0 * zai + 1.0) * (2.0 * eta - 1.0) / 4.0;
                return (d1, d2, d3);
            }
            else if (nodeIndex == 2)
            {
                double d1 = (eta_2 + eta) / 2.0;
                double d2 = (zai_2 + zai) / 2.0;
                double d3 = (2.0 * zai + 1.0) * (2.0 * eta + 1.0) / 4.0;
                return (d1, d2, d3);
            }
            else if (nodeIndex == 3)
            {
                double d1 = (eta_2 + eta) / 2.0;
                double d2 = (zai_2 - zai) / 2.0;
                double d3 = (2.0 * zai - 1.0) * (2.0 * eta + 1.0) / 4.0;
                return (d1, d2, d3);
            }
            else if (nodeIndex == 4)
            {
                double d1 = -(eta_2 - eta);
                double d2 = 1.0 - zai_2;
                double d3 = -zai * (2.0 * eta - 1.0);
                return (d1, d2, d3);
            }
            else if (nodeIndex == 5)
            {
                double d1 = 1.0 - eta_2;
                double d2 = -(zai_2 + zai);
                double d3 = -(2.0 * zai + 1.0) * eta;
                return (d1, d2, d3);
            }
            else if (nodeIndex == 6)
            {
                double d1 = -(eta_2 + eta);
                double d2 = 1.0 - zai_2;
                double d3 = -zai * (2.0 * eta + 1.0);
                return (d1, d2, d3);
            }
            else if (nodeIndex == 7)
            {
                double d1 = 1.0 - eta_2;
                double d2 = -(zai_2 - zai);
                double d3 = -(2.0 * zai - 1.0) * eta;
                return (d1, d2, d3);
            }
            else if (nodeIndex == 8)
            {
                double d1 = -2.0 * (1.0 - eta_2);
                double d2 = -2.0 * (1.0 - zai_2);
                double d3 = 4.0 * zai * eta;
                return (d1, d2, d3);
            }

            return (d1: double.NaN, d2: double.NaN, d3: double.NaN);
        }
    }
}
