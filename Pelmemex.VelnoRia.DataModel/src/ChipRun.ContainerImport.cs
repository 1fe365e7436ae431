/*
 * Imports plate layouts from CSV files into a chip run's genotyping reagent, immuno, sample and
 * detector reagent containers, and loads a saved sample container file. Genotyping assay plates
 * are read through CSVReaderWriter blocks: a vertical plate header block gives the format and
 * plate type, and each horizontal assay block then creates the reagent container on first use and
 * names its wells and alleles. The other CSV loaders use the shared static PlateReader: they clear
 * it, load the file with SetCSV, then query plate info and well lists. The CSV loaders keep the
 * previous container and put it back when loading fails. On success they copy the old
 * ToChipContainerMapping to the new container when type (and usually format) match, so the chip
 * mapping survives a reload. LoadSampleContainer opens a saved container file and checks it
 * against the chip definition before adopting it.
 */
using Pelmemex.VelnoRia.Common;
using static Pelmemex.VelnoRia.Common.CSVReaderWriter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pelmemex.VelnoRia.DataModel
{
	public partial class ChipRun: Element, IParameterStore, IDisposable
	{
		#region Genotyping Load/Save

		/// <summary>
		/// Applies one horizontal assay block to the reagent container, setting the assay name and
		/// the two allele names of each listed well. Rows whose well location cannot be parsed, or
		/// whose well lookup throws, are skipped silently. The method returns false only when the
		/// block, the reagent container or the genotyping application data is missing.
		/// </summary>
		bool ProcessSNPAssayDefinition(CSVReaderBlock block, bool bIsInletType, int processedPlate)
		{
			if (block == null)
				return false;

			if (this.reagentContainer == null)
				return false;

			ReagentContainer reagentContainerTemp = this.reagentContainer;
			// For plates with several source plates, processedPlate is the 1-based count of assay
			// blocks seen so far, so the second assay block (processedPlate 2) writes into
			// SourcePlates[1]. Inlet files always write into the top-level container.
			if (this.reagentContainer.SourcePlates != null && this.reagentContainer.SourcePlates.Count > 1 && !bIsInletType)
				reagentContainerTemp = this.reagentContainer.SourcePlates[processedPlate - 1] as ReagentContainer;

			// One header row on top and one data row per well; these settings must be in place
			// before NumberDataRows and GetDataItem read the block.
			block.DataLayout = Layout.Horizontal;
			block.NumberOfHeaders = 1;

			GenoTypeAppData genoTypeAppData = this.ApplicationData as GenoTypeAppData;
			if (genoTypeAppData == null)
				return false;

			string allele1Header = "";
			string allele2Header = "";

			// The allele column headers are the labels of the first two probe types plus " Name".
			// They must equal the headers importGenoTypingAssayPlate used to recognize the block,
			// and probeTypeArray must hold at least two entries.
			allele1Header = genoTypeAppData.LabelSetup.GetAlleleLabelFromProbeType(this.probeTypeArray[0].Name) + " Name";
			allele2Header = genoTypeAppData.LabelSetup.GetAlleleLabelFromProbeType(this.probeTypeArray[1].Name) + " Name";

			for (int nRow = 0; nRow < block.NumberDataRows; nRow++)
			{
				string strTemp = "";
				string assayName = "";
				string allele1Name = "";
				string allele2Name = "";

				if (block.GetDataItem("Well Location", nRow, out strTemp))
				{
					int nWell = 0;
					int nRowNumber = 0;
					int nColumn = 0;
					// Inlet locations are 1-based well numbers, while plate locations are
					// row/column text parsed by Utilities.ParsePlatePosition.
					if (bIsInletType)
					{
						try
						{
							nWell = Convert.ToInt32(strTemp);
						}
						catch (Exception)
						{
							// A non-numeric inlet number skips only this row.
							continue;
						}
					}
					else
					{
						if (!Utilities.ParsePlatePosition(strTemp, out nRowNumber, out nColumn))
							continue;
					}

					block.GetDataItem("Assay Name", nRow, out assayName);
					block.GetDataItem(allele1Header, nRow, out allele1Name);
					block.GetDataItem(allele2Header, nRow, out allele2Name);

					ReagentMix reagentMix;
					try
					{
						if (bIsInletType)
						{
							// Inlet 1 maps to ReagentMixArray[0]. An out-of-range number throws,
							// is caught below, and skips the row.
							reagentMix = reagentContainerTemp.ReagentMixArray[nWell - 1];
						}
						else
						{
							// GetReagentMix takes the column first, then the row.
							reagentMix = reagentContainerTemp.GetReagentMix(nColumn, nRowNumber);
						}
					}
					catch (Exception)
					{
						continue;
					}

					if (reagentMix != null)
					{
						reagentMix.Name = assayName;
						// ReagentArray[0] and [1] pair with probeTypeArray[0] and [1], the same
						// order used to build the allele headers.
						reagentMix.ReagentArray[0].Name = allele1Name;
						reagentMix.ReagentArray[1].Name = allele2Name;
					}

				}
			}

			return true;
		}

		/// <summary>
		/// Public entry point for genotyping assay import. It clears the reagent container so the
		/// first assay block builds a fresh one. On success, it copies the chip mapping from the
		/// old container when type and format match; in the two-source-plate case each plate is
		/// compared separately. On failure it restores the old container and throws
		/// PlateReaderException.
		/// </summary>
		public bool ImportGenoTypingAssayPlateFromCSVReader(CSVReaderWriter csvReader)
		{
			ReagentContainer oldReagentContainer = this.reagentContainer;
			// The field must be null here: importGenoTypingAssayPlate creates a container only
			// when reagentContainer is null, and ProcessSNPAssayDefinition returns false without
			// one.
			this.reagentContainer = null;

			bool bImport = importGenoTypingAssayPlate(csvReader);

			if (bImport)
			{
				if (oldReagentContainer != null)
				{
					// Pre-cast case: the old and new containers both have exactly two source
					// plates, and each plate's mapping is copied independently when that pair
					// matches.
					if (this.reagentContainer.SourcePlates != null && this.reagentContainer.SourcePlates.Count == 2
						&& oldReagentContainer.SourcePlates != null && oldReagentContainer.SourcePlates.Count == 2) // pre-cast reactions
					{
						ReagentContainer oldReagent = oldReagentContainer.SourcePlates[0] as ReagentContainer;
						ReagentContainer reagent = this.reagentContainer.SourcePlates[0] as ReagentContainer;

						if (reagent.ContainerType == oldReagent.ContainerType
							&& reagent.ContainerFormat == oldReagent.ContainerFormat)
						{
							reagent.ToChipContainerMapping = oldReagent.ToChipContainerMapping;
						}

						oldReagent = oldReagentContainer.SourcePlates[1] as ReagentContainer;
						reagent = this.reagentContainer.SourcePlates[1] as ReagentContainer;

						if (reagent.ContainerType == oldReagent.ContainerType
							&& reagent.ContainerFormat == oldReagent.ContainerFormat)
						{
							reagent.ToChipContainerMapping = oldReagent.ToChipContainerMapping;
							return bImport;
						}
					}
					else
					{
						if (this.reagentContainer.ContainerType == oldReagentContainer.ContainerType
						&& this.reagentContainer.ContainerFormat == oldReagentContainer.ContainerFormat)
						{
							this.reagentContainer.ToChipContainerMapping = oldReagentContainer.ToChipContainerMapping;
							return bImport;
						}
					}
				}
			}
			else
			{
				// The old layout is restored before throwing, so the caller keeps the previous
				// reagent container.
				this.reagentContainer = oldReagentContainer;
				throw new PlateReaderException("Error in reading the selected file.");
			}

			return bImport;
		}

		/// <summary>
		/// Parses a CSV reader that holds exactly one vertical plate header block and one or two
		/// horizontal assay blocks. Blocks are handled in file order. The header block must come
		/// first: otherwise strPlateType is still empty, no container is created, and the first
		/// assay block returns false. Any exception inside the loop yields false. Afterwards, the
		/// names and barcodes from header rows 0 and 1 go to the two source plates, or row 0 goes
		/// to the single container.
		/// </summary>
		private bool importGenoTypingAssayPlate(CSVReaderWriter csvReader)
		{
			if (csvReader == null)
				return false;

			GenoTypeAppData pGenotypeAppData = this.ApplicationData as GenoTypeAppData;
			if (pGenotypeAppData == null)
				return false;


			string allele1Header = "";
			string allele2Header = "";

			allele1Header = pGenotypeAppData.LabelSetup.GetAlleleLabelFromProbeType(this.probeTypeArray[0].Name) + " Name";
			allele2Header = pGenotypeAppData.LabelSetup.GetAlleleLabelFromProbeType(this.probeTypeArray[1].Name) + " Name";

			string[] plateHeader = { "File Format", "Assay Plate Name", "Barcode ID", "Description", "Plate Type" };
			string[] assayHeader = { "Well Location", "Assay Name", allele1Header, allele2Header };
			// The format check is a case-insensitive substring match, so any File Format value
			// containing this text passes.
			String strFormat = "GenoType Format V1.0";

			String strName = "", strBarcode = "", strName1 = "", strBarcode1 = "";

			try
			{
				if (csvReader.GetBlockHeaderCount(0, Layout.Vertical, plateHeader) != 1)
					return false;

				int nReagentPlate = csvReader.GetBlockHeaderCount(0, Layout.Horizontal, assayHeader);

				// Zero assay blocks, or more than two, reject the file before any container is
				// built.
				if (nReagentPlate == 0 || nReagentPlate > 2)
					return false;

				bool bIsInletType = false;
				String strPlateType = "";
				int processedPlate = 0;

				foreach (CSVReaderBlock pBlock in csvReader.Blocks)
				{
					if (pBlock != null)
					{
						if (pBlock.TestBlockHeaders(0, Layout.Vertical, plateHeader) == Confidence.Sure)
						{
							pBlock.DataLayout = Layout.Vertical;
							pBlock.NumberOfHeaders = 1;

							String strValue = "";
							if (!pBlock.GetDataItem("File Format", 0, out strValue))
								return false;

							if (!strValue.ToUpper().Contains(strFormat.ToUpper()))
								return false;

							if (!pBlock.GetDataItem("Plate Type", 0, out strPlateType))
								return false;

							// Plate type is compared case-sensitively here, unlike in
							// LoadSampleContainerFromCSV. An unrecognized value leaves
							// reagentContainer null, so the assay block fails.
							if (strPlateType == "Inlets")
								bIsInletType = true;

							pBlock.GetDataItem("Assay Plate Name", 0, out strName);
							pBlock.GetDataItem("Barcode ID", 0, out strBarcode);
							// Row 1 of the header block carries the second plate's name and
							// barcode for the two-plate pre-cast layout.
							pBlock.GetDataItem("Assay Plate Name", 1, out strName1);
							pBlock.GetDataItem("Barcode ID", 1, out strBarcode1);
						}
						else if (pBlock.TestBlockHeaders(0, Layout.Horizontal, assayHeader) == Confidence.Sure)
						{
							if (reagentContainer == null)
							{
								if (bIsInletType)
								{
									NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
								}
								else if (String.Compare(strPlateType, "SBS96") == 0)
								{
									NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
								}
								else if (String.Compare(strPlateType, "SBS384") == 0)
								{
									NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);
								}
							}
							// Incremented before the call, so the first assay block is passed as
							// plate 1.
							processedPlate++;

							if (!ProcessSNPAssayDefinition(pBlock, bIsInletType, processedPlate))
								return false;
						}
					}
				}
			}
			catch (Exception)
			{
				return false;
			}

			if (this.reagentContainer.SourcePlates != null && this.reagentContainer.SourcePlates.Count == 2) //pre-cast reactions
			{
				ReagentContainer reagentSourcePlate = this.reagentContainer.SourcePlates[0] as ReagentContainer;
				reagentSourcePlate.Barcode = strBarcode;
				reagentSourcePlate.Name = strName;

				reagentSourcePlate = this.reagentContainer.SourcePlates[1] as ReagentContainer;
				reagentSourcePlate.Barcode = strBarcode1;
				reagentSourcePlate.Name = strName1;
			}
			else
			{
				this.reagentContainer.Barcode = strBarcode;
				this.reagentContainer.Name = strName;
			}
			return true;
		}

		#endregion Genotyping Load/Save

		#region Immunogenetics Assay Load/Save

		/// <summary>
		/// Loads the immuno columns layout from an immuno CSV through the shared PlateReader. An
		/// "SBS96" file addresses wells by plate position. Every other plate type is treated as an
		/// inlet container, with 1-based well numbers bounded by the chip definition's reagent
		/// container well count. Any bad position throws, which restores the previous container and
		/// rethrows the error as a PlateReaderException with the original message appended.
		/// </summary>
		public bool LoadImmunoReagentContainerFromCSV(string FileName)
		{
			int row = 0, column = 0;
			bool bValid = false;
			ImmunoColumnsContainer oldReagentContainer = this.ImmunoColumnsContainer;

			try
			{
				// PlateReader is static and shared, so it is cleared before each load to keep data
				// from a previous file out.
				PlateReader.ClearPlateReader();
				try
				{
					PlateReader.SetCSV(FileName, Pelmemex.VelnoRia.Common.PlateReader.ePlateType.ImmunoCSV);
				}
				catch (Exception)
				{
					throw;
				}

				List<ImmunoWellInfo> immunoWells = PlateReader.GetImmunoWells();
				PlateInfo plateInfo = PlateReader.GetPlateInfo();

				bValid = true;

				if (plateInfo.PlateType == "SBS96")
				{
					NewImmunoColumnsContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);

					foreach (ImmunoWellInfo aWell in immunoWells)
					{
						if (Utilities.ParsePlatePosition(aWell.Location, out row, out column))
						{
							ImmunoComponentSolutionMix immunoCSolMix = this.ImmunoColumnsContainer.GetImmunoComponentSolutionMix(column, row);
							if (immunoCSolMix == null)
								throw new PlateReaderException("Incorrect well position : " + aWell.Location + ".");
							// Empty names or comments keep whatever NewImmunoColumnsContainer put
							// in the well.
							if (!string.IsNullOrEmpty(aWell.Name))
								immunoCSolMix.Name = string.Copy(aWell.Name);
							if (!string.IsNullOrEmpty(aWell.Comment))
								immunoCSolMix.Comment = string.Copy(aWell.Comment);
						}
						else
							throw new PlateReaderException("Incorrect well position : " + aWell.Location + ".");
					}
				}
				else
				{
					// Any plate type other than exactly "SBS96", including "SBS384", lands here
					// and builds an inlet container.
					NewImmunoColumnsContainer(eContainerType.FICC, eContainerFormat.SBS384);
					foreach (ImmunoWellInfo aWell in immunoWells)
					{
						int index = -1;
						try
						{
							index = Convert.ToInt32(aWell.Location);
						}
						catch (Exception)
						{
							index = -1;
						}

						// If iNumberOfWells is 48, then "48" maps to index 47, while "0", "49" or
						// non-numeric text become out of range and throw.
						if (index >= 1 && index <= this.chipDefinition.reagentContainer.iNumberOfWells)
						{
							ImmunoComponentSolutionMix immunoCSolMix = this.ImmunoColumnsContainer[index - 1];
							if (immunoCSolMix == null)
								throw new PlateReaderException("Incorrect well position : " + aWell.Location + ".");
							if (!string.IsNullOrEmpty(aWell.Name))
								immunoCSolMix.Name = string.Copy(aWell.Name);
							if (!string.IsNullOrEmpty(aWell.Comment))
								immunoCSolMix.Comment = string.Copy(aWell.Comment);
						}
						else
							throw new PlateReaderException("Incorrect well position : " + aWell.Location + ".");
					}

				}

				if (bValid)
				{
					this.ImmunoColumnsContainer.Name = plateInfo.Name;
					this.ImmunoColumnsContainer.Barcode = plateInfo.Barcode;
					if (oldReagentContainer != null)
					{
						// Only the container type is compared here, not the format as the
						// genotyping and sample loaders do.
						if (this.ImmunoColumnsContainer.ContainerType == oldReagentContainer.ContainerType)
						{
							this.ImmunoColumnsContainer.ToChipContainerMapping = oldReagentContainer.ToChipContainerMapping;
						}
					}
				}
				else
					this.ImmunoColumnsContainer = oldReagentContainer;
			}
			catch (Exception e)
			{
				this.ImmunoColumnsContainer = oldReagentContainer;
				throw new PlateReaderException("Error in reading the selected file: " + e.Message);
			}

			return bValid;
		}

		/// <summary>
		/// Same flow as LoadImmunoReagentContainerFromCSV, but it fills ImmunoRowsContainer.
		/// </summary>
		public bool LoadImmunoSampleContainerFromCSV(string FileName)
		{
			int row = 0, column = 0;
			bool bValid = false;
			ImmunoRowsContainer oldReagentContainer = this.ImmunoRowsContainer;

			try
			{
				PlateReader.ClearPlateReader();
				try
				{
					PlateReader.SetCSV(FileName, Pelmemex.VelnoRia.Common.PlateReader.ePlateType.ImmunoCSV);
				}
				catch (Exception)
				{
					throw;
				}

				List<ImmunoWellInfo> immunoWells = PlateReader.GetImmunoWells();
				PlateInfo plateInfo = PlateReader.GetPlateInfo();

				bValid = true;

				if (plateInfo.PlateType == "SBS96")
				{
					NewImmunoRowsContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);

					foreach (ImmunoWellInfo aWell in immunoWells)
					{
						if (Utilities.ParsePlatePosition(aWell.Location, out row, out column))
						{
							ImmunoComponentSolutionMix immunoCSolMix = this.ImmunoRowsContainer.GetImmunoComponentSolutionMix(column, row);
							if (immunoCSolMix == null)
								throw new PlateReaderException("Incorrect well position : " + aWell.Location + ".");
							if (!string.IsNullOrEmpty(aWell.Name))
								immunoCSolMix.Name = string.Copy(aWell.Name);
							if (!string.IsNullOrEmpty(aWell.Comment))
								immunoCSolMix.Comment = string.Copy(aWell.Comment);
						}
						else
							throw new PlateReaderException("Incorrect well position : " + aWell.Location + ".");
					}
				}
				else
				{
					NewImmunoRowsContainer(eContainerType.FICC, eContainerFormat.SBS384);
					foreach (ImmunoWellInfo aWell in immunoWells)
					{
						int index = -1;
						try
						{
							index = Convert.ToInt32(aWell.Location);
						}
						catch (Exception)
						{
							index = -1;
						}

						// The rows side is bounded by the chip definition's sample container well
						// count, whereas the columns loader uses the reagent container's count.
						if (index >= 1 && index <= this.chipDefinition.sampleContainer.iNumberOfWells)
						{
							ImmunoComponentSolutionMix immunoCSolMix = this.ImmunoRowsContainer[index - 1];
							if (immunoCSolMix == null)
								throw new PlateReaderException("Incorrect well position : " + aWell.Location + ".");
							if (!string.IsNullOrEmpty(aWell.Name))
								immunoCSolMix.Name = string.Copy(aWell.Name);
							if (!string.IsNullOrEmpty(aWell.Comment))
								immunoCSolMix.Comment = string.Copy(aWell.Comment);
						}
						else
							throw new PlateReaderException("Incorrect well position : " + aWell.Location + ".");
					}

				}

				if (bValid)
				{
					this.ImmunoRowsContainer.Name = plateInfo.Name;
					this.ImmunoRowsContainer.Barcode = plateInfo.Barcode;
					if (oldReagentContainer != null)
					{
						if (this.ImmunoRowsContainer.ContainerType == oldReagentContainer.ContainerType)
						{
							this.ImmunoRowsContainer.ToChipContainerMapping = oldReagentContainer.ToChipContainerMapping;
						}
					}
				}
				else
					this.ImmunoRowsContainer = oldReagentContainer;
			}
			catch (Exception e)
			{
				this.ImmunoRowsContainer = oldReagentContainer;
				throw new PlateReaderException("Error in reading the selected file: " + e.Message);
			}

			return bValid;
		}
		#endregion Immunogenetics Assay Load/Save

		#region Load/Save CSV

		/// <summary>
		/// Loads sample layouts, comparing plate types case-insensitively. An SBS file may hold
		/// several plates, and their count must equal the new container's NumberofSourcePlates.
		/// Plate 0 comes from SetCSV, and each later plate i is reloaded with
		/// UpdateSampleDefinition. An "Inlets" file fills one FICC container by well number. Any
		/// bad position, concentration or plate type throws and restores the old container.
		/// </summary>
		public bool LoadSampleContainerFromCSV(string FileName)
		{
			int row = 0, column = 0;
			bool bValid = false;
			SampleContainer oldSampleContainer = this.sampleContainer;

			try
			{
				PlateReader.ClearPlateReader();
				try
				{
					PlateReader.SetCSV(FileName, Pelmemex.VelnoRia.Common.PlateReader.ePlateType.None);
				}
				catch (Exception)
				{
					throw;
				}

				int plateCount = PlateReader.GetPlateCount();
				List<WellInfo> listWellInfo = PlateReader.GetPlateWells();
				PlateInfo plateInfo = PlateReader.GetPlateInfo();

				bValid = true;

				if (String.Compare(plateInfo.PlateType, "SBS96", true) == 0 || String.Compare(plateInfo.PlateType, "SBS384", true) == 0)
				{
					if (String.Compare(plateInfo.PlateType, "SBS96", true) == 0)
					{
						NewSampleContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
					}
					else
					{
						NewSampleContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);
					}

					// A container built with two source plates requires a file describing exactly
					// two plates.
					if (this.sampleContainer.NumberofSourcePlates != plateCount)
					{
						throw new PlateReaderException("The number of imported plates does not match the number of source plates");
					}

					for (int i = 0; i < plateCount; i++)
					{
						// The first plate's data was already read above; each later plate needs
						// the reader cleared and reloaded for index i.
						if (i > 0)
						{
							PlateReader.ClearPlateReader();
							PlateReader.UpdateSampleDefinition(FileName, i);
							listWellInfo = PlateReader.GetPlateWells();
							plateInfo = PlateReader.GetPlateInfo();
						}

						// This local is scoped to the loop and holds the per-plate container that
						// receives plate i.
						SampleContainer sampleContainer = this.sampleContainer.GetSampleContainerByIndex(i);
						sampleContainer.Name = plateInfo.Name;
						sampleContainer.Barcode = plateInfo.Barcode;
						sampleContainer.Description = plateInfo.Description;

						foreach (WellInfo well in listWellInfo)
						{
							if (Utilities.ParsePlatePosition(well.Location, out row, out column))
							{
								Sample sample = sampleContainer.GetSample(column, row);
								if (sample == null)
									throw new PlateReaderException("Incorrect well position : " + well.Location + ".");
								if (!string.IsNullOrEmpty(well.Name))
									sample.Name = well.Name;
								if (!string.IsNullOrEmpty(well.ID))
									sample.Barcode = well.ID;
								if (!string.IsNullOrEmpty(well.Concentration))
								{
									bool bInvalidValue = false;
									try
									{
										// A non-numeric or overflowing concentration becomes a
										// PlateReaderException naming the value. The outer handler
										// then rethrows it with the "Error in reading the selected
										// file: " prefix.
										sample.SetRelativeConcentration(Convert.ToDouble(well.Concentration));
									}
									catch (FormatException)
									{
										bInvalidValue = true;
									}
									catch (OverflowException)
									{
										bInvalidValue = true;
									}
									if (bInvalidValue == true)
										throw new PlateReaderException("Incorrect concentration value : " + well.Concentration + ".");
								}
								if (!string.IsNullOrEmpty(well.Type))
									sample.SetTypeByName(well.Type);
							}
							else
								throw new PlateReaderException("Incorrect well position : " + well.Location + ".");
						}
					}
				}
				else if (String.Compare(plateInfo.PlateType, "Inlets", true) == 0)
				{
					NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
					this.sampleContainer.Name = plateInfo.Name;
					this.sampleContainer.Barcode = plateInfo.Barcode;
					this.sampleContainer.Description = plateInfo.Description;

					foreach (WellInfo well in listWellInfo)
					{
						int index = -1;
						try
						{
							index = Convert.ToInt32(well.Location);
						}
						catch (Exception)
						{
							index = -1;
						}

						if (index >= 1 && index <= this.chipDefinition.sampleContainer.iNumberOfWells)
						{
							// SampleArray is zero-based, so location "1" maps to SampleArray[0].
							Sample sample = this.sampleContainer.SampleArray[index - 1];
							if (sample == null)
								throw new PlateReaderException("Incorrect well position : " + well.Location + ".");
							if (!string.IsNullOrEmpty(well.Name))
								sample.Name = well.Name;
							if (!string.IsNullOrEmpty(well.ID))
								sample.Barcode = well.ID;
							if (!string.IsNullOrEmpty(well.Concentration))
							{
								bool bInvalidValue = false;
								try
								{
									sample.SetRelativeConcentration(Convert.ToDouble(well.Concentration));
								}
								catch (FormatException)
								{
									bInvalidValue = true;
								}
								catch (OverflowException)
								{
									bInvalidValue = true;
								}
								if (bInvalidValue == true)
									throw new PlateReaderException("Incorrect concentration value : " + well.Concentration + ".");
							}
							if (!string.IsNullOrEmpty(well.Type))
								sample.SetTypeByName(well.Type);
						}
						else
							throw new PlateReaderException("Incorrect well position : " + well.Location + ".");
					}
				}
				else
				{
					throw new PlateReaderException("Error reading the selected file.  The plate type is not valid.  Select either 'SBS96/384' or 'Inlets'.");
				}

				if (bValid)
				{
					this.sampleContainer.RefreshReferenceContents();

					// Mappings are copied per source plate only when the old and new containers
					// have the same source plate count, and each pair matches in type and format.
					if (oldSampleContainer != null)
					{
						if (oldSampleContainer.NumberofSourcePlates == this.sampleContainer.NumberofSourcePlates)
						{
							for (int i = 0; i < this.sampleContainer.NumberofSourcePlates; i++)
							{
								SampleContainer oldContainer = oldSampleContainer.GetSampleContainerByIndex(i);
								SampleContainer newContainer = this.sampleContainer.GetSampleContainerByIndex(i);
								if (oldContainer.ContainerType == newContainer.ContainerType
								&& oldContainer.ContainerFormat == newContainer.ContainerFormat)
								{
									newContainer.ToChipContainerMapping = oldContainer.ToChipContainerMapping;
								}
							}
						}
					}
					// Outside the loop, this name refers to the field, because the local of the
					// same name is scoped to the for loop.
					sampleContainer.UpdateContainer();
				}
				else
					this.sampleContainer = oldSampleContainer;
			}
			catch (Exception e)
			{
				this.sampleContainer = oldSampleContainer;
				throw new PlateReaderException("Error in reading the selected file: " + e.Message);
			}

			return bValid;
		}

		/// <summary>
		/// Loads a detector reagent CSV in this order: clear the reader; load the file as
		/// DetectorCSV; require at least one of the run's probe types; build a fresh container from
		/// the plate type; parse the per-probe plate definitions; reject files whose highest
		/// PlateIndex exceeds the available source plates; import each plate whose probe type is
		/// one of the run's. When no plate matches a run probe type, bFix stays true from
		/// CheckProbeTypes.
		/// </summary>
		public bool LoadReagentContainerFromCSV(string fileName)
		{
			bool bFix = false;
			ReagentContainer oldReagentContainer = this.reagentContainer;
			try
			{
				PlateReader.ClearPlateReader();

				bFix = ImmunoFix(fileName);
				if (!bFix)
				{
					return bFix;
				}

				PlateInfo plateInfo = PlateReader.GetPlateInfo();
				List<string> listProbeName = PlateReader.GetProbeNames();

				bFix = CheckProbeTypes(listProbeName);
				if (!bFix)
				{
					return bFix;
				}

				eContainerType plateType = CreateNewReagentContainer(plateInfo, listProbeName);

				List<PlateReader.PlateReaderPlate> detectorPlates = Pelmemex.VelnoRia.Common.PlateReader.ParseDetectorPlateDefinitionFile(fileName);
				// Plate indexes 0 and 1 give a maxIndex of 1, which needs two source plates; a
				// container without SourcePlates counts as one. Max throws on an empty list, and
				// the handler below catches that.
				int maxIndex = detectorPlates.Max(x => x.PlateIndex);
				int reagentPlateCount = this.reagentContainer.SourcePlates == null ? 1 : this.reagentContainer.SourcePlates.Count;
				if (maxIndex + 1 > reagentPlateCount)
				{
					this.reagentContainer = oldReagentContainer;
					throw new PlateReaderException("The selected CSV file contains more plate layouts than are supported for the current chip run.");
				}

				foreach (PlateReader.PlateReaderPlate detectorPlate in detectorPlates)
				{
					// The break leaves only the inner probe loop; the outer loop goes on to the
					// next detector plate.
					for (int i = 0; i < this.probeTypeArray.Length; i++)
					{
						if (this.probeTypeArray[i].Name == detectorPlate.ProbeType)
						{
							bFix = ImportWellInfoProbeByProbe(detectorPlate, plateType, oldReagentContainer);
							if (!bFix)
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				this.reagentContainer = oldReagentContainer;
				throw new PlateReaderException("Error in reading the selected file: " + e.Message);
			}

			return bFix;
		}

		/// <summary>
		/// Loads the file into the shared PlateReader as a detector CSV. Exceptions propagate to
		/// LoadReagentContainerFromCSV, which wraps them.
		/// </summary>
		private bool ImmunoFix(string filename)
		{
			try
			{
				PlateReader.SetCSV(filename, Pelmemex.VelnoRia.Common.PlateReader.ePlateType.DetectorCSV);
			}
			catch (Exception)
			{
				throw;
			}
			return true;
		}

		/// <summary>
		/// Throws when none of the run's probe types appear in the file.
		/// </summary>
		private bool CheckProbeTypes(List<string> listProbeNames)
		{
			string definedProbeTypes = string.Empty;
			if (!CheckAnyDefinedProbeTypes(listProbeNames, ref definedProbeTypes))
			{
				throw new PlateReaderException("The selected CSV file does not have any probe type defined for the current chip run.");
			}

			string notDefinedProbeTypes = string.Empty;
			CheckNotDefinedProbeTypes(listProbeNames, ref notDefinedProbeTypes);
			return true;
		}

		/// <summary>
		/// Builds a " : "-separated list of the run's probe types found in the file; probes A and B
		/// give "A : B".
		/// </summary>
		private bool CheckAnyDefinedProbeTypes(List<string> listProbeNames, ref string definedProbeTypes)
		{
			bool bFound = false;

			int index = 0;
			foreach (ProbeType probeType in this.probeTypeArray)
			{
				if (Utilities.ContainString(listProbeNames, probeType.Name))
				{
					bFound = true;
					if (index == 0)
						definedProbeTypes = probeType.Name;
					else
						definedProbeTypes = definedProbeTypes + " : " + probeType.Name;
					index++;
				}
			}

			return bFound;
		}

		/// <summary>
		/// Builds a list in the same form as CheckAnyDefinedProbeTypes, but of the run's probe
		/// types absent from the file.
		/// </summary>
		private bool CheckNotDefinedProbeTypes(List<string> listProbeNames, ref string notDefinedProbeTypes)
		{
			bool bFound = false;

			int index = 0;
			foreach (ProbeType probeType in this.probeTypeArray)
			{
				if (!Utilities.ContainString(listProbeNames, probeType.Name))
				{
					bFound = true;
					if (index == 0)
						notDefinedProbeTypes = probeType.Name;
					else
						notDefinedProbeTypes = notDefinedProbeTypes + " : " + probeType.Name;
					index++;
				}
			}
			return bFound;
		}

		/// <summary>
		/// "SBS96" and "SBS384" (any case) give SBS plate containers. Any other value, including
		/// empty, gives a FICC inlet container. The returned type tells
		/// ImportReagentPlateForProbeType how to read well locations.
		/// </summary>
		private eContainerType CreateNewReagentContainer(PlateInfo plateInfo, List<string> listProbeNames)
		{
			// Immuno Plates are SBS96 or SBS384 as existing Assay Plates, use same method
			eContainerType plateType = eContainerType.SBSPlate;
			if (String.Compare(plateInfo.PlateType, "SBS96", true) == 0)
			{
				this.NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
				plateType = eContainerType.SBSPlate;
			}
			else if (String.Compare(plateInfo.PlateType, "SBS384", true) == 0)
			{
				this.NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);
				plateType = eContainerType.SBSPlate;
			}
			else
			{
				this.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
				plateType = eContainerType.FICC;

			}
			return plateType;
		}

		/// <summary>
		/// Imports one detector plate, then updates names and mappings on success or puts the old
		/// container back on failure.
		/// </summary>
		private bool ImportWellInfoProbeByProbe(PlateReader.PlateReaderPlate plateDefinition, eContainerType plateType, ReagentContainer oldReagentContainer)
		{
			bool bFix = ImportReagentPlateForProbeType(plateDefinition.ListWells, plateDefinition.ProbeType, plateType, plateDefinition.PlateIndex);
			if (bFix)
			{
				UpdateReagentContainerContents(plateDefinition.PlateInfo, plateDefinition.PlateIndex, oldReagentContainer);
			}
			else
			{
				this.reagentContainer = oldReagentContainer;
			}
			return bFix;
		}

		/// <summary>
		/// The top-level name and barcode are overwritten for each detector plate processed, so the
		/// last plate's PlateInfo ends up at the top level, while each source plate keeps its own.
		/// </summary>
		private void UpdateReagentContainerContents(PlateInfo plateInfo, int plateIndex, ReagentContainer oldReagentContainer)
		{
			this.reagentContainer.RefreshReferenceContents();
			this.reagentContainer.Name = plateInfo.Name;
			this.reagentContainer.Barcode = plateInfo.Barcode;
			if (this.reagentContainer.SourcePlates != null && plateIndex < this.reagentContainer.SourcePlates.Count)
			{
				// Source plates are expected to be DetectorContainer instances here.
				DetectorContainer source = this.reagentContainer.SourcePlates[plateIndex] as DetectorContainer;
				source.Name = plateInfo.Name;
				source.Barcode = plateInfo.Barcode;
			}

			if (oldReagentContainer != null)
			{
				if (this.reagentContainer.ContainerType == oldReagentContainer.ContainerType
				 && this.reagentContainer.ContainerFormat == oldReagentContainer.ContainerFormat)
				{
					this.reagentContainer.ToChipContainerMapping = oldReagentContainer.ToChipContainerMapping;
				}

				if (oldReagentContainer.NumberofSourcePlates == this.reagentContainer.NumberofSourcePlates)
				{
					for (int i = 0; i < this.reagentContainer.NumberofSourcePlates; i++)
					{
						ReagentContainer oldReagent = oldReagentContainer.GetReagentContainerByIndex(i);
						ReagentContainer reagent = this.reagentContainer.GetReagentContainerByIndex(i);
						if (oldReagent.ContainerType == reagent.ContainerType
							&& oldReagent.ContainerFormat == reagent.ContainerFormat)
						{
							reagent.ToChipContainerMapping = oldReagent.ToChipContainerMapping;
						}
					}
				}

			}
			this.reagentContainer.UpdateContainer();


		}

		#region Methods to handle Import of well info files with probe by probe to the original reagent container

		/// <summary>
		/// Writes names and types into the reagents of one probe type. SBS plate locations go
		/// through ParsePlatePosition and GetReagent(column, row, probe). Inlet locations are
		/// 1-based indexes into ReagentMixArray. A location that cannot be parsed, or a lookup that
		/// throws or returns null, leaves reagent null and throws PlateReaderException, which
		/// aborts the whole import.
		/// </summary>
		private bool ImportReagentPlateForProbeType(List<WellInfo> listProbeWellInfo, string ProbeTypeName, eContainerType plateType, int sourcePlateindex)
		{
			bool bFound = true;
			ReagentContainer reagentContainerTemp = this.reagentContainer;
			// A valid plate index redirects writes to that source plate; otherwise they go to the
			// top-level container.
			if (this.reagentContainer.SourcePlates != null && sourcePlateindex < this.reagentContainer.SourcePlates.Count)
				reagentContainerTemp = this.reagentContainer.SourcePlates[sourcePlateindex] as DetectorContainer;

			foreach (WellInfo well in listProbeWellInfo)
			{
				Reagent reagent = null;
				try
				{
					if (plateType == eContainerType.SBSPlate)
					{
						int row = 0, column = 0;
						if (Utilities.ParsePlatePosition(well.Location, out row, out column))
							reagent = reagentContainerTemp.GetReagent(column, row, ProbeTypeName);
					}
					else
					{
						int index = Convert.ToInt32(well.Location);
						reagent = reagentContainerTemp.ReagentMixArray[index - 1].GetReagent(ProbeTypeName);
					}
				}
				catch (Exception)
				{
				}

				if (reagent != null)
				{
					if (!string.IsNullOrEmpty(well.Name))
						reagent.Name = well.Name;
					if (!string.IsNullOrEmpty(well.Type))
						reagent.SetTypeByName(well.Type);
				}
				else
					throw new PlateReaderException("Incorrect well position : " + well.Location + ".");
			}
			return bFound;
		}

		#endregion Methods to handle Import of well info files with probe by probe to the original reagent container

		#endregion Load/Save CSV

		#region Load/Save Sample Container

		/// <summary>
		/// Opens a saved sample container file with ContainerBase.Open and throws when the file
		/// does not hold a SampleContainer. For the four DNA applications, the container must be a
		/// DNASampleContainer with the run's passive reference dye. A FICC container must also
		/// match the chip definition's rows and columns. An SBS plate with a mapping must share the
		/// chip's SampleReagentWellLayoutID.
		/// </summary>
		public bool LoadSampleContainer(String FileName)
		{
			SampleContainer container = ContainerBase.Open(FileName) as SampleContainer;

			bool bValid = false;

			if (container == null)
				throw new PlateReaderException("Invalid Sample Plate file.");

			if ((this.ApplicationType == VelnoRiaApplications.GeneExpression)
				|| (this.ApplicationType == VelnoRiaApplications.CopyNumberVariation_ddCt)
				|| (this.ApplicationType == VelnoRiaApplications.SNP)
				|| (this.ApplicationType == VelnoRiaApplications.MeltingCurve)
				)
			{
				DNASampleContainer dnaContainer = container as DNASampleContainer;
				bValid = true;

				if (dnaContainer == null || dnaContainer.dnaSampleContents.PassiveReferenceName != this.PassiveReferenceDye.Name)
					bValid = false;

				if (bValid && dnaContainer.ContainerType == eContainerType.FICC)
				{
					if (dnaContainer.iNumberOfColumns != this.chipDefinition.sampleContainer.iNumberOfColumns
					   || dnaContainer.iNumberOfRows != this.chipDefinition.sampleContainer.iNumberOfRows)
						bValid = false;
				}

				if (bValid && dnaContainer.ContainerType == eContainerType.SBSPlate && dnaContainer.ToChipContainerMapping != null
				&& dnaContainer.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
					bValid = false;

				if (!bValid)
					throw new PlateReaderException("Invalid Sample Plate file for the Chip Run.");
			}

			if (bValid)
			{
				// The container replaces the run's sample container only after every check has
				// passed.
				this.sampleContainer = container;
				this.IsSampleContentModifiedForAnalysis = true;
				this.IsModified = true;
			}
			return bValid;
		}

		#endregion Load/Save Sample Container
	}
}
