/*
 * Splits a chip run's captured images between its PCR cycling part and its melting curve part,
 * following the run's protocol. ExtractProtocolSegments walks the protocol segments in order and
 * measures each one's span in the run's full image list through ExtractedProtocolSegment. It
 * merges all PCR segments with images into one and keeps a single melting curve segment after
 * them. The static checks build a fresh extractor each time and turn any exception into false.
 */
using System.Collections;
using System.Collections.Generic;
using Pelmemex.VelnoRia.ErrorHandle;
using System;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	public class ProtocolSegmentExtractor
	{
		public class ExtractedProtocolSegment
		{
			string name = string.Empty;
			int shotCount;
			int sliceCount;
			bool isMeltingCurve;
			int firstIndex;
			int lastIndex;
			int repeats;
			ArrayList imageList = new ArrayList();

			public ExtractedProtocolSegment(ChipRun chipRun, ProtocolSegmentTemplate seg, int startingIndex)
			{
				// Each shot spans one image per probe type plus one more, so 2 probe types give 3
				// images per shot.
				int img_per_probe = chipRun.probeTypeArray.Length + 1;
				name = seg.Name;
				sliceCount = seg.Slices.Count;
				repeats = seg.Repeat;
				firstIndex = startingIndex;
				int slices = 0;
				// isMeltingCurve follows the last capturing slice only. A slice with a temperature
				// increment counts one shot per ramp step; a plain capturing slice counts one
				// shot.
				for (int i = 0; i < seg.Slices.Count; i++)
				{
					ProtocolSliceTemplate slice = seg.Slices[i] as ProtocolSliceTemplate;
					if (slice.CaptureImage)
					{
						if (slice.TempIncrementEndSlice == null)
						{
							isMeltingCurve = false;
							slices++;
						}
						else
						{
							isMeltingCurve = true;
							slices += slice.GetTemperatureRampStepCount();
						}
					}
				}
				slices *= repeats;
				// With 2 capturing slices, 40 repeats, 3 images per shot and firstIndex 0,
				// lastIndex is 239. If the full list holds only 200 images, it is cut to 199 and
				// shotCount becomes 200 / 3 = 66 by integer division.
				lastIndex = firstIndex + slices * img_per_probe - 1;
				List<object> fullImgList = chipRun.GetFullBMImageObjectList();
				if (fullImgList.Count <= lastIndex)
					lastIndex = fullImgList.Count - 1;
				if (fullImgList.Count > firstIndex)
				{
					for (int i = firstIndex; i <= lastIndex; i++)
					{
						imageList.Add(fullImgList[i]);
					}
				}
				shotCount = imageList.Count / img_per_probe;
			}

			/// <summary>
			/// Recomputes shots from the collected images and sets repeats to the shot count. It is
			/// called after PCR segments are merged, when the constructor's counts no longer match
			/// the image list.
			/// </summary>
			public void UpdateByImageCount(int probe_count)
			{
				shotCount = imageList.Count / (1 + probe_count);
				repeats = shotCount;
			}

			public override string ToString()
			{
				return this.name;
			}

			public string Name => this.name;

			public int ShotCount
			{
				get { return shotCount; }
				set { shotCount = value; }
			}

			public int SliceCount => sliceCount;

			public bool IsMeltingCurve => isMeltingCurve;

			public int FirstShotIndex
			{
				get { return firstIndex; }
				set { firstIndex = value; }
			}

			/// <summary>
			/// Counts the index span, which after merging runs from the first PCR segment's start
			/// to the last merged one's end.
			/// </summary>
			public int SegmentImageCount => lastIndex - firstIndex + 1;

			public int LastShotIndex
			{
				get { return lastIndex; }
				set { lastIndex = value; }
			}

			public int Repeats => repeats;

			public ArrayList ImageList => imageList;
		}

		public List<ExtractedProtocolSegment> segments;

		/// <summary>
		/// Check if MCA+PCR protocol
		/// </summary>
		public static bool MCAProtocolExtractionRequired(ChipRun chipRun)
		{
			bool result = false;
			try
			{
				ProtocolSegmentExtractor extractor = new ProtocolSegmentExtractor();
				extractor.ExtractProtocolSegments(chipRun);
				// True when the run's image data count differs from the melting segment's image
				// count. Extraction exceptions, including a protocol of the wrong shape, give
				// false.
				if (extractor.IsValidPCRMCAProtocol() && chipRun.ImageDataArrayList.Count != extractor.segments[1].SegmentImageCount)
				{
					// we need class extractor for melting curve part of protocol
					result = true;
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Check if MCA+PCR protocol
		/// </summary>
		public static bool PCRProtocolExtractionRequired(ChipRun chipRun)
		{
			bool result = false;
			try
			{
				ProtocolSegmentExtractor extractor = new ProtocolSegmentExtractor();
				extractor.ExtractProtocolSegments(chipRun);
				// True when the run holds more image data than the merged PCR segment spans.
				if (extractor.IsValidPCRMCAProtocol() && chipRun.ImageDataArrayList.Count > extractor.segments[0].SegmentImageCount)
				{
					result = true;
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Check if MCA+PCR protocol
		/// </summary>
		public static bool ContainsValidPCRMCAProtocol(ChipRun chipRun)
		{
			try
			{
				ProtocolSegmentExtractor extractor = new ProtocolSegmentExtractor();
				extractor.ExtractProtocolSegments(chipRun);
				if (extractor.IsValidPCRMCAProtocol())
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Check if a later segment with images differs from the first segment in melting curve mode
		/// </summary>
		public bool RequiresExtraction()
		{
			if (segments == null)
				return false;

			// prevMode is set only from the first segment, so every later segment is compared with
			// the first one. A differing segment without images does not count.
			bool prevMode = false;
			bool hasDiffModes = false;
			for (int i = 0; i < segments.Count; i++)
			{
				if (i == 0)
				{
					prevMode = segments[i].IsMeltingCurve;
				}
				else
				{
					if (prevMode != segments[i].IsMeltingCurve)
					{
						if (segments[i].ImageList.Count > 0)
						{
							hasDiffModes = true;
							break;
						}
					}
				}
			}

			return hasDiffModes;
		}

		/// <summary>
		/// Check if the chip run has only one segment for capturing of PCR cycling image and one segment for melting curve
		/// </summary>
		public bool IsValidPCRMCAProtocol()
		{
			if (segments == null)
			{
				return false;
			}

			// Passes only for a PCR segment followed by a melting segment, judged by
			// IsMeltingCurve from the captured slices rather than by SegmentType.
			if (segments.Count != 2)
			{
				return false;
			}

			if (segments[0].IsMeltingCurve)
			{
				return false;
			}

			if (!segments[1].IsMeltingCurve)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// extracts shot count, image list of all image shots for each protocol segment
		/// </summary>
		/// <param name="chipRun"></param>
		public void ExtractProtocolSegments(ChipRun chipRun)
		{
			if (chipRun == null)
				throw new ArgumentException("Chip run object is null");
			if (chipRun.ModelProtocol == null)
				throw new ArgumentException("Chip run's protocol object is null");

			// Reset before any check can throw, so after a failure segments is an empty list and
			// IsValidPCRMCAProtocol returns false.
			segments = new List<ExtractedProtocolSegment>();

			int startingIndex = 0;

			ExtractedProtocolSegment pcrEvents = null;
			ExtractedProtocolSegment mcaEvents = null;

			for (int e = 0; e < chipRun.ModelProtocol.Segments.Count; e++)
			{
				ProtocolSegmentTemplate seg = chipRun.ModelProtocol.Segments[e] as ProtocolSegmentTemplate;
				ExtractedProtocolSegment newSeg = new ExtractedProtocolSegment(chipRun, seg, startingIndex);
				// Segments with no shots are skipped and do not move startingIndex.
				if (newSeg.ShotCount > 0)
				{
					if (seg.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.MeltingCurve)
					{
						// A second melting curve segment with shots fails the whole extraction.
						if (mcaEvents != null)
							throw new Exception("Wrong PCR+MCA Protocol");

						mcaEvents = newSeg;
					}
				}
				if (newSeg.ShotCount > 0)
				{
					if (seg.SegmentType != ProtocolSegmentTemplate.SegmentTypeEnum.MeltingCurve)
					{
						// Any PCR segment with shots after the melting segment fails, so all PCR
						// images must come before the melting images.
						if (mcaEvents != null)
							throw new Exception("Wrong PCR+MCA Protocol");

						if (pcrEvents == null)
						{
							pcrEvents = newSeg;
						}
						else
						{
							// Later PCR segments are merged into the first: the span grows and
							// their images are appended.
							pcrEvents.LastShotIndex = newSeg.LastShotIndex;
							pcrEvents.ImageList.AddRange(newSeg.ImageList);
						}
						// Only PCR segments advance startingIndex, so the melting segment starts
						// right after the last PCR image.
						startingIndex = newSeg.LastShotIndex + 1;
					}
				}
			}
			// Both parts must be present with shots, otherwise extraction throws.
			if (pcrEvents == null || mcaEvents == null)
				throw new Exception("Wrong PCR+MCA Protocol");

			//for PCR+MCA only update the first segment
			pcrEvents.UpdateByImageCount(chipRun.probeTypeArray.Length);

			this.segments.Add(pcrEvents);
			this.segments.Add(mcaEvents);
		}
	}
}
