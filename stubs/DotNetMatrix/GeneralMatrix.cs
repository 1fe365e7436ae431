// A stand-in for the outside DotNetMatrix library's GeneralMatrix: a dense double matrix with only
// the members the data model calls. Solve is handed on to MathNet.Numerics (QR, least squares
// when the matrix has more rows than columns).
using System;
using MathNet.Numerics.LinearAlgebra;

namespace DotNetMatrix
{
    [Serializable]
    public class GeneralMatrix
    {
        private readonly double[][] A;
        private readonly int m, n;

        public GeneralMatrix(int rows, int cols)
        {
            m = rows;
            n = cols;
            A = new double[rows][];
            for (int i = 0; i < rows; i++)
                A[i] = new double[cols];
        }

        /// <summary>The backing rows; writing into them changes the matrix.</summary>
        public double[][] Array
        {
            get { return A; }
        }

        public double GetElement(int i, int j)
        {
            return A[i][j];
        }

        public void SetElement(int i, int j, double s)
        {
            A[i][j] = s;
        }

        public double this[int i, int j]
        {
            get { return A[i][j]; }
            set { A[i][j] = value; }
        }

        /// <summary>Solution X of A*X = B: exact when square, least squares when A has more rows.</summary>
        public GeneralMatrix Solve(GeneralMatrix B)
        {
            if (B.m != m)
                throw new ArgumentException("Matrix row dimensions must agree.");
            Matrix<double> a = Matrix<double>.Build.DenseOfRowArrays(A);
            Matrix<double> b = Matrix<double>.Build.DenseOfRowArrays(B.A);
            Matrix<double> x = a.QR().Solve(b);
            GeneralMatrix X = new GeneralMatrix(x.RowCount, x.ColumnCount);
            for (int i = 0; i < x.RowCount; i++)
                for (int j = 0; j < x.ColumnCount; j++)
                    X.A[i][j] = x[i, j];
            return X;
        }
    }
}
