/*
 * Turns a protocol model into a flat slice-by-slice form and can hand it to the protocol parser.
 * CompensateModel and UnrollModel both copy the model and expand every segment repeat into
 * explicit slices, with Repeat set to 1. Both number PCR cycles, expand temperature-increment
 * slices into single steps, and stamp each output slice with its source position and its new
 * position. CompensateModel also reads thermal compensation data and inserts overshoot slices
 * ahead of each compensated hold. TranslateModelToParser copies a model into the ProtocolParser
 * singleton's segment and slice arrays.
 */
using System;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	public class ProtocolModelTranslator
	{
		/// <summary>
		/// Returns null when the compensation file cannot be read, or when a slice names a
		/// compensation ID that is not found.
		/// </summary>
		public static ProtocolModelTemplate CompensateModel(ProtocolModelTemplate protocolModel)
		{
			///read thermal compensation model file
			ThermalCompensationModels thermalModel = new ThermalCompensationModels();
			// The compensation file is read again on every call.
			if (!thermalModel.ReadThermalCompensationModelFile())
				return null;

			ProtocolModelTemplate newModel = new ProtocolModelTemplate(protocolModel);
			newModel.Segments.Clear();

			ProtocolSliceTemplate previousSlice = null;
			// These live across all segments, so cycle numbers keep counting through later PCR
			// segments instead of restarting.
			int pcrCycle = 0;
			bool startPCRCycle = false;
			for (int i = 0; i < protocolModel.Segments.Count; i++)
			{
				ProtocolSegmentTemplate prtSegment = (ProtocolSegmentTemplate)protocolModel.Segments[i];
				ProtocolSegmentTemplate newSegment = new ProtocolSegmentTemplate(prtSegment);
				newSegment.Slices.Clear();

				//iterate the repeats, each slice will be repeated
				newSegment.Repeat = 1;    //bug 22066
				// Each repeat is emitted as its own set of slices. An end-of-segment capture is
				// kept only on the last repeat, so it is taken once per segment.
				for (int b = 0; b < prtSegment.Repeat; b++)
				{
					// The first PCR repeat in the whole model gets cycle 0, and each later PCR
					// repeat adds one. For PCR segments of 3 and 2 repeats, the repeats get cycles
					// 0, 1, 2, 3 and 4, plus any numbers taken by increment steps.
					if (prtSegment.PCRCycle && !startPCRCycle)
					{//new cycle started
						startPCRCycle = true;
						pcrCycle = 0;
					}
					else if (prtSegment.PCRCycle)
					{//segment cycle inc;
						pcrCycle++;
					}

					for (int j = 0; j < prtSegment.Slices.Count; j++)
					{
						ProtocolSliceTemplate prtSlice = (ProtocolSliceTemplate)prtSegment.Slices[j];

						int holdingTime = prtSlice.Duration;
						// First repeat wins over last repeat. With Repeat 1, both tests match b =
						// 0, so a positive FirstSliceDuration is used and LastSliceDuration
						// applies only when FirstSliceDuration is not positive.
						if (b == 0 && prtSlice.FirstSliceDuration > 0)
							holdingTime = prtSlice.FirstSliceDuration;
						else if (b == prtSegment.Repeat - 1 && prtSlice.LastSliceDuration > 0)
							holdingTime = prtSlice.LastSliceDuration;

						///get thermal compensation
						ThermalCompensation compensation = null;
						// Compensation applies only to constrained models and to slices with a
						// compensation ID. Other slices pass through as plain holds.
						if (newModel.ConstrainedModel)
						{
							if (!string.IsNullOrEmpty(prtSlice.CompensationID))
							{
								compensation = thermalModel.GetCompensation(prtSlice.CompensationID);
								if (compensation == null)
									return null;
							}
						}

						///inject the overshoots
						int uPresentTime = 0;

						if (compensation != null)
						{
							bool bApplyOverShootRule = true;
							if (previousSlice != null)
							{
								// Small temperature steps skip the overshoots: with a previous
								// slice at 60 and this one at 62, a threshold of 5 leaves only the
								// hold slice. previousSlice is the last hold or increment slice
								// built, whether or not it was added, and it carries any hold
								// offset already added to its temperature. It is null for the
								// model's first slice, which therefore always gets its overshoots.
								if (Math.Abs(previousSlice.Temperature - prtSlice.Temperature) < compensation.nOvershootThreshold)
									bApplyOverShootRule = false;
							}

							if (bApplyOverShootRule)
							{
								for (int k = 0; k < compensation.arOvershoots.Count; k++)
								{
									ThermalCompensationOvershoot overshoot = (ThermalCompensationOvershoot)compensation.arOvershoots[k];
									if (overshoot != null)
									{
										ProtocolSliceTemplate newSlice = new ProtocolSliceTemplate();
										if (newSegment.PCRCycle)
											newSlice.PCRCycleIndex = pcrCycle;
										else
											newSlice.PCRCycleIndex = -1;

										newSlice.Name = prtSlice.Name;
										newSlice.Temperature = prtSlice.Temperature + overshoot.dOvershoot;
										newSlice.Duration = overshoot.Duration;
										newSlice.RampRate = overshoot.nRampRate;
										newSlice.WaitToReachTemp = overshoot.bWait;

										newSlice.ImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
										newSlice.CaptureImage = false;

										//prevent to be longer than prodefined holding time
										if (uPresentTime + newSlice.Duration > holdingTime)
										{
											// Overshoots together never exceed the hold time. With
											// a hold time of 30 and overshoots of 20 and 15, the
											// second is cut to 10 and uPresentTime reaches 30.
											newSlice.Duration = holdingTime - uPresentTime;
										}
										uPresentTime += newSlice.Duration;


										///set the index pointing to original slice
										newSlice.ProtocolLocation.OriginalProtocolSegmentIndex = i;
										newSlice.ProtocolLocation.OriginalProtocolSliceIndex = j;
										newSlice.ProtocolLocation.OriginalProtocolRepeat = b;

										// Overshoots cut to zero are dropped, so once the hold
										// time is used up, further overshoots add nothing.
										if (newSlice.Duration > 0)
										{
											newSegment.Slices.Add(newSlice);
										}
									}
								}
							}
						}

						///then populate the remaining holdup time
						ProtocolSliceTemplate newSlice2 = new ProtocolSliceTemplate(prtSlice);
						newSlice2.Duration = holdingTime;
						newSlice2.TempIncrementEndSlice = null;

						if (newSegment.PCRCycle)
							newSlice2.PCRCycleIndex = pcrCycle;
						else
							newSlice2.PCRCycleIndex = -1;
						if (compensation != null)
						{
							// The hold slice sits at the target plus the hold offset and runs only
							// for the time the overshoots left. In the example above, its duration
							// drops to 0.
							newSlice2.Temperature += compensation.dHoldOffset;
							newSlice2.RampRate = compensation.nRampRateToHold;
							newSlice2.WaitToReachTemp = compensation.bWaitAfterOvershoot;

							//minus all overshoot times;
							newSlice2.Duration -= uPresentTime;
						}

						//bug 22210: serial dilution only show at the begin slice
						if (newSlice2.CaptureImage && newSlice2.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
						{
							//bug 22210: serial dilution only show at the begin slice
							if (b != prtSegment.Repeat - 1)
								newSlice2.CaptureImage = false;
						}

						///set the index point to orginal slice
						newSlice2.ProtocolLocation.OriginalProtocolSegmentIndex = i;
						newSlice2.ProtocolLocation.OriginalProtocolSliceIndex = j;
						newSlice2.ProtocolLocation.OriginalProtocolRepeat = b;

						// A zero or negative hold is dropped unless it captures an image. In that
						// case it is kept at 1 second so the capture still happens.
						if (newSlice2.Duration > 0)
						{
							newSegment.Slices.Add(newSlice2);
						}
						else if (newSlice2.CaptureImage)
						{
							newSlice2.Duration = 1; //minimum 1 sec
							newSegment.Slices.Add(newSlice2);
						}
						//bug 19622: auto capture not correct
						previousSlice = newSlice2;

						///overwite the first slice temperature if there is each increment vector detected.
						///considering the effect of each temp increment to the thermal compensation
						if (prtSlice.TempIncrementEndSlice != null)
						{
							// The hold slice above covers the starting temperature, so k starts at
							// 1. With Temperature 60, an increment of 0.5 and 4 steps, slices at
							// 60.5, 61 and 61.5 follow, each lasting the end slice's duration.
							// These steps get no overshoots or hold offset, and in PCR segments
							// each one advances the cycle number.
							int steps = prtSlice.GetTemperatureRampStepCount();
							for (int k = 1; k <= steps - 1; k++)
							{
								double dTemperature = prtSlice.Temperature + k * prtSlice.TemperatureIncrement;

								ProtocolSliceTemplate newSlice3 = new ProtocolSliceTemplate(prtSlice);
								newSlice3.TempIncrementEndSlice = null;
								newSlice3.Duration = prtSlice.TempIncrementEndSlice.Duration;
								newSlice3.Temperature = dTemperature;

								newSlice3.ProtocolLocation.OriginalProtocolSegmentIndex = i;
								newSlice3.ProtocolLocation.OriginalProtocolSliceIndex = j;
								newSlice3.ProtocolLocation.OriginalProtocolRepeat = b;

								if (newSegment.PCRCycle)
								{
									pcrCycle++;
									newSlice3.PCRCycleIndex = pcrCycle;
								}
								else
									newSlice3.PCRCycleIndex = -1;

								newSegment.Slices.Add(newSlice3);

								//bug 19622: auto capture not correct
								previousSlice = newSlice3;
							}
						}
					}
				}
				newModel.Segments.Add(newSegment);
			}

			///set compensation indexes
			for (int i = 0; i < newModel.Segments.Count; i++)
			{
				// Runs after every slice is placed, so the compensated indices match final
				// positions in newModel. Each output slice can then be traced both to its source
				// segment, slice and repeat and to its place in the flat model.
				ProtocolSegmentTemplate newSegment = newModel.Segments[i] as ProtocolSegmentTemplate;
				for (int j = 0; j < newSegment.Slices.Count; j++)
				{
					ProtocolSliceTemplate newSlice = newSegment.Slices[j] as ProtocolSliceTemplate;
					newSlice.ProtocolLocation.CompensatedProtocolSegmentIndex = i;
					newSlice.ProtocolLocation.CompensatedProtocolSliceIndex = j;
				}
			}

			return newModel;
		}

		/// <summary>
		/// Same unrolling as CompensateModel but without compensation data: no overshoots and no
		/// hold offset. Each slice keeps its own ramp rate, temperature and wait flag.
		/// </summary>
		public static ProtocolModelTemplate UnrollModel(ProtocolModelTemplate protocolModel)
		{
			ProtocolModelTemplate newModel = new ProtocolModelTemplate(protocolModel);
			newModel.Segments.Clear();

			int pcrCycle = 0;
			bool startPCRCycle = false;
			for (int i = 0; i < protocolModel.Segments.Count; i++)
			{
				ProtocolSegmentTemplate prtSegment = (ProtocolSegmentTemplate)protocolModel.Segments[i];
				ProtocolSegmentTemplate newSegment = new ProtocolSegmentTemplate(prtSegment);
				newSegment.Slices.Clear();

				//iterate the repeats, each slice will be repeated
				newSegment.Repeat = 1;    //bug 22066
				for (int b = 0; b < prtSegment.Repeat; b++)
				{
					if (prtSegment.PCRCycle && !startPCRCycle)
					{//new cycle started
						startPCRCycle = true;
						pcrCycle = 0;
					}
					else if (prtSegment.PCRCycle)
					{//segment cycle inc;
						pcrCycle++;
					}

					for (int j = 0; j < prtSegment.Slices.Count; j++)
					{
						ProtocolSliceTemplate prtSlice = (ProtocolSliceTemplate)prtSegment.Slices[j];

						///just populate the remaining holdup time
						ProtocolSliceTemplate newSlice2 = new ProtocolSliceTemplate(prtSlice);
						newSlice2.TempIncrementEndSlice = null;		// do not unroll temp increments in a slice here

						if (newSegment.PCRCycle)
							newSlice2.PCRCycleIndex = pcrCycle;
						else
							newSlice2.PCRCycleIndex = -1;

						//bug 22210: serial dilution only show at the begin slice
						if (newSlice2.CaptureImage && newSlice2.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
						{
							//bug 22210: serial dilution only show at the begin slice
							if (b != prtSegment.Repeat - 1)
								newSlice2.CaptureImage = false;
						}

						// The first-repeat or last-repeat duration replaces Duration directly,
						// with the same priority as in CompensateModel, before the zero-duration
						// check.
						if (b == 0 && newSlice2.FirstSliceDuration > 0)
							newSlice2.Duration = newSlice2.FirstSliceDuration;
						else if (b == prtSegment.Repeat - 1 && newSlice2.LastSliceDuration > 0)
							newSlice2.Duration = newSlice2.LastSliceDuration;

						///set the index point to orginal slice
						newSlice2.ProtocolLocation.OriginalProtocolSegmentIndex = i;
						newSlice2.ProtocolLocation.OriginalProtocolSliceIndex = j;
						newSlice2.ProtocolLocation.OriginalProtocolRepeat = b;

						if (newSlice2.Duration > 0)
						{
							newSegment.Slices.Add(newSlice2);
						}
						else if (newSlice2.CaptureImage)
						{
							newSlice2.Duration = 1; //minimum 1 sec
							newSegment.Slices.Add(newSlice2);
						}
						///overwite the first slice temperature if there is each increment vector detected.
						///considering the effect of each temp increment to the thermal compensation
						if (prtSlice.TempIncrementEndSlice != null)
						{
							int steps = prtSlice.GetTemperatureRampStepCount();
							// Same increment expansion as in CompensateModel, without tracking a
							// previous slice.
							for (int k = 1; k <= steps - 1; k++)
							{
								double dTemperature = prtSlice.Temperature + k * prtSlice.TemperatureIncrement;

								ProtocolSliceTemplate newSlice3 = new ProtocolSliceTemplate(prtSlice);
								newSlice3.TempIncrementEndSlice = null;                              //remove increment since we are working on it right now
								newSlice3.Duration = prtSlice.TempIncrementEndSlice.Duration;        //duration in increments are only the dwell time
								newSlice3.Temperature = dTemperature;

								newSlice3.ProtocolLocation.OriginalProtocolSegmentIndex = i;
								newSlice3.ProtocolLocation.OriginalProtocolSliceIndex = j;
								newSlice3.ProtocolLocation.OriginalProtocolRepeat = b;

								if (newSegment.PCRCycle)
								{
									pcrCycle++;
									newSlice3.PCRCycleIndex = pcrCycle;
								}
								else
									newSlice3.PCRCycleIndex = -1;

								newSegment.Slices.Add(newSlice3);
							}
						}
					}
				}
				newModel.Segments.Add(newSegment);
			}

			///set compensation indexes
			for (int i = 0; i < newModel.Segments.Count; i++)
			{
				ProtocolSegmentTemplate newSegment = newModel.Segments[i] as ProtocolSegmentTemplate;
				for (int j = 0; j < newSegment.Slices.Count; j++)
				{
					ProtocolSliceTemplate newSlice = newSegment.Slices[j] as ProtocolSliceTemplate;
					newSlice.ProtocolLocation.CompensatedProtocolSegmentIndex = i;
					newSlice.ProtocolLocation.CompensatedProtocolSliceIndex = j;
				}
			}

			return newModel;
		}

		/// <param name="protocolModel"></param>
		/// <returns>success or not</returns>
		public static bool TranslateModelToParser(ProtocolModelTemplate protocolModel)
		{
			// Fills the ProtocolParser singleton in place. It returns false only for a null model
			// or a missing singleton; otherwise it overwrites the parser's name, segments and
			// segment count.
			if (protocolModel == null)
				return false;

			ProtocolParser parser = ProtocolParser.GetSingleton();
			if (parser == null)
				return false;

			/////////////////////////////////////////////////////
			/// translate protocol model to protocol parser
			parser.ProtocolName = protocolModel.Name;

			Segment[] segments = new Segment[protocolModel.Segments.Count];
			for (int i = 0; i < protocolModel.Segments.Count; i++)
			{
				ProtocolSegmentTemplate seg = (ProtocolSegmentTemplate)protocolModel.Segments[i];
				segments[i].Name = seg.Name;
				// Repeat is copied as stored, so a model from CompensateModel or UnrollModel
				// arrives with 1 and every repeat already spelled out as slices.
				segments[i].iNumOfRepeats = seg.Repeat;
				segments[i].iNumOfSlices = seg.Slices.Count;
				segments[i].SliceArray = new Slice[seg.Slices.Count];

				for (int j = 0; j < seg.Slices.Count; j++)
				{
					ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
					segments[i].SliceArray[j].Name = slice.Name;
					segments[i].SliceArray[j].Ramp_Rate = slice.RampRate;
					segments[i].SliceArray[j].PCRCycleIndex = slice.PCRCycleIndex;
					segments[i].SliceArray[j].Target_Temperature = slice.Temperature;
					segments[i].SliceArray[j].Wait_For_Reach_Target = slice.WaitToReachTemp;
					segments[i].SliceArray[j].CaptureMode = slice.ImageCaptureMode;
					segments[i].SliceArray[j].Holding_Time = slice.Duration;

					// A capturing slice becomes CAPTURE_IMAGE and every other slice HOLD_TARGET.
					// ImageCaptureMode passes through either way, so overshoot slices carry
					// CAPTURE_MODE_NONE.
					if (slice.CaptureImage)
						segments[i].SliceArray[j].SliceType = eSliceType.CAPTURE_IMAGE;
					else
						segments[i].SliceArray[j].SliceType = eSliceType.HOLD_TARGET;
				}
			}
			parser.Segments = segments;
			parser.NumOfSegments = protocolModel.Segments.Count;

			return true;
		}
	}
}
