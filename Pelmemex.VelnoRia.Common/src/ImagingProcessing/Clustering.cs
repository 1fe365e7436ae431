using System;

namespace Pelmemex.VelnoRia.Common.ImagingProcessing
{
	/// <summary>
	/// Geometry of a two-dimensional point cluster.
	/// </summary>
	public static class Clustering
	{
		/// <summary>
		/// Principal axes of a symmetric 2x2 covariance matrix. Row 0 of the result is the major
		/// axis, row 1 the minor axis: each the eigenvector (x, y) of the matrix scaled to the
		/// square root of its eigenvalue, i.e. the one-standard-deviation semi-axis of the cluster.
		/// </summary>
		public static double[,] ComputeMajorMinorAxis(double[,] covariance)
		{
			double a = covariance[0, 0];
			double b = (covariance[0, 1] + covariance[1, 0]) / 2.0;
			double c = covariance[1, 1];

			double mean = (a + c) / 2.0;
			double root = Math.Sqrt((a - c) * (a - c) / 4.0 + b * b);
			double lambdaMajor = mean + root;
			double lambdaMinor = mean - root;

			// eigenvector of the major eigenvalue; the minor one is perpendicular to it
			double vx, vy;
			if (b != 0)
			{
				vx = b;
				vy = lambdaMajor - a;
			}
			else if (a >= c)
			{
				vx = 1;
				vy = 0;
			}
			else
			{
				vx = 0;
				vy = 1;
			}
			double norm = Math.Sqrt(vx * vx + vy * vy);
			vx /= norm;
			vy /= norm;

			double major = Math.Sqrt(Math.Max(lambdaMajor, 0));
			double minor = Math.Sqrt(Math.Max(lambdaMinor, 0));

			double[,] axes = new double[2, 2];
			axes[0, 0] = vx * major;
			axes[0, 1] = vy * major;
			axes[1, 0] = -vy * minor;
			axes[1, 1] = vx * minor;
			return axes;
		}
	}
}
