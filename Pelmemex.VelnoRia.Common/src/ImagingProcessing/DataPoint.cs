using System;

namespace Pelmemex.VelnoRia.Common.ImagingProcessing.ClusteringMixtureModel
{
	/// <summary>
	/// One point of a mixture-model clustering, the element type of C1DDataPoints' arrays.
	/// </summary>
	[Serializable]
	public class DataPoint
	{
	}
}
