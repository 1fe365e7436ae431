/*
 * Evaluates, at one point (zai, eta) of the square [-1,1]², the Hermite shape functions of a
 * 4-node element with four unknowns per node: value, zai slope, eta slope and cross term.
 * SetShapeMatrix adds these weights into one row of a global matrix. Interpolate sums them against
 * a column of nodal values. Both use NodeMap.LocalToGlobal to map a local node to a global node
 * whose unknowns fill four consecutive slots. The point is fixed in the constructor, so each point
 * needs a new instance.
 */
using System;
using DotNetMatrix;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This class is a shape function which considers C1-continuity.
    /// Gradient can be factored into the problem, but does not for now.
    /// </summary>
    public class FE_Q4HermiteShape
    {
        private int numberOfNodes = 4;
        public int NumberOfNodes { get { return numberOfNodes; } }
        /// <summary>
        /// Node g uses global slots g*4 to g*4+3, in the order value, zai slope, eta slope, cross
        /// term.
        /// </summary>
        private int dof = 4; // Degree of freedom; number of value needs to be known at one node.
        public int NumberOfDegreesOfFreedom { get { return dof; } }

        private double zai;
        private double eta;
        private double zai_2;
        private double eta_2;

        /// <param name="Zai">Valued between [-1,1]</param>
        public FE_Q4HermiteShape((double, double) Zai)
        {
            // The squares are computed once here because every shape function uses them.
            zai = Zai.Item1;
            eta = Zai.Item2;
            zai_2 = Math.Pow(zai, 2);
            eta_2 = Math.Pow(eta, 2);
        }

        /// <summary>
        /// Adds, rather than overwrites, factor times the weights of each node of element
        /// elementIndex into row rowIndex, so calls for several elements or points accumulate.
        /// Example: a local node mapped to global node 5 writes columns 20 to 23.
        /// </summary>
        public void SetShapeMatrix(GeneralMatrix shapeMatrix, int rowIndex, int elementIndex, NodeMap nodeMap, double factor = 1)
        {
            for (int i = 0; i < numberOfNodes; i++)
            {
                int columnIndex = nodeMap.LocalToGlobal[elementIndex, i] * dof;
                // Only Item3 of d2N is used; its other two items are always NaN.
                var values = new double[] { N(i), dN(i).Item1, dN(i).Item2, d2N(i).Item3 };
                for (int j = 0; j < dof; j++)
                {
                    double value = shapeMatrix.GetElement(rowIndex, columnIndex + j) + values[j] * factor;
                    shapeMatrix.SetElement(rowIndex, columnIndex + j, value);
                }
            }
        }

        /// <summary>
        /// Returns the interpolated value at this point for element e, using the same weights as
        /// SetShapeMatrix and taking the nodal unknowns from column 0 of X_a.
        /// </summary>
        public double Interpolate(GeneralMatrix X_a, int e, NodeMap nodeMap)
        {
            double result = 0;
            for (int i = 0; i < numberOfNodes; i++)
            {
                int columnIndex = nodeMap.LocalToGlobal[e, i] * dof;

                result += N(i) * X_a[columnIndex, 0] + dN(i).Item1 * X_a[columnIndex + 1, 0] + dN(i).Item2 * X_a[columnIndex + 2, 0] + d2N(i).Item3 * X_a[columnIndex + 3, 0];
            }
            return result;
        }

        /// <param name="nodeIndex">Ordering start with left-bottom and then clockwise</param>
        public double N(int nodeIndex)
        {
            // Node 0 is at (-1,-1), 1 at (1,-1), 2 at (1,1) and 3 at (-1,1). Each function is a
            // product of 1-D cubics that equal 1 at the node and have zero value and slope at the
            // other end. Check for node 0 at (-1,-1): (4)(1)(4)(1)/16 = 1.
            if (nodeIndex == 0)
            {
                return (zai_2 - 2 * zai + 1) * (zai + 2) * (eta_2 - 2 * eta + 1) * (eta + 2) / 16;
            }
            else if (nodeIndex == 1)
            {
                return -(zai_2 + 2 * zai + 1) * (zai - 2) * (eta_2 - 2 * eta + 1) * (eta + 2) / 16;
            }
            else if (nodeIndex == 2)
            {
                return (zai_2 + 2 * zai + 1) * (zai - 2) * (eta_2 + 2 * eta + 1) * (eta - 2) / 16;
            }
            else if (nodeIndex == 3)
            {
                return -(zai_2 - 2 * zai + 1) * (zai + 2) * (eta_2 + 2 * eta + 1) * (eta - 2) / 16;
            }
            return double.NaN; //This will definitely cause problem somewhere.
        }

        /// <summary>
        /// Item1 and Item2 weight the zai-slope and eta-slope unknowns. Each is 0 at every node and
        /// has unit slope in its own direction at its node. Check for node 0: the slope of
        /// (1-zai)²(zai+1)/4 at zai = -1 is 4/4 = 1, and the eta factor is 1 there.
        /// </summary>
        public (double, double) dN(int nodeIndex)
        {
            if (nodeIndex == 0)
            {
                double dNdzai = (zai_2 - 2 * zai + 1) * (zai + 1) * (eta_2 - 2 * eta + 1) * (eta + 2) / 16;
                double dNdeta = (zai_2 - 2 * zai + 1) * (zai + 2) * (eta_2 - 2 * eta + 1) * (eta + 1) / 16;
                return (dNdzai, dNdeta);
            }
            else if (nodeIndex == 1)
            {
                double dNdzai = (zai_2 + 2 * zai + 1) * (zai - 1) * (eta_2 - 2 * eta + 1) * (eta + 2) / 16;
                double dNdeta = -(zai_2 + 2 * zai + 1) * (zai - 2) * (eta_2 - 2 * eta + 1) * (eta + 1) / 16;
                return (dNdzai, dNdeta);
            }
            else if (nodeIndex == 2)
            {
                double dNdzai = -(zai_2 + 2 * zai + 1) * (zai - 1) * (eta_2 + 2 * eta + 1) * (eta - 2) / 16;
                double dNdeta = -(zai_2 + 2 * zai + 1) * (zai - 2) * (eta_2 + 2 * eta + 1) * (eta - 1) / 16;
                return (dNdzai, dNdeta);
            }
            else if (nodeIndex == 3)
            {
                double dNdzai = -(zai_2 - 2 * zai + 1) * (zai + 1) * (eta_2 + 2 * eta + 1) * (eta - 2) / 16;
                double dNdeta = (zai_2 - 2 * zai + 1) * (zai + 2) * (eta_2 + 2 * eta + 1) * (eta - 1) / 16;
                return (dNdzai, dNdeta);
            }
            return (double.NaN, double.NaN);
        }

        /// <summary>
        /// Item3 weights the cross-term unknown. It is the product of the zai-slope and eta-slope
        /// 1-D factors, so its value and both slopes are zero at every node. Items 1 and 2 are
        /// always NaN, and an index outside 0 to 3 gives NaN in all three.
        /// </summary>
        public (double, double, double) d2N(int nodeIndex)
        {
            double dNdzaideta = double.NaN;
            double dNdzaipideta = double.NaN;
            if (nodeIndex == 0)
            {
                double dNdetadeta = (zai_2 - 2 * zai + 1) * (zai + 1) * (eta_2 - 2 * eta + 1) * (eta + 1) / 16;
                return (dNdzaideta, dNdzaipideta, dNdetadeta);
            }
            else if (nodeIndex == 1)
            {
                double dNdetadeta = (zai_2 + 2 * zai + 1) * (zai - 1) * (eta_2 - 2 * eta + 1) * (eta + 1) / 16;
                return (dNdzaideta, dNdzaipideta, dNdetadeta);
            }
            else if (nodeIndex == 2)
            {
                double dNdetadeta = (zai_2 + 2 * zai + 1) * (zai - 1) * (eta_2 + 2 * eta + 1) * (eta - 1) / 16;
                return (dNdzaideta, dNdzaipideta, dNdetadeta);
            }
            else if (nodeIndex == 3)
            {
                double dNdetadeta = (zai_2 - 2 * zai + 1) * (zai + 1) * (eta_2 + 2 * eta + 1) * (eta - 1) / 16;
                return (dNdzaideta, dNdzaipideta, dNdetadeta);
            }
            return (double.NaN, double.NaN, double.NaN);
        }
    }
}
