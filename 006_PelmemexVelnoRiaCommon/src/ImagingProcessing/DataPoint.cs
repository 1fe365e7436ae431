using System;

namespace Pelmemex.VelnoRia.Common.ImagingProcessing.ClusteringMixtureModel
{
	/// <summary>
	/// One point of a mixture-model clustering: its coordinates and the label of the cluster it
	/// belongs to (the per-point form of MixtureModelProxy.DataPoints / DataPointLabels).
	/// </summary>
	[Serializable]
	public class DataPoint
	{
		public double[] Coordinates;
		public int Label;
	}
}
