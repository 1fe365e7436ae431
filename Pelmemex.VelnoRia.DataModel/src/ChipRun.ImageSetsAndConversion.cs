/*
 * Adds image-set lookup, chamber-index translation, melt-temperature scaling, application-type
 * conversions and the expansion of tagged runs into per-tag samples to the chip-run model. Image
 * data is one flat list in which each set is a passive-reference image followed by one image per
 * probe type. GetNumOfImageSets, GetImageSet, the melt-range methods, ConvertToEndPoint and
 * CreatedNewChipRunFromImages all rely on that stride. Camera grid positions become chip indices
 * through TranslateUnRotatedIndex, which the ID and replicate methods share. GetMoreSampleLayout
 * validates tagged names and produces the tag count and assay grouping that
 * FormatMoreSampleAndReagentContainer then uses to rewrite the chip definition and containers.
 */
using System;
using System.Collections;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
	public partial class ChipRun: Element, Pelmemex.VelnoRia.Common.IParameterStore, System.IDisposable
	{
        /// <summary>
        /// Each image set is one passive-reference image plus one image per probe type, so two
        /// probe types and 120 images give 120 / 3 = 40 sets; integer division drops any trailing
        /// partial set.
        /// </summary>
        public int GetNumOfImageSets()
        {
			return iNumOfImageData / (probeTypeArray.Length + 1);
        }

		/// <summary>
		/// Returns the disk paths for one set, or null when the index is out of range or any image
		/// in the set has no file. Files are looked up in the Data folder beside the run file,
		/// using the stored name without its extension.
		/// </summary>
		public string[] GetImageSet(int set_index)
        {
			if (set_index < 0 || set_index >= GetNumOfImageSets())
				return null;

			int num_imgs = this.probeTypeArray.Length + 1;
			string[] img_path_names = new string[num_imgs];

			for (int i = 0; i < num_imgs; i++)
            {
				// Sets are stored back to back, so with three images per set, set 2 covers list
				// indices 6, 7 and 8.
				BMImage img = this.ImageDataArrayList[i + set_index * num_imgs] as BMImage;
				string cur_img_fullname = Path.Combine(Path.Combine(Path.GetDirectoryName(this.Filename), "Data"), Path.GetFileNameWithoutExtension(img.FileName));

                // tif file has higher priority than j2k
                string img_path_name_tif = cur_img_fullname + ".tif";
                string img_path_name_j2k = cur_img_fullname + ".j2k";
                // When neither file exists, the whole set is rejected, not just this entry.
                if (File.Exists(img_path_name_tif))
                    img_path_names[i] = img_path_name_tif;
                else if (File.Exists(img_path_name_j2k))
                    img_path_names[i] = img_path_name_j2k;
                else
					return null;
			}

			return img_path_names;
		}

		public bool IsModified
		{ 
			get {return m_bModified;}
			set {m_bModified = value;}
		}


		public bool IsAnalysisUpdateRequired
		{
			get
			{
				// A run with no image data never needs an analysis update, whatever the three
				// modified flags say.
				if (iNumOfImageData == 0)
				{
					return false;
				}
			
				return IsReagentContentModifiedForAnalysis || IsSampleContentModifiedForAnalysis || IsQualityCallContentModifiedForAnalysis;
			}
			// Assigning false clears all three modified flags; assigning true does nothing, so the
			// getter can only become true through those flags.
			set
			{
				if (!value)
				{
					IsReagentContentModifiedForAnalysis = false;
					IsSampleContentModifiedForAnalysis = false;
					IsQualityCallContentModifiedForAnalysis = false;
				}
			}
		}

		/// <summary>
		/// Builds a one-based sample label from the chip-relative index: k = 4 gives S05, or S005
		/// when the chip has 100 or more sample wells, so labels keep one width and sort in order.
		/// </summary>
		public string GetChipBasedSampleID(int x, int y)
		{
			string ret = "";

			int k = TranslateUnRotatedIndex(x, y, GetSampleMappingMethod());

			// hard cord here for supporting MM chip
			if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
				ret = "S" + (k + 1).ToString("000");
			else
				ret = "S" + (k + 1).ToString("00");

			return ret;
		}

		/// <summary>
		/// Uses the same scheme as the sample label but with an R prefix, the reagent mapping
		/// method and the reagent well count for the width.
		/// </summary>
		public string GetChipBasedReagentID(int x, int y)
		{
			string ret = "";

			int k = TranslateUnRotatedIndex(x, y, GetReagentMappingMethod());
			// hard cord here for supporting MM chip
			if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
				ret = "R" + (k + 1).ToString("000");
			else
				ret = "R" + (k + 1).ToString("00");

			return ret;
		}

		/// <summary>
		///  TranslateUnRotatedIndex() tried to determine the corresponding index using the block definition (i.e the chip type)
		/// as a 0-based index starting with the upper left corner going in Y direction. This algorithm assumes the following
		/// things:
		/// 1. In a 15/25 array, it has 4 blocks each with 3x3 sample chambers and 5x5 reagent chambers. So as result, we get
		/// 16 assays on the chip which should be stored as a 2D array of 5x5 and those 4 blocks are arranged to fit in 5x5 grid.
		/// 2. In a 24/48 array, it has 1 block with 4x12 sample chambers and 1 block with 12x4 reagent chambers. We get
		/// 48 assays on this chip which should be stored as a ID array with 48 elements instead of 2D array. So we have
		/// to gather the results from two blocks into one block.
		/// 3. In a 9/48 array, it has 1 block with 3x3 sample chambers and 7x7 reagent chambers. We get 48 assays on this
		/// chip which should have no effect on Camera's gridding position orientation.
		/// </summary>
		private int TranslateUnRotatedIndex(int x, int y, ChipDefinition.ChamberInfo.eMappingMethod mapping_method)
		{
			int k = -1;

			// The camera rotation is rounded to a whole degree before wrapping, so 89.7 becomes 90
			// and 359.6 becomes 0. The branches below test only 0, 90 and 180 and handle every
			// other value as 270.
			int rotated_degree = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5) % 360;

			int num_xs, num_ys;
			// When the camera is turned by 90 degrees, the chip's Y extent lies along the image X
			// axis. The chamber totals (blocks times chambers per block) are therefore swapped
			// before the mirroring below uses them.
			if (this.CCDCamera.IsDirectionRotatedBy90Degrees)
			{
				num_xs = this.chipDefinition.CamberInformation.NumOfBlocks.Y * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
				num_ys = this.chipDefinition.CamberInformation.NumOfBlocks.X * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
			}
            else
            {
				num_xs = this.chipDefinition.CamberInformation.NumOfBlocks.X * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
				num_ys = this.chipDefinition.CamberInformation.NumOfBlocks.Y * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
			}

			// Column mapping reads the index from whichever image axis runs across the chip
			// columns at that rotation, mirroring it at 180 and 270. With 12 chambers across, x =
			// 3 at 180 degrees gives 12 - 3 - 1 = 8.
			if (mapping_method == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
			{
				if (rotated_degree == 0)
				{
					k = x;
				}
				else if (rotated_degree == 90)
				{
					k = y;
				}
				else if (rotated_degree == 180)
				{
					k = num_xs - x - 1;
				}
				else  // 270
				{
					k = num_ys - y - 1;
				}
			}
			else
			{
				// Any other mapping uses the opposite axis: y at 0 degrees, mirrored x at 90,
				// mirrored y at 180 and plain x at 270.
				if (rotated_degree == 0)
				{
					k = y;
				}
				else if (rotated_degree == 90)
				{
					k = num_xs - x - 1;
				}
				else if (rotated_degree == 180)
				{
					k = num_ys - y - 1;
				}
				else // 270
				{
					k = x;
				}
			}

			return k;
		}


		/// <summary>
		/// Counts, in block order and then mapping order, each chamber assigned to sample si_index,
		/// and returns how many came before the one at (x, y). If the sample sits at block 0 entry
		/// 2 and block 1 entry 2 and the second matches, the result is 1. No match also returns 0,
		/// the same as the first replicate.
		/// </summary>
		public int		GetSampleReplicateIndex(int si_index, int x, int y)
		{
			int idx = 0;

			for (int i = 0; i < this.chipDefinition.CamberInformation.BlockInfoArray.Length; i++)
            {
				for (int j = 0; j < this.chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length; j++)
                {
					if (this.chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping[j] == si_index)
                    {
						if (IsSameSampleLocation(i, j, x, y))
                        {
							return idx;
                        }
                        idx++;
                    }
                }
            }

			return 0;
        }

		/// <summary>
		/// Converts a block-local mapping entry to a chip-wide chamber index and compares it with
		/// the index the camera position translates to. Block indices are one-based, so block 2
		/// with 3 chambers per block and entry 1 gives (2 - 1) * 3 + 1 = 4. The first block's
		/// mapping method is used for every block.
		/// </summary>
		private bool	IsSameSampleLocation(int blockIndex, int mappingIndex, int x, int y)
		{
			int mapping_index;
			if (this.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
			{
				mapping_index = (this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockXIndex - 1) * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X + mappingIndex;
            }
            else
            {
				mapping_index = (this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockYIndex - 1) * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y + mappingIndex;
			}

			return (mapping_index == TranslateUnRotatedIndex(x, y, this.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod));
		}

		/// <summary>
		/// Reagent counterpart of GetSampleReplicateIndex, with the same ordinal counting and the
		/// same 0 result when no chamber matches.
		/// </summary>
		public int		GetReagentReplicateIndex(int ri_index, int x, int y)
		{
			int idx = 0;

			for (int i = 0; i < this.chipDefinition.CamberInformation.BlockInfoArray.Length; i++)
			{
				ChipDefinition.ChamberInfo.BlockInfo block_info = this.chipDefinition.CamberInformation.BlockInfoArray[i];
				for (int j = 0; j < block_info.ReagentToChamberMapping.Length; j++)
				{
					if (block_info.ReagentToChamberMapping[j] == ri_index)
					{
						if (IsSameReagentLocation(i, j, x, y))
						{
							return idx;
						}

						idx++;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Uses the same index arithmetic as IsSameSampleLocation, except that each block's own
		/// reagent mapping method picks the X or Y block index and chamber count.
		/// </summary>
		private bool	IsSameReagentLocation(int blockIndex, int mappingIndex, int x, int y)
		{
			int mapping_index;

			ChipDefinition.ChamberInfo chamber_info = this.chipDefinition.CamberInformation;
			ChipDefinition.ChamberInfo.BlockInfo block_info = chamber_info.BlockInfoArray[blockIndex];
			if (block_info.ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
			{
				mapping_index = (block_info.BlockXIndex - 1) * chamber_info.NumOfChambersPerBlock.X + mappingIndex;
			}
			else
			{
				mapping_index = (block_info.BlockYIndex - 1) * chamber_info.NumOfChambersPerBlock.Y + mappingIndex;
			}

			return (mapping_index == TranslateUnRotatedIndex(x, y, block_info.ReagentToChamberMappingMethod));
		}



		/// <summary>
		/// Always returns true. When the protocol supplies a range, the maximum is capped at the
		/// temperature of the last image set: min 45, step 0.5 and 60 sets give 45 + 0.5 * 59 =
		/// 74.5. Otherwise the range starts at 45 in steps of 1, one degree per set.
		/// </summary>
		public bool GetMeltingTemperatureRange(ref double dMax, ref double dMin, ref double dInc)
		{
			bool bRet = ModelProtocol.GetMeltingTemperatureRange(ref dMax, ref dMin, ref dInc);
			if (bRet)
			{
				// Some sanity check
				double dMaxTemp = (dMin + dInc * (iNumOfImageData / (1 + probeTypeArray.Length) - 1));
				dMax = Math.Min(dMaxTemp, dMax);
				return true;
			}
			else
			{
				// The ChipType data type does not contain the Melt curve parameters
				// Use the default values for now

				dInc = 1.0;
				dMin = 45.00;
				// With no image data the set count is 0, so the maximum comes out one step below
				// the minimum.
				dMax = (dMin + dInc * (iNumOfImageData / (1 + probeTypeArray.Length) - 1));

				return true;
			}
		}

		/// <summary>
		/// Maps an image-set position to a temperature through the range above; with the default
		/// range, index 10 gives 10 * 1.0 + 45 = 55.
		/// </summary>
		public double GetMeltingTemperature(double dShortIndex)
		{
			double dMax = 0;
			double dMin = 0;
			double dInc = 1.0;

			GetMeltingTemperatureRange(ref dMax, ref dMin, ref dInc);
			return (dShortIndex * dInc + dMin);
		}


		/// <summary>
		/// Chooses how many decimals are needed to show the smallest non-zero relative
		/// concentration among used wells. The result is 2 when there is no DNA sample container
		/// and is never below 2.
		/// </summary>
		public int GetSampleConcDecimals()
		{
			DNASampleContainer c = sampleContainer as DNASampleContainer;
			int temp = 2;

			// Starting at 1.0 means only concentrations below 1 can raise the decimal count.
			double min = 1.0;
			if (c != null)
			{
				for (int x = 0; x < c.iNumberOfColumns; x++)
				{
					for (int y =0; y < c.iNumberOfRows; y++)
					{
						// Container coordinates are one-based, hence the +1 on both loop indices.
						DNASample s = c.GetSample(x + 1, y + 1) as DNASample;
						if (c.IsWellUsed(x + 1, y + 1) && s != null)
						{
							double conc = s.GetRelativeConcentration();
							if (conc != 0.0 && conc < min)
								min = conc;
						}
					}
				}

				// A smallest value of 0.0004 gives -log10 = 3.40 and a ceiling of 4, so 4
				// decimals. Adding 0.5 before the cast rounds the ceiling to the nearest integer,
				// so a value stored as 3.9999999 is not truncated to 3.
				temp = Math.Max(2, (int)(Math.Ceiling(-Math.Log10(min)) + 0.5));
			}

			return temp;
		}

		

		/// <summary>
		/// Prefixes the names of the first two detectors in every reagent well with the mix name,
		/// as "Mix : Detector", or sets an empty name to the mix name alone. Each well must hold at
		/// least two Detector entries. Calling it again adds another prefix.
		/// </summary>
		public void ConvertSNPToGeneExpression()
		{
			if (reagentContainer != null)
			{
				for (int y = 0; y < reagentContainer.iNumberOfRows; y++)
				{
					for (int x = 0; x < reagentContainer.iNumberOfColumns; x++)
					{
						// dummy handling of this well even already be disabled
						ReagentMix reagentMix = reagentContainer.GetReagentMix(x + 1, y + 1);
						Detector det0 = reagentMix.ReagentArray[0] as Detector;
						Detector det1 = reagentMix.ReagentArray[1] as Detector;

						if (string.IsNullOrEmpty(det0.Name))
						{
							det0.Name = reagentMix.Name;
						}
						else
						{
							det0.Name = reagentMix.Name + " : " + det0.Name;
						}
						if (string.IsNullOrEmpty(det1.Name))
						{
							det1.Name = reagentMix.Name;
						}
						else
						{
							det1.Name = reagentMix.Name + " : " + det1.Name;
						}
					}
				}
			}
		}

		/// <summary>
		/// The only change made in this direction is replacing the parameter collection with a new,
		/// empty one.
		/// </summary>
		public void ConvertGeneExpressionToSNP()
		{
			parameters = new Pelmemex.VelnoRia.Common.ParameterCollection();
		}

		/// <summary>
		/// Reduces the run to one cycle's images, checks the output location, copies the kept
		/// images into a Data folder there and saves the run as ChipRun.bml. It returns false with
		/// szError set for a rejected case. The in-memory run is trimmed before the output checks,
		/// and its parameters are cleared on every path, so the object changes even when false is
		/// returned.
		/// </summary>
		public bool ConvertToEndPoint(string szOutputDirectory, ref string szError, int curr_selected_cycle = -1)
		{
			bool bSecondaryAnalysisSucceeded = true;

			// One cycle is one passive-reference image plus one image per probe type.
			int iExpectedProbeArrayLength = this.probeTypeArray.Length + 1;

			// Extra data loaded from large chip run data 
			if (this.ImageDataArrayList.Count > iExpectedProbeArrayLength)
			{
				// Internally, a Cycle == Fluorescence set,
				// so every n elements in the data array are Cycle n
				int iNumCycles = this.ImageDataArrayList.Count / iExpectedProbeArrayLength;
				// A requested cycle is clamped to 1..iNumCycles, and -1 selects the last cycle.
				// With 3 images per cycle and 40 cycles, choosing cycle 10 removes the first 27
				// entries, keeps the next 3 and then removes the remaining 90.
				if (curr_selected_cycle != -1)
					curr_selected_cycle = Math.Min(iNumCycles, Math.Max(curr_selected_cycle, 1));
				else
                    curr_selected_cycle = iNumCycles;
				
				// Keep the selected cycle only
				int iIndexOfFirstElementToKeep = (curr_selected_cycle - 1) * iExpectedProbeArrayLength;

				// Remove cycles that will not be kept
				for (int i = 0; i < iIndexOfFirstElementToKeep; ++i)
				{
					// Removing at index 0 again and again shifts the chosen cycle to the front of
					// the list.
					this.ImageDataArrayList.RemoveAt(0);
				}

				// Remove duplicate entries
				int iNumData = this.ImageDataArrayList.Count;
				for (int i = iExpectedProbeArrayLength; i < iNumData; ++i)
				{
					// Every pass removes at the same position, just after the kept images, so each
					// one deletes the next trailing entry.
					this.ImageDataArrayList.RemoveAt(iExpectedProbeArrayLength);				
				}

				// Re-index data array
                for (int i = 0; i < iExpectedProbeArrayLength; i++)
                {
					((BMImage)this.ImageDataArrayList[i]).DataIndex = 0;
				}
                
				// Reset the number of images data
				this.iNumOfImageData = iExpectedProbeArrayLength;
			}
			else
			{
				// A run holding one cycle or less is refused; the later steps then do nothing
				// except clear the parameters.
				szError = "Error: The source ChipRun.bml file already contains single cycle data.\n";
				bSecondaryAnalysisSucceeded = false;
			}

			// Test output directory's state
			string szTempFullPathDirectory = Path.Combine(szOutputDirectory, "ChipRun.bml");
			// An existing ChipRun.bml at the destination is never overwritten.
			if (bSecondaryAnalysisSucceeded && System.IO.File.Exists(szTempFullPathDirectory) == true)
			{
				szError = "Error: " + szTempFullPathDirectory + " already exists.\n";
				bSecondaryAnalysisSucceeded = false;
			}
			string szTempDataDirectory = Path.Combine(szOutputDirectory, "Data");
			// Records whether this call will write output, so the cleanup at the end runs only
			// when writing started and then failed, never when an existing ChipRun.bml blocked the
			// conversion.
			bool bWritesOutput = bSecondaryAnalysisSucceeded;

			if (bSecondaryAnalysisSucceeded)
			{
				// Create the output directory structure
				if (Directory.Exists(szOutputDirectory) == false)
				{
					Directory.CreateDirectory(szOutputDirectory);
				}
				if (Directory.Exists(szTempDataDirectory) == false)
				{
					Directory.CreateDirectory(szTempDataDirectory);
				}
			}

			if (bSecondaryAnalysisSucceeded)
			{
				// Copy the retained image data into the new directory structure.
				string szTempSrcImagePath = Path.Combine(System.IO.Path.GetDirectoryName(Filename), "Data");
				string szTempDstImagePath = szTempDataDirectory;
				for (int i = 0; i < iExpectedProbeArrayLength; ++i)
				{
					BMImage image = (BMImage)this.ImageDataArrayList[i];
					string szTempSrcImageFullPathFilename = Path.Combine(szTempSrcImagePath, image.FileName);
					string szTempDstImageFullPathFilename = Path.Combine(szTempDstImagePath, image.FileName);

                    System.IO.File.Copy(szTempSrcImageFullPathFilename, szTempDstImageFullPathFilename);
				}

				this.secondaryAnalysisChipRun = null;

			}

			// Remove old parameter collections
			this.parameters = null;

			if (bSecondaryAnalysisSucceeded)
			{
				// Save ChipRun file in the new directory
				CloseFile();
				// SaveAs decides the final result; when it fails, the partial output is removed
				// below.
				bSecondaryAnalysisSucceeded = SaveAs(this, szTempFullPathDirectory);
			}

			if (!bSecondaryAnalysisSucceeded && bWritesOutput)
			{
				CleanOutputDirectory(szOutputDirectory, szTempDataDirectory);
			}

			return bSecondaryAnalysisSucceeded;
		}

        /// <summary>
        /// True once FormatMoreSampleAndReagentContainer has appended the -CMS suffix to the chip
        /// type; false when there is no chip definition.
        /// </summary>
        public bool IsConvertedMoreSampleChipRun()
        {
			bool bRet = false;
			
			if (this.chipDefinition != null)
            {
				bRet = this.chipDefinition.Type.Contains("-CMS");
			}

			return bRet;
		}

		/// <summary>
		/// The two calibration checks share the barcode test and differ only in the chip-type test,
		/// so at most one of them is true for a run.
		/// </summary>
		public bool IsOpticalChipCalibrationChipRun()
		{
			bool bRet = false;

			if (chipDefinition != null)
			{
				bRet = this.Barcode.Contains("510") && this.chipDefinition.Type.Contains("4.4");
			}

			return bRet;
		}

		public bool IsOpticalSystemCalibrationChipRun()
		{
			bool bRet = false;

			if (chipDefinition != null)
			{
				bRet = this.Barcode.Contains("510") && !this.chipDefinition.Type.Contains("4.4");
			}

			return bRet;
		}

		/// <summary>
		/// True only for exactly two probe types whose names both start with SNPtype.
		/// </summary>
		public bool IsSNPtypeAssay()
		{
			bool bRet = false;

			if (this.probeTypeArray != null && this.probeTypeArray.Length == 2)
			{
				bRet = this.probeTypeArray[0].Name.StartsWith("SNPtype") && this.probeTypeArray[1].Name.StartsWith("SNPtype");
			}

			return bRet;
		}

		/// <summary>
		/// Every sample must be present and named XX, XY, YY or NTC in any letter case. A single
		/// missing sample or other name gives false, while an empty sample array gives true.
		/// </summary>
		public bool IsGTPerformanceRun()
        {
			if (this.sampleContainer == null || this.sampleContainer.SampleArray == null)
				return false;

			foreach(Sample s in sampleContainer.SampleArray)
            {
				if (s == null || string.IsNullOrEmpty(s.Name))
					return false;
				string uppser_name = s.Name.ToUpper();
				if (uppser_name != "XX" && uppser_name != "XY" && uppser_name != "YY" && uppser_name != "NTC")
					return false;
            }

			return true;
        }


		public bool GetMoreSampleLayout(ref int numTags, ref int[] AssayLayout, ref string[] AssayTagLayout, ref string[] TagIDs)
		{
			int number_of_image_per_col = 0;
			int number_of_image_per_row = 0;
			if (!GetImageChamberNumberRowsAndColumns(out number_of_image_per_col, out number_of_image_per_row))
			{
				return false;
			}

			int numOfBlocks = this.chipDefinition.CamberInformation.NumOfBlocks.X;
			// The per-column image count divided by the number of blocks along X gives the offset
			// at which the second block starts; the index helpers use it when they wrap.
			int numberOfRowsPerBlock = number_of_image_per_col / numOfBlocks;
			bool assaysAsImageColumns = this.IsAssaysAsImageColumns();

			AssayLayout	    = null;
			AssayTagLayout	= null;
			TagIDs			= null;

			if (ApplicationType != VelnoRiaApplications.SNP && this.probeTypeArray.Length > 1)
				return false;

			bool processed_as_snp = (ApplicationType == VelnoRiaApplications.SNP);
			string dyeName = probeTypeArray[0].Name;

			int numOfAssays = this.ChipAssaysIterator.NumberOfAssays;

			// The gene expression and snp naming lookups are handled by one algorithm here
			string[] assay_tags = new string[numOfAssays];
			// Distinct tags are kept in first-seen order; numTags counts them and TagIDs returns
			// them in this order.
			List<string>	uni_tags = new List<string>();
			for (int i = 0; i < numOfAssays; i++)
			{
				int x = -1;
				int y = -1;

				GetImageIndicesByAssayIndex(i, assaysAsImageColumns, number_of_image_per_row, numberOfRowsPerBlock, ref x, ref y);

				// SNP runs read the reagent mix name, and other runs read the name of the reagent
				// for the first probe's dye.
				string reagent_name = processed_as_snp ? GetReagentMixName(x, y) : GetReagentName(x, y, dyeName);
				string tagID = Utilities.ExtractTagIDFromSingleTaggedName(reagent_name);
				assay_tags[i] = tagID;

				if (string.IsNullOrEmpty(tagID))
					return false;

				if (!uni_tags.Contains(tagID))
				{
					uni_tags.Add(tagID);
				}
			}

			numTags = uni_tags.Count;
			// Every tag must appear on the same number of assays: with tags t1 and t2 on 48
			// assays, each must appear 24 times, or the layout is rejected.
			int numAssaysAssociatedWithATag = 0;
			for (int i = 0; i < uni_tags.Count; i++)
			{
				string tag = uni_tags[i];
				int Count = 0;
				for (int j = 0; j < numOfAssays; j++)
				{
					if (tag == assay_tags[j])
					{
						Count++;
					}
				}

				if (i == 0)
				{
					numAssaysAssociatedWithATag = Count;
				}

				else
				{
					if (numAssaysAssociatedWithATag != Count)
					{
						return false;
					}
				}
			}

			// -1 marks an assay not yet assigned to a group.
			AssayLayout = new int[numOfAssays];
			for (int i = 0; i < numOfAssays; i++)
			{
				AssayLayout[i] = -1;
			}

			int layoutIndex = 0;
			// Each pass starts a group at the first unassigned assay from position row onward and
			// numbers it layoutIndex. Once all assays are assigned, later passes find nothing.
			// Base names A, A, B, B with tags t1, t2, t1, t2 and numTags 2 give 0, 0, 1, 1.
			for (int row = 0; row < numOfAssays; row++)
			{
				int firstAssayIndex = -1;
				int x, y;
				string name;
				List<string>	IDs = new List<string>();
				
				for (int col = row; col < numOfAssays; col++)
				{
					if (AssayLayout[col] == -1)
					{
						firstAssayIndex = col;
						break;
					}
				}

				if (firstAssayIndex >= 0)
				{
					int numAssaysWithSameID = 0;
					x = -1;
					y = -1;
					GetImageIndicesByAssayIndex(firstAssayIndex, assaysAsImageColumns, number_of_image_per_row, numberOfRowsPerBlock, ref x, ref y);

					string reagent_name = processed_as_snp ? GetReagentMixName(x, y) : GetReagentName(x, y, dyeName);
					name = Utilities.ExtractNameFromSingleTaggedName(reagent_name);

					IDs = new List<string>();
					numAssaysWithSameID = 1;
					AssayLayout[firstAssayIndex] = layoutIndex;
					IDs.Add(assay_tags[firstAssayIndex]);

					for (int i = firstAssayIndex + 1; i < numOfAssays; i++)
					{
						x = -1;
						y = -1;
						GetImageIndicesByAssayIndex(i, assaysAsImageColumns, number_of_image_per_row, numberOfRowsPerBlock, ref x, ref y);

						string name2 = processed_as_snp ? GetReagentMixName(x, y) : GetReagentName(x, y, dyeName);

						// A later assay joins the group when its base name matches and its tag
						// differs from the tag of the group's first assay.
						if (Utilities.ExtractNameFromSingleTaggedName(name2) == name && !IDs.Contains(assay_tags[i]))
						{
							numAssaysWithSameID++;
							AssayLayout[i] = layoutIndex;
						}
					}

					// A group must hold exactly one assay per tag, or no layout is produced.
					if (numAssaysWithSameID != numTags)
					{
						AssayLayout = null;
						return false;
					}

					layoutIndex++;
				}
			}

			// Holds the same tag values as assay_tags, read again from the reagent names.
			AssayTagLayout = new string[numOfAssays];
			for (int i = 0; i < numOfAssays; i++)
			{
				int x = -1;
				int y = -1;

				GetImageIndicesByAssayIndex(i, assaysAsImageColumns, number_of_image_per_row, numberOfRowsPerBlock, ref x, ref y);

				string reagent_name = processed_as_snp ? GetReagentMixName(x, y) : GetReagentName(x, y, dyeName);
				string IDs = Utilities.ExtractTagIDFromSingleTaggedName(reagent_name);

				AssayTagLayout[i] = IDs;
			}

			//Check to make sure all samples have matching IDs
			int numSample;
			// Samples are checked at the image positions from GetImageIndicesBySampleIndex, which
			// run along the axis the assays do not use.
			numSample = this.ChipAssaysIterator.NumberOfSamplesPerAssay;

			for (int i = 0; i < numSample; i++)
			{
				int x = -1;
				int y = -1;
				GetImageIndicesBySampleIndex(i, assaysAsImageColumns, number_of_image_per_row, numberOfRowsPerBlock, ref x, ref y);

				DNASample sample = GetSample(x, y) as DNASample;
				if (sample == null)
				{
					AssayLayout = null;
					AssayTagLayout = null;
					return false;
				}

				if (sample.SampleType != eDNASampleType.NTC)
				{

					List<string> names = null;
					List<string> IDs = null;
					Utilities.ExtractNamesAndTagIDs(sample.Name, ref names, ref IDs);

					// A sample name must list exactly as many tags as the run has, and the two tag
					// sets must each contain the other. Order does not matter, but no tag may be
					// missing or extra.
					if (IDs != null && IDs.Count == uni_tags.Count)
					{
						//For each sample ID must match teh snp id and sample size = snp id size.
						for (int j = 0; j < IDs.Count; j++)
						{
							if (!uni_tags.Contains(IDs[j]))
							{
								AssayLayout = null;
								AssayTagLayout = null;
								return false;
							}
							if (! IDs.Contains(uni_tags[j]))
							{
								AssayLayout = null;
								AssayTagLayout = null;
								return false;
							}
						}
					}
					else
					{
						AssayLayout = null;
						AssayTagLayout = null;
						return false;
					}
				}
			}

			TagIDs = new string[numTags];
			for (int i = 0; i < numTags; i++)
				TagIDs[i] = uni_tags[i];

			return true;
		}

		/// <summary>
		/// Maps an assay number to its image position. Assays along image columns fill one image
		/// row and wrap once into the second block: with 24 columns and 12 rows per block, assay 30
		/// lands at x = 6, y = 12. Otherwise the assay number is simply the row.
		/// </summary>
		private void GetImageIndicesByAssayIndex(int assayIndex, bool assaysAsImageColumns, int numOfCols, int numberOfRowsPerBlock, ref int x, ref int y)
		{
			x = 0;
			y = assayIndex;
			
			if (assaysAsImageColumns)
			{
				x = assayIndex;
				y = 0;
				if (assayIndex > numOfCols - 1)
				{
					x = x - numOfCols;
					y = numberOfRowsPerBlock;
				}
			}
		}

		/// <summary>
		/// Mirror of GetImageIndicesByAssayIndex: samples run along the axis the assays do not use,
		/// with the same single wrap into the second block.
		/// </summary>
		private void GetImageIndicesBySampleIndex(int sampleIndex, bool assaysAsImageColumns, int numOfCols, int numberOfRowsPerBlock, ref int x, ref int y)
        {
			x = 0;
			y = sampleIndex;

			if (!assaysAsImageColumns)
			{
				x = sampleIndex;
				y = 0;
				if (sampleIndex > numOfCols - 1)
				{
					x = x - numOfCols;
					y = numberOfRowsPerBlock;
				}
			}
		}

		/// <summary>
		/// Rewrites this run's chip definition and containers so each original sample becomes
		/// numTags samples and each group of tagged assays becomes one assay. It uses numTags and
		/// AssayLayout from GetMoreSampleLayout and reads names and mappings from orgChipRun. The
		/// chip type gains the -CMS suffix. Returns true whenever the image grid size can be found.
		/// </summary>
		public bool FormatMoreSampleAndReagentContainer(int numTags, int[] AssayLayout, string[] TagIds, ChipRun orgChipRun)
		{
			int number_of_image_per_col = 0;
			int number_of_image_per_row = 0;
			if (!GetImageChamberNumberRowsAndColumns(out number_of_image_per_col, out number_of_image_per_row, orgChipRun.chipDefinition))
			{
				return false;
			}

			bool assaysAsImageColumns = this.IsAssaysAsImageColumns();

			bool processed_as_snp = (ApplicationType == VelnoRiaApplications.SNP);
			string dyeName = probeTypeArray[0].Name;

			chipDefinition.Type += "-CMS";
			int numSamples = this.ChipAssaysIterator.NumberOfSamplesPerAssay;
			// With 24 samples and 2 tags, the single remaining block needs 48 sample chambers
			// along the sample axis, and only one block is kept across the other axis.
			int numChambersPerBlock = numSamples * numTags;

			if (assaysAsImageColumns)
			{
				this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X = numChambersPerBlock;
				this.chipDefinition.CamberInformation.NumOfBlocks.Y = 1;
			}
            else
            {
				this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y = numChambersPerBlock;
				this.chipDefinition.CamberInformation.NumOfBlocks.X = 1;
			}

			// A multi-block original is collapsed to one block that keeps the first block's
			// indices and mapping methods; its mapping arrays are rebuilt below.
			if (orgChipRun.chipDefinition.CamberInformation.NumOfBlocks.X > 1 || orgChipRun.chipDefinition.CamberInformation.NumOfBlocks.Y > 1)
			{
				ChipDefinition.ChamberInfo.BlockInfo temp = this.chipDefinition.CamberInformation.BlockInfoArray[0];
				this.chipDefinition.CamberInformation.BlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[1];
				this.chipDefinition.CamberInformation.BlockInfoArray[0] = new ChipDefinition.ChamberInfo.BlockInfo();
				this.chipDefinition.CamberInformation.BlockInfoArray[0].BlockXIndex = temp.BlockXIndex;
				this.chipDefinition.CamberInformation.BlockInfoArray[0].BlockYIndex = temp.BlockYIndex;
				this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod = temp.ReagentToChamberMappingMethod;
				this.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod = temp.SampleToChamberMappingMethod;
			}

			this.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping = new int[numChambersPerBlock];
			for (int i = 0; i < numSamples; i++)
			{
				int x = i;
				int orgblockinf = 0;
				if (assaysAsImageColumns)
				{
					// A sample beyond the image count along the sample axis belongs to the
					// original second block, at the wrapped position.
					if (i > (number_of_image_per_col - 1))
					{
						x = i - number_of_image_per_col;
						orgblockinf = 1;
					}
				}
				else
				{
					if (i > (number_of_image_per_row - 1))
					{
						x = i - number_of_image_per_row;
						orgblockinf = 1;
					}
				}

				int[] orgArray = orgChipRun.chipDefinition.CamberInformation.BlockInfoArray[orgblockinf].SampeToChamberMapping;
				int[] newArray = this.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping;

				for (int j = 0; j < numTags; j++)
				{
					// Each original one-based sample number expands to numTags consecutive
					// numbers: with 2 tags, original sample 3 becomes 5 and 6.
					newArray[i * numTags + j] = (orgArray[x] - 1) * numTags + j + 1;
				}
			}

			// The sample container's column and well counts grow by the tag count to match the
			// expanded chambers.
			this.chipDefinition.sampleContainer.iNumberOfColumns *= numTags;
			this.chipDefinition.sampleContainer.iNumberOfWells *= numTags;

			//Create a new sample container
			int orgNumOfBlocks = orgChipRun.chipDefinition.CamberInformation.NumOfBlocks.X;
			int orgNumberOfRowsPerBlock = number_of_image_per_col / orgNumOfBlocks;
			NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
			for (int i = 0; i < numSamples; i++)
			{
				int x = 0;
				int y = i;

				if (!assaysAsImageColumns)
				{
					x = i; 
					y = 0;

					if (i > number_of_image_per_row - 1)
					{
						x -= number_of_image_per_row;
						y = orgNumberOfRowsPerBlock;
					}
				}

				// Reads the original sample at its image position, wrapping into the second block
				// the same way as GetImageIndicesBySampleIndex.
				DNASample sample = orgChipRun.GetSample(x, y) as DNASample;
				List<string> names = null;
				List<string> IDs = null;
				Utilities.ExtractNamesAndTagIDs(sample.Name, ref names, ref IDs);

				for (int j = 0; j < numTags; j++)
				{
					int theSampleIndex = i * numTags + j;
					DNASample asample = assaysAsImageColumns ? GetSample(0, theSampleIndex) as DNASample : GetSample(theSampleIndex, 0) as DNASample;
					// An NTC sample is copied with its name and type to every expanded copy.
					if (sample.SampleType == eDNASampleType.NTC)
					{
						asample.SampleType = eDNASampleType.NTC;
						asample.Name = sample.Name;
					}
					else
					{
						// Names are taken in reverse order: with two tags, the copy for j = 0 gets
						// the second name and j = 1 the first. A copy named NTC in any letter case
						// is marked as NTC.
						int j2 = numTags - 1 - j;
						asample.Name = names[j2];

						if (asample.Name.ToUpper() == "NTC")
						{
							asample.SampleType = eDNASampleType.NTC;
						}
					}
				}
			}
			ChipChamberIndexToInletIndexMapping(ContainerWell.WellType.Reagent, 0);

			//Update the reagent container
			int numAssays = this.ChipAssaysIterator.NumberOfAssays;
			// One assay remains for each group of numTags tagged assays, numbered 1 to numAssays
			// in the reagent mapping.
			numAssays = numAssays / numTags;

			if (assaysAsImageColumns)
			{
				chipDefinition.CamberInformation.NumOfChambersPerBlock.Y = numAssays;
			}
			else
			{
				chipDefinition.CamberInformation.NumOfChambersPerBlock.X = numAssays;
			}

			this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping = new int[numAssays];
			for(int i=0; i<numAssays;i++)
			{
			    this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[i] = i + 1;
			}
			this.chipDefinition.reagentContainer.iNumberOfWells /= numTags;
			// When the reduced well count no longer fills whole rows, the largest column count
			// from 8 down that divides it is used. Since 1 always divides, a value is always
			// found; for example, 32 wells with 12 columns gives 8 columns.
			if (chipDefinition.reagentContainer.iNumberOfWells % chipDefinition.reagentContainer.iNumberOfColumns != 0)
			{
				int new_num_of_cols = -1;
				for (int c = 8; c > 0; c--)
                {
					if (chipDefinition.reagentContainer.iNumberOfWells % c == 0)
                    {
						new_num_of_cols = c;
						break;
                    }
				}

				chipDefinition.reagentContainer.iNumberOfColumns = new_num_of_cols;
			}

			NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);

			for (int i = 0; i < numAssays; i++)
			{
				ReagentMix arecontainer = assaysAsImageColumns ? GetReagentMix(i, 0) as ReagentMix : GetReagentMix(0, i) as ReagentMix;
				int rowIndex; 
				// Each new assay takes its names from the first original assay in its layout
				// group.
				rowIndex = FindFirstIndex(AssayLayout, i);
				ReagentMix orgReagnetArray = assaysAsImageColumns ? orgChipRun.GetReagentMix(rowIndex, 0) as ReagentMix : orgChipRun.GetReagentMix(0, rowIndex) as ReagentMix;

				if (processed_as_snp)
				{
					// SNP runs keep the mix base name and copy both reagent names. Other runs keep
					// the base name of the first reagent and set its detector type to NRC by name,
					// or else to the original detector's type.
					arecontainer.Name = Utilities.ExtractNameFromSingleTaggedName(orgReagnetArray.Name);
					arecontainer.ReagentArray[0].Name = orgReagnetArray.ReagentArray[0].Name;
					arecontainer.ReagentArray[1].Name = orgReagnetArray.ReagentArray[1].Name;
				}
				else
				{
					arecontainer.ReagentArray[0].Name = Utilities.ExtractNameFromSingleTaggedName(orgReagnetArray.ReagentArray[0].Name);
					if (arecontainer.ReagentArray[0].Name == eDetectorType.NRC.ToString())
                    {
						((Detector)arecontainer.ReagentArray[0]).SetTypeByName(eDetectorType.NRC.ToString());
					}
                    else
                    {
						((Detector)arecontainer.ReagentArray[0]).SetTypeByName(((Detector)orgReagnetArray.ReagentArray[0]).GetTypeName());
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the first position holding newIndex, or -1 when there is none.
		/// </summary>
		private int FindFirstIndex(int[] AssayLayout, int newIndex)
		{
			for (int i = 0; i < AssayLayout.Length; i++)
			{
				if (AssayLayout[i] == newIndex)
				{
					return i;
				}
			}
			
			return -1;
		}

		/// <summary>
		/// Deletes only what the conversion writes: the files in the Data folder and the folder
		/// itself, ChipRun.bml and ChipRun.Processed.bin, then the output folder if no files remain
		/// in it.
		/// </summary>
		private void CleanOutputDirectory(string szOutputDirectory, string outputDataDirectory)
		{
			// Remove any new objects created by the process function.
			if (Directory.Exists(szOutputDirectory) == true)
			{
				if (Directory.Exists(outputDataDirectory) == true)
				{
					string[] fileList = Directory.GetFiles(outputDataDirectory);
					foreach (string filePath in fileList)
					{
						File.Delete(filePath);
					}
					Directory.Delete(outputDataDirectory);
				}
				string szTempFileFullPath = Path.Combine(szOutputDirectory, "ChipRun.bml");
				if (File.Exists(szTempFileFullPath) == true)
				{
					File.Delete(szTempFileFullPath);
				}

				string szTempFileFullPathNoExt = Path.Combine(szOutputDirectory, Path.GetFileNameWithoutExtension(szTempFileFullPath));
				string szTempProcessedBinFilename = szTempFileFullPathNoExt + ".Processed.bin";
				if(File.Exists(szTempProcessedBinFilename) == true)
                {
					File.Delete(szTempProcessedBinFilename);
                }

				// Only files are counted, so a folder that already held other files is kept.
				string[] remainingFiles = Directory.GetFiles(szOutputDirectory);
				if (remainingFiles.GetLength(0) == 0)
				{
					Directory.Delete(szOutputDirectory);
				}
			}
		}


		/// <summary>
		/// Returns Unknown for any application type without a name constant.
		/// </summary>
		public static string GetApplicationTypeName(VelnoRiaApplications app_type)
        {
			if (app_type == VelnoRiaApplications.GeneExpression)
				return (GeneExpressionAppName);
			else if (app_type == VelnoRiaApplications.SNP)
				return (SNPAppName);
			else if (app_type == VelnoRiaApplications.DID)
				return (DIDAppName);
			else if (app_type == VelnoRiaApplications.ImmunoMatrix)
				return (ImmunoAssayAppName);
			else if (app_type == VelnoRiaApplications.MeltingCurve)
				return (MeltingCurveAppName);
            else if (app_type == VelnoRiaApplications.ThermalOnly)
                return (ThermalOnlyName);
            else if (app_type == VelnoRiaApplications.CopyNumberVariation_ddCt)
                return (CopyNumberVariation_ddCtName);

            return "Unknown";
        }

		/// <summary>
		/// Inverse of GetApplicationTypeName, using exact, case-sensitive comparison. An unmatched
		/// name gives None, and so does Unknown unless a constant equals it.
		/// </summary>
		public static VelnoRiaApplications GetApplicationTypeFromName(string strName)
        {
			if (strName == GeneExpressionAppName)
				return (VelnoRiaApplications.GeneExpression);
			else if (strName == SNPAppName)
				return (VelnoRiaApplications.SNP);
			else if (strName == DIDAppName)
				return (VelnoRiaApplications.DID);
			else if (strName == ImmunoAssayAppName)
				return (VelnoRiaApplications.ImmunoMatrix);
			else if (strName == MeltingCurveAppName)
				return (VelnoRiaApplications.MeltingCurve);
            else if (strName == ThermalOnlyName)
                return (VelnoRiaApplications.ThermalOnly);
            else if (strName == CopyNumberVariation_ddCtName)
                return (VelnoRiaApplications.CopyNumberVariation_ddCt);

            return VelnoRiaApplications.None;
        }

        /// <summary>
        /// Every application type except SNP allows a single color.
        /// </summary>
        public static bool ApplicationTypeAllowSingleColor(VelnoRiaApplications app_type)
        {
			if (app_type == VelnoRiaApplications.SNP)
				return (false);

			return (true);
        }

        public static bool ApplicationTypeAllowMultipleColor(VelnoRiaApplications app_type)
        {
			return (true);
        }

        /// <summary>
        /// Only gene expression and the ddCt copy-number type require real-time qPCR.
        /// </summary>
        public static bool ApplicationTypeRequireRealTimeQPCR(VelnoRiaApplications app_type)
        {
			if (app_type == VelnoRiaApplications.GeneExpression || app_type == VelnoRiaApplications.CopyNumberVariation_ddCt)
				return (true);

			return (false);
        }

        /// <summary>
        /// Builds a run from a template and named image files. Returns null unless there is a
        /// template, at least two dyes, at least one cycle and exactly dyes times cycles image
        /// names. The first dye becomes the passive reference, and each later dye becomes a probe
        /// type whose reporter dye has the same name.
        /// </summary>
        public static ChipRun CreatedNewChipRunFromImages(ChipRun templateChipRun, string[] dyeNames, int numCycles, string[] imageNames)
        {
			if (templateChipRun == null || dyeNames == null || dyeNames.Length < 2 || numCycles < 1)
				return (null);

			if (imageNames.Length != dyeNames.Length * numCycles)
				return (null);

			ChipRun newChipRun = new ChipRun();

			newChipRun.ApplicationType		= templateChipRun.ApplicationType;
			newChipRun.CCDCamera			= templateChipRun.CCDCamera;
			newChipRun.chipDefinition		= templateChipRun.chipDefinition;
			// Start and end times are default DateTime values, and the barcode is set to unknown.
			newChipRun.StartTime			= new DateTime();
			newChipRun.EndTime				= new DateTime();
			newChipRun.Barcode				= "unknown";

			// Set passive reference and probe details
			newChipRun.PassiveReferenceDye				= new Dye();
			newChipRun.PassiveReferenceDye.Name			= string.Copy(dyeNames[0]);
			newChipRun.probeTypeArray					= new ProbeType[dyeNames.Length - 1];
			for (int i = 1; i < dyeNames.Length; ++i)
            {
				ProbeType probe			= new ProbeType();
				probe.Name				= string.Copy(dyeNames[i]);
				probe.ReporterDye		= new Dye();
				probe.ReporterDye.Name	= string.Copy(dyeNames[i]);
				newChipRun.probeTypeArray[i - 1] = probe;
			}

			// Create array list of new BMImages
			newChipRun.iNumOfImageData			= dyeNames.Length * numCycles;
			newChipRun.ImageDataArrayList		= new ArrayList();
			for (int j = 0; j < numCycles; ++j)
            {
				for (int i = 0; i < dyeNames.Length; ++i)
                {					
					BMImage img					= new BMImage();
					if (i == 0)
						img.DyeUsed				= newChipRun.PassiveReferenceDye;
					else
						img.DyeUsed				= newChipRun.probeTypeArray[i - 1].ReporterDye;
					// DataIndex records the cycle number, and each image takes the camera's
					// rotation, pixel format, active area and resolution.
					img.DataIndex				= j;
					img.ImageType				= ImageBase.eImageType.Data;
					img.ImageRotationRelatedToChipDefinition = newChipRun.CCDCamera.ImageRotationRelatedToChipDefinition;
					img.BitsPerColorPlane		= newChipRun.CCDCamera.BitsPerColorPlane;
					img.ColorFormat				= newChipRun.CCDCamera.ColorFormat;
					img.ElementSizeInbytes		= newChipRun.CCDCamera.ElementSizeInbytes;
					img.ActiveArea				= newChipRun.CCDCamera.ActiveArea;
					img.PixelResolution			= newChipRun.CCDCamera.PixelResolution;
					img.FileName				= string.Copy(imageNames[i * numCycles + j]);
					newChipRun.ImageDataArrayList.Add(img);
                }
            }

			return (newChipRun);
        }
    }
}
