/*
 * Resolves display names, reference chambers and replicate chambers for the chamber grid of a chip
 * run, and imports and exports the sample and detector layout of a plate as CSV blocks. Name
 * lookups fall back to generated labels when a chamber has no reagent, and the reference searches
 * compare those names across the assay and sample iterators. Reference results are cached in two
 * hashtables and chamber-to-index lookups in two lazily built arrays;
 * InitReferenceImageIndexHashTables drops the hashtables. Several searches switch an iterator to
 * chamber order and restore its previous ordering afterwards. On import, a header block creates or
 * checks the containers, and the well block then fills in samples and detectors by inlet.
 */
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Images;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using static Pelmemex.VelnoRia.Common.CSVReaderWriter;

namespace Pelmemex.VelnoRia.DataModel
{
	public partial class ChipRun : Element, IParameterStore, IDisposable
	{
		/// <summary>
		/// Returns the reagent's own name when one is assigned. Otherwise it builds a label: "A"
		/// plus the inlet index when ChamberImageIndexToInletIndex succeeds, else "C" plus the
		/// 1-based row y+1. The number has three digits when the reagent container has 100 or more
		/// wells and two digits otherwise, so inlet 7 gives "A07" on a 96-well container and row
		/// y=4 gives "C005" on a 192-well container.
		/// </summary>
		public string GetReagentName(int x, int y, string probeTypeName)
		{
			Reagent reagent = GetReagent(x, y, probeTypeName);
			string result;
			if (reagent != null)
			{
				result = reagent.Name;
			}
			else
			{
				if (ChamberImageIndexToInletIndex(x, y, (Detector)null, out int _, out int inletIndex))
				{
					if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
					{
						result = "A" + inletIndex.ToString("000");
					}
					else
					{
						result = "A" + inletIndex.ToString("00");
					}
				}
				else if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
				{
					result = "C" + (y + 1).ToString("000");
				}
				else
				{
					result = "C" + (y + 1).ToString("00");
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same fallback labels as GetReagentName, but takes the name from the reagent mix
		/// of the chamber rather than from a single probe-type reagent.
		/// </summary>
		public string GetReagentMixName(int x, int y)
		{
			ReagentMix reagentMix = GetReagentMix(x, y);
			string result;
			if (reagentMix != null)
			{
				result = reagentMix.Name;
			}
			else
			{
				if (ChamberImageIndexToInletIndex(x, y, (Detector)null, out int _, out int inletIndex))
				{
					if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
					{
						result = "A" + inletIndex.ToString("000");
					}
					else
					{
						result = "A" + inletIndex.ToString("00");
					}
				}
				else if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
				{
					result = "C" + (y + 1).ToString("000");
				}
				else
				{
					result = "C" + (y + 1).ToString("00");
				}
			}
			return result;
		}

		/// <summary>
		/// For a Reference detector, returns "All" when more than one reference exists for the
		/// probe type and some Test detector compares against "All". Otherwise it returns the
		/// reagent's CompareRefToID, and an empty string when there is no reagent or no comparison
		/// ID.
		/// </summary>
		public string GetReagentReferenceName(int x, int y, string probeTypeName)
		{
			Reagent reagent = GetReagent(x, y, probeTypeName);
			if (reagent is Detector && (reagent as Detector).detectorType == eDetectorType.Reference && GetAllReagentReferences(probeTypeName).Count > 1 && IsAllUsedInDetectorReferenceAnnotation(probeTypeName))
			{
				return "All";
			}
			if (reagent != null)
			{
				if (reagent.CompareRefToID != null)
				{
					return reagent.CompareRefToID;
				}
				return "";
			}
			return "";
		}

		/// <summary>
		/// Takes the first assay whose inlet index matches and names it by its first chamber. It
		/// returns an empty string when no assay has that inlet.
		/// </summary>
		public string GetReagentNameByInletIndex(int inlet_index, string probeTypeName)
		{
			foreach (AssayChambersIterator assaysIterator in ChipAssaysIterator)
			{
				if (assaysIterator.AssayInletIndex == inlet_index)
				{
					return GetReagentName(assaysIterator[0].X, assaysIterator[0].Y, probeTypeName);
				}
			}
			return "";
		}

		/// <summary>
		/// Clears both reference caches, so the next reference lookups rebuild their entries from
		/// the current layout.
		/// </summary>
		public void InitReferenceImageIndexHashTables()
		{
			ht_srii = null;
			ht_rrii = null;
		}

		/// <summary>
		/// Collects the chambers of the reference sample that carry the same reagent name as
		/// chamber (x,y). When allReagentImageIndex is false, only chambers in the same assay are
		/// kept. Results are cached in ht_srii under "probeType$:$reagent$:$referenceSample", and
		/// the cached value is the caller's list instance itself.
		/// </summary>
		public bool GetSampleReferenceImageIndexes(int x, int y, string probeTypeName, bool allReagentImageIndex, ref List<Point> referenceLocations)
		{
			bool result = false;
			string sampleReferenceName = GetSampleReferenceName(x, y);
			string reagentName = GetReagentName(x, y, probeTypeName);
			// A chamber that holds a Reference-type DNA sample is its own reference, so its name
			// replaces the name returned by GetSampleReferenceName.
			if (GetSample(x, y) is DNASample && (GetSample(x, y) as DNASample).SampleType == eDNASampleType.Reference)
			{
				sampleReferenceName = (GetSample(x, y) as DNASample).Name;
			}
			string key = "";
			if (sampleReferenceName != null && sampleReferenceName.Length > 0)
			{
				key = probeTypeName + "$:$" + reagentName + "$:$" + sampleReferenceName;
				if (ht_srii == null)
				{
					ht_srii = new Hashtable();
				}
				// On a cache hit the caller's list is replaced by the cached one and nothing new
				// is appended.
				if (ht_srii[key] != null)
				{
					referenceLocations = (ht_srii[key] as List<Point>);
					return true;
				}
				int assayIndexByChamberOrder = GetAssayIndexByChamberOrder(x, y);
				foreach (SampleChambersIterator referenceSampleChambersIterator in GetReferenceSampleChambersIterators(sampleReferenceName))
				{
					foreach (Point item in referenceSampleChambersIterator)
					{
						int x2 = item.X;
						int y2 = item.Y;
						// Chambers qualify only when both reagent names are non-empty and equal,
						// so chambers without a reagent name never match each other.
						if (allReagentImageIndex || GetAssayIndexByChamberOrder(x2, y2) == assayIndexByChamberOrder)
						{
							string reagentName2 = GetReagentName(x2, y2, probeTypeName);
							if (!string.IsNullOrEmpty(reagentName) && !string.IsNullOrEmpty(reagentName2) && reagentName == reagentName2)
							{
								referenceLocations.Add(item);
								result = true;
							}
						}
					}
				}
			}
			// result can only become true inside the branch that created ht_srii, so this store
			// never indexes a null table. Lookups that find nothing are not cached and are
			// recomputed each time.
			if (result)
			{
				ht_srii[key] = referenceLocations;
			}
			return result;
		}

		/// <summary>
		/// Returns the zero-based position, in chamber order, of the assay containing (x,y), or -1
		/// when no assay contains it. Found positions are memoised in assayIndexByChamberIndices. A
		/// miss leaves -1 in the array, so the next call scans again. For example, a chamber inside
		/// the third assay yields 2.
		/// </summary>
		private int GetAssayIndexByChamberOrder(int x, int y)
		{
			if (assayIndexByChamberIndices == null)
			{
				InitializeAssayIndexByChamberIndices();
			}
			int num = assayIndexByChamberIndices[x, y];
			if (num != -1)
			{
				return num;
			}
			num = 0;
			int num2 = -1;
			// The scan counts assays in chamber order, so the iterator's current ordering is saved
			// here and restored after the loop. Other callers depend on that ordering staying
			// unchanged.
			ChipIteratorOrdering ordering = ChipAssaysIterator.Ordering;
			ChipAssaysIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
			foreach (object item in ChipAssaysIterator)
			{
				foreach (Point item2 in (AssayChambersIterator)item)
				{
					if (item2.X == x && item2.Y == y)
					{
						// The inner break only leaves the chamber loop; the check below stops the
						// assay loop once a match is recorded.
						assayIndexByChamberIndices[x, y] = (num2 = num);
						break;
					}
				}
				if (num2 != -1)
				{
					break;
				}
				num++;
			}
			ChipAssaysIterator.Ordering = ordering;
			return num2;
		}

		/// <summary>
		/// Allocates the memo grid at the well dimensions and fills it with -1, the "not yet
		/// computed" marker. Dimensions are re-derived only when both counts are below 1.
		/// </summary>
		private void InitializeAssayIndexByChamberIndices()
		{
			if (numberOfXWells < 1 && numberOfYWells < 1)
			{
				SetChamberDimensions();
			}
			assayIndexByChamberIndices = new int[numberOfXWells, numberOfYWells];
			for (int i = 0; i < numberOfXWells; i++)
			{
				for (int j = 0; j < numberOfYWells; j++)
				{
					assayIndexByChamberIndices[i, j] = -1;
				}
			}
		}

		/// <summary>
		/// Takes the X and Y well counts from GetNumberOfWells, which both memo grids use as their
		/// size.
		/// </summary>
		private void SetChamberDimensions()
		{
			Tuple<int, int> numberOfWells = GetNumberOfWells();
			numberOfXWells = numberOfWells.Item1;
			numberOfYWells = numberOfWells.Item2;
		}

		/// <summary>
		/// Collects each sample iterator whose first chamber carries the given sample name, without
		/// duplicates. The first chamber stands for the whole sample group.
		/// </summary>
		private List<SampleChambersIterator> GetReferenceSampleChambersIterators(string sampleReferenceName)
		{
			List<SampleChambersIterator> list = new List<SampleChambersIterator>();
			foreach (SampleChambersIterator samplesIterator in ChipSamplesIterator)
			{
				Point point = samplesIterator[0];
				int x = point.X;
				int y = point.Y;
				string sampleName = GetSampleName(x, y);
				if (sampleReferenceName == sampleName && !list.Contains(samplesIterator))
				{
					list.Add(samplesIterator);
				}
			}
			return list;
		}

		/// <summary>
		/// Fills references with (chamber, referenceIndex) pairs for chambers that hold a reference
		/// detector and the same sample as (x,y). Only Reference detectors and Test detectors that
		/// have a CompareRefToID take part; anything else returns false. In single-reference mode
		/// every index is 0. In "All" mode each pair carries the position of its reference in
		/// GetAllReagentReferences. Results are cached in ht_rrii per probe type, sample and
		/// reference name, or with the suffix "All".
		/// </summary>
		public bool GetReagentReferenceImageIndexes(int x, int y, string probeTypeName, ref List<Tuple<Point, int>> references)
		{
			bool result = false;
			Detector detector = GetReagent(x, y, probeTypeName) as Detector;
			if (detector == null || (detector.detectorType != eDetectorType.Test && detector.detectorType != eDetectorType.Reference) || (detector.detectorType == eDetectorType.Test && string.IsNullOrEmpty(detector.CompareRefToID)))
			{
				return result;
			}
			List<string> allReagentReferences = GetAllReagentReferences(probeTypeName);
			if (allReagentReferences.Count < 1)
			{
				return result;
			}
			// "All" mode applies only when more than one reference exists and a Test detector asks
			// for "All". Within that mode it covers Test detectors set to "All" and every
			// Reference detector.
			bool flag = allReagentReferences.Count > 1 && IsAllUsedInDetectorReferenceAnnotation(probeTypeName);
			bool flag2 = false;
			if (flag)
			{
				flag2 = ((detector.detectorType == eDetectorType.Test && detector.CompareRefToID == "All") || detector.detectorType == eDetectorType.Reference);
			}
			if (!flag2)
			{
				// A Reference detector is compared against chambers of its own name. A Test
				// detector uses its CompareRefToID through GetReagentReferenceName.
				string text = GetReferenceDetectorNameForSpecialCases(x, y, probeTypeName);
				if (string.IsNullOrEmpty(text))
				{
					text = GetReagentReferenceName(x, y, probeTypeName);
				}
				string key = "";
				if (!string.IsNullOrEmpty(text))
				{
					string sampleName = GetSampleName(x, y);
					key = probeTypeName + "$:$" + sampleName + "$:$" + text;
					if (ht_rrii == null)
					{
						ht_rrii = new Hashtable();
					}
					// A cache hit swaps in the stored list and skips the chamber scan.
					if (ht_rrii[key] != null)
					{
						references = (ht_rrii[key] as List<Tuple<Point, int>>);
						return true;
					}
					foreach (AssayChambersIterator referenceAssayChambersIterator in GetReferenceAssayChambersIterators(text, probeTypeName))
					{
						foreach (Point item in referenceAssayChambersIterator)
						{
							int x2 = item.X;
							int y2 = item.Y;
							string sampleName2 = GetSampleName(x2, y2);
							if (!string.IsNullOrEmpty(sampleName) && !string.IsNullOrEmpty(sampleName2) && sampleName == sampleName2)
							{
								references.Add(new Tuple<Point, int>(item, 0));
								result = true;
							}
						}
					}
				}
				// The table is written only when result is true, and result is set only after
				// ht_rrii was created above, so key is never the empty default here.
				if (result)
				{
					ht_rrii[key] = references;
				}
			}
			else
			{
				// The key ends in "$:$All" because this result covers every reference at once
				// rather than one named reference.
				string sampleName3 = GetSampleName(x, y);
				string key2 = probeTypeName + "$:$" + sampleName3 + "$:$All";
				// num counts only non-empty reference names, so with references ["R1","R2"]
				// chambers of R1 are tagged 0 and chambers of R2 are tagged 1.
				int num = 0;
				foreach (string item2 in allReagentReferences)
				{
					if (!string.IsNullOrEmpty(item2))
					{
						if (ht_rrii == null)
						{
							ht_rrii = new Hashtable();
						}
						// The cache is checked on the first non-empty reference. A hit returns the
						// full "All" list from the earlier build.
						if (ht_rrii[key2] != null)
						{
							references = (ht_rrii[key2] as List<Tuple<Point, int>>);
							return true;
						}
						foreach (AssayChambersIterator referenceAssayChambersIterator2 in GetReferenceAssayChambersIterators(item2, probeTypeName))
						{
							foreach (Point item3 in referenceAssayChambersIterator2)
							{
								int x3 = item3.X;
								int y3 = item3.Y;
								string sampleName4 = GetSampleName(x3, y3);
								if (!string.IsNullOrEmpty(sampleName3) && !string.IsNullOrEmpty(sampleName4) && sampleName3 == sampleName4)
								{
									references.Add(new Tuple<Point, int>(item3, num));
									result = true;
								}
							}
						}
						num++;
					}
				}
				if (result)
				{
					ht_rrii[key2] = references;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the detector's own name when the chamber holds a Reference detector, and an
		/// empty string otherwise, so the caller can fall back to the comparison ID.
		/// </summary>
		private string GetReferenceDetectorNameForSpecialCases(int x, int y, string probeTypeName)
		{
			string result = string.Empty;
			Detector detector = GetReagent(x, y, probeTypeName) as Detector;
			if (detector != null && detector.detectorType == eDetectorType.Reference)
			{
				result = detector.Name;
			}
			return result;
		}

		/// <summary>
		/// Scans the reagent container row by row with 1-based well coordinates and collects
		/// distinct names of Reference detectors in first-seen order. That order defines the
		/// indices used in "All" mode. It requires each non-null reagent to be a Detector and
		/// returns an empty list when there is no container.
		/// </summary>
		public List<string> GetAllReagentReferences(string probeTypeName)
		{
			List<string> list = new List<string>();
			if (reagentContainer == null)
			{
				return list;
			}
			for (int i = 0; i < reagentContainer.iNumberOfRows; i++)
			{
				for (int j = 0; j < reagentContainer.iNumberOfColumns; j++)
				{
					if (reagentContainer.IsWellUsed(j + 1, i + 1))
					{
						Reagent reagent = reagentContainer.GetReagent(j + 1, i + 1, probeTypeName);
						if (reagent != null && (reagent as Detector).detectorType == eDetectorType.Reference)
						{
							string name = reagent.Name;
							if (!list.Contains(name))
							{
								list.Add(name);
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Reports whether any used well holds a Test detector whose CompareRefToID is "All".
		/// </summary>
		private bool IsAllUsedInDetectorReferenceAnnotation(string probeTypeName)
		{
			bool result = false;
			for (int i = 0; i < reagentContainer.iNumberOfRows; i++)
			{
				for (int j = 0; j < reagentContainer.iNumberOfColumns; j++)
				{
					if (!reagentContainer.IsWellUsed(j + 1, i + 1))
					{
						continue;
					}
					Reagent reagent = reagentContainer.GetReagent(j + 1, i + 1, probeTypeName);
					if (reagent != null && (reagent as Detector).detectorType == eDetectorType.Test && (reagent as Detector).CompareRefToID == "All")
					{
						result = true;
						// The break leaves only the column loop. The row loop keeps scanning, but
						// result stays true.
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Collects each assay iterator whose first chamber's reagent name equals the reference
		/// name, without duplicates.
		/// </summary>
		private List<AssayChambersIterator> GetReferenceAssayChambersIterators(string assayReferenceName, string probeTypeName)
		{
			List<AssayChambersIterator> list = new List<AssayChambersIterator>();
			foreach (AssayChambersIterator assaysIterator in ChipAssaysIterator)
			{
				Point point = assaysIterator[0];
				int x = point.X;
				int y = point.Y;
				string reagentName = GetReagentName(x, y, probeTypeName);
				if (assayReferenceName == reagentName && !list.Contains(assaysIterator))
				{
					list.Add(assaysIterator);
				}
			}
			return list;
		}

		/// <summary>
		/// Appends to replicateLocations every chamber that sits at the same sample position as
		/// (x,y) in some assay and has the same reagent name. The chamber itself is included
		/// because its own assay also matches. A chamber without a reagent name is treated as its
		/// own only replicate.
		/// </summary>
		public void GetRegentReplicateImageIndexes(int x, int y, string  probeTypeName, List<Point> replicateLocations)
		{
			string reagentName = GetReagentName(x, y, probeTypeName);
			if (string.IsNullOrEmpty(reagentName))
			{
				replicateLocations.Add(new Point(x, y));
				return;
			}
			// An unknown sample position would make the per-assay lookups meaningless, so the
			// method stops with an exception instead.
			int sampleIndexByChamberOrder = GetSampleIndexByChamberOrder(x, y);
			if (sampleIndexByChamberOrder == -1)
			{
				throw new Exception("Sample chamber order not found.");
			}
			foreach (AssayChambersIterator assaysIterator in ChipAssaysIterator)
			{
				// Picks the chamber holding the same sample in this assay by indexing the assay in
				// chamber order.
				Point point = GetSampleLocation(assaysIterator, sampleIndexByChamberOrder);
				int x2 = point.X;
				int y2 = point.Y;
				if (GetReagentName(x2, y2, probeTypeName) == reagentName)
				{
					replicateLocations.Add(point);
				}
			}
		}

		/// <summary>
		/// Returns the zero-based chamber-order index of the sample group containing (x,y), or -1
		/// if none does, and memoises hits in sampleIndexByChamberIndices. The sample iterator's
		/// ordering is switched to chamber order for the scan and then restored.
		/// </summary>
		private int GetSampleIndexByChamberOrder(int x, int y)
		{
			if (sampleIndexByChamberIndices == null)
			{
				InitializeSampleIndexByChamberIndices();
			}
			int num = sampleIndexByChamberIndices[x, y];
			if (num != -1)
			{
				return num;
			}
			int num2 = -1;
			ChipIteratorOrdering ordering = ChipSamplesIterator.Ordering;
			ChipSamplesIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
			num = 0;
			foreach (SampleChambersIterator samplesIterator in ChipSamplesIterator)
			{
				if (samplesIterator != null)
				{
					Point point = samplesIterator[0];
					// A group is searched in full only when its first chamber shares the column,
					// or the row with block offset applied, with (x,y). This skips groups that
					// cannot contain the chamber.
					if (IsXCoordEqual(point.X, x) || IsYCoordEqual(point.Y, y))
					{
						foreach (Point item in samplesIterator)
						{
							if (item.X == x && item.Y == y)
							{
								sampleIndexByChamberIndices[x, y] = (num2 = num);
								break;
							}
						}
						if (num2 != -1)
						{
							break;
						}
					}
				}
				// num also advances past null iterators, so indices stay aligned with positions in
				// chamber order.
				num++;
			}
			ChipSamplesIterator.Ordering = ordering;
			return num2;
		}

		private bool IsXCoordEqual(int currentX, int iteratorX)
		{
			return currentX == iteratorX;
		}

		/// <summary>
		/// Sets the Y offset between the two blocks of a chip. When there are exactly two blocks,
		/// MatrixColumn mapping is used and a block holds one chamber per sample in X, the offset
		/// equals the sample count. With more than two blocks an exception is thrown; otherwise the
		/// offset is 0.
		/// </summary>
		private void InitializeBlockYOffset()
		{
			int num = chipDefinition.CamberInformation.NumOfBlocks.X * chipDefinition.CamberInformation.NumOfBlocks.Y;
			if (num == 2 && chipDefinition.GetSampleToChamberMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn && chipDefinition.CamberInformation.NumOfChambersPerBlock.X == GetNumberOfSamples())
			{
				multipleBlockYOffset = GetNumberOfSamples();
			}
			else
			{
				if (num > 2)
				{
					throw new Exception("Sample Hashing for delta Ct:  Don't handle this case");
				}
				multipleBlockYOffset = 0;
			}
		}

		/// <summary>
		/// multipleBlockYOffset == -1 marks "not yet initialised". With an offset, a row also
		/// matches its counterpart in the other block: with offset 48, row 10 matches 10 or 58, and
		/// row 60 matches 60 or 12.
		/// </summary>
		private bool IsYCoordEqual(int iteratorY, int currentY)
		{
			if (multipleBlockYOffset == -1)
			{
				InitializeBlockYOffset();
			}
			if (multipleBlockYOffset > 0)
			{
				int num = iteratorY + multipleBlockYOffset;
				if (iteratorY >= multipleBlockYOffset)
				{
					num = iteratorY - multipleBlockYOffset;
				}
				return currentY == iteratorY || currentY == num;
			}
			return currentY == iteratorY;
		}

		private void InitializeSampleIndexByChamberIndices()
		{
			if (numberOfXWells < 1 && numberOfYWells < 1)
			{
				SetChamberDimensions();
			}
			sampleIndexByChamberIndices = new int[numberOfXWells, numberOfYWells];
			for (int i = 0; i < numberOfXWells; i++)
			{
				for (int j = 0; j < numberOfYWells; j++)
				{
					sampleIndexByChamberIndices[i, j] = -1;
				}
			}
		}

		/// <summary>
		/// Reads the chamber at sampleIndex under chamber order, then puts the iterator's previous
		/// ordering back.
		/// </summary>
		private Point GetSampleLocation(AssayChambersIterator assayChambersIterator, int sampleIndex)
		{
			ChipIteratorOrdering ordering = assayChambersIterator.Ordering;
			assayChambersIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
			Point result = assayChambersIterator[sampleIndex];
			assayChambersIterator.Ordering = ordering;
			return result;
		}

		/// <summary>
		/// Reports chambers per block as columns and rows, swapping X and Y when the camera image
		/// is rotated by 90 degrees. Both values stay 0 when the camera or the chip definition is
		/// missing.
		/// </summary>
		public void GetImageMatrixSize(out int numCols, out int numRows)
		{
			numCols = (numRows = 0);
			if (CCDCamera != null && chipDefinition != null)
			{
				if (CCDCamera.IsDirectionRotatedBy90Degrees)
				{
					numCols = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
					numRows = chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
				}
				else
				{
					numCols = chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
					numRows = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
				}
			}
		}

		/// <summary>
		/// True when any used well's reagent names a comparison reference through a non-empty
		/// CompareRefToID. ReagentContainerHasReference below tests for Reference-type detectors
		/// instead.
		/// </summary>
		public bool ReagentContainReference(string probeTypeName)
		{
			if (reagentContainer == null)
			{
				return false;
			}
			for (int i = 0; i < reagentContainer.iNumberOfRows; i++)
			{
				for (int j = 0; j < reagentContainer.iNumberOfColumns; j++)
				{
					if (reagentContainer.IsWellUsed(j + 1, i + 1))
					{
						Reagent reagent = reagentContainer.GetReagent(j + 1, i + 1, probeTypeName);
						if (reagent != null && reagent.CompareRefToID != null && reagent.CompareRefToID.Length >= 1)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when any used well holds a detector of Reference type, regardless of comparison
		/// IDs.
		/// </summary>
		public bool ReagentContainerHasReference(string probeTypeName)
		{
			if (reagentContainer == null)
			{
				return false;
			}
			for (int i = 0; i < reagentContainer.iNumberOfRows; i++)
			{
				for (int j = 0; j < reagentContainer.iNumberOfColumns; j++)
				{
					if (reagentContainer.IsWellUsed(j + 1, i + 1))
					{
						Reagent reagent = reagentContainer.GetReagent(j + 1, i + 1, probeTypeName);
						if (reagent != null && (reagent as Detector).detectorType == eDetectorType.Reference)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when any used well holds a reagent whose type name is exactly "Control".
		/// </summary>
		public bool ReagentContainControl(string probeTypeName)
		{
			if (reagentContainer == null)
			{
				return false;
			}
			for (int i = 0; i < reagentContainer.iNumberOfRows; i++)
			{
				for (int j = 0; j < reagentContainer.iNumberOfColumns; j++)
				{
					if (reagentContainer.IsWellUsed(j + 1, i + 1))
					{
						Reagent reagent = reagentContainer.GetReagent(j + 1, i + 1, probeTypeName);
						if (reagent != null && reagent.GetTypeName() == "Control")
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Defaults to "Test" when the chamber has no reagent.
		/// </summary>
		public string GetReagentTypeName(int x, int y, string probeTypeName)
		{
			Reagent reagent = GetReagent(x, y, probeTypeName);
			if (reagent != null)
			{
				return reagent.GetTypeName();
			}
			return "Test";
		}

		/// <summary>
		/// Returns the type of the first used well, in row-major order, whose reagent has the given
		/// name, and "Test" when there is no container or no match.
		/// </summary>
		public string GetReagentTypeNameFromName(string probeTypeName, string reagentName)
		{
			if (reagentContainer == null)
			{
				return "Test";
			}
			for (int i = 0; i < reagentContainer.iNumberOfRows; i++)
			{
				for (int j = 0; j < reagentContainer.iNumberOfColumns; j++)
				{
					if (reagentContainer.IsWellUsed(j + 1, i + 1))
					{
						Reagent reagent = reagentContainer.GetReagent(j + 1, i + 1, probeTypeName);
						if (reagent != null && reagent.Name == reagentName)
						{
							return reagent.GetTypeName();
						}
					}
				}
			}
			return "Test";
		}

		/// <summary>
		/// The analysis-modified flag is raised only when a container was actually removed.
		/// </summary>
		public void ClearSampleContainer()
		{
			if (sampleContainer != null)
			{
				sampleContainer = null;
				IsSampleContentModifiedForAnalysis = true;
			}
		}

		public void ClearReagentContainer()
		{
			if (reagentContainer != null)
			{
				reagentContainer = null;
				IsReagentContentModifiedForAnalysis = true;
			}
		}

		/// <summary>
		/// Builds a horizontal CSV block with one row per well of the chip definition's sample
		/// container, numbered from 1. It returns null when there is no sample container or the
		/// reagent container is not a DetectorContainer.
		/// </summary>
		private CSVReaderBlock CreateDAInletDefinition(bool exportSamples, bool exportDetectors)
		{
			CSVReaderBlock cSVReaderBlock = new CSVReaderBlock();
			if (sampleContainer == null)
			{
				return null;
			}
			ContainerBase reagentContainter = GetReagentContainter();
			DetectorContainer detectorContainer = reagentContainter as DetectorContainer;
			if (detectorContainer == null)
			{
				return null;
			}
			cSVReaderBlock.DataLayout = Layout.HORZ;
			cSVReaderBlock.NumberOfHeaders = 1;
			// Column count is one well-location column, plus three sample columns, plus two per
			// probe type (name and "<probe> Type"). Two probe types with both options give 1+3+4 =
			// 8.
			int num = 1;
			if (exportSamples)
			{
				num += 3;
			}
			if (exportDetectors)
			{
				num += detectorContainer.detectorMixContents.ProbeTypeNames.Count * 2;
			}
			cSVReaderBlock.NumberDataColumns = num;
			cSVReaderBlock.NumberDataRows = chipDefinition.sampleContainer.iNumberOfWells;
			int headerIndex = 0;
			cSVReaderBlock.SetHeaderItem(0, headerIndex++, "Well Location");
			if (exportSamples)
			{
				cSVReaderBlock.SetHeaderItem(0, headerIndex++, "Sample Name");
				cSVReaderBlock.SetHeaderItem(0, headerIndex++, "Sample Concentration");
				cSVReaderBlock.SetHeaderItem(0, headerIndex++, "Sample Type");
			}
			if (exportDetectors)
			{
				for (int i = 0; i < detectorContainer.detectorMixContents.ProbeTypeNames.Count; i++)
				{
					string text = (string)detectorContainer.detectorMixContents.ProbeTypeNames[i];
					cSVReaderBlock.SetHeaderItem(0, headerIndex++, text);
					cSVReaderBlock.SetHeaderItem(0, headerIndex++, text + " Type");
				}
			}
			// Cells are addressed by header text, so the header row written above must use exactly
			// these strings.
			for (int j = 0; j < chipDefinition.sampleContainer.iNumberOfWells; j++)
			{
				int num2 = j + 1;
				cSVReaderBlock.SetDataItem("Well Location", j, num2.ToString());
				Sample sampleByInlet = GetSampleByInlet(num2);
				ReagentMix reagentMixByInlet = GetReagentMixByInlet(num2);
				if (sampleByInlet != null && exportSamples)
				{
					cSVReaderBlock.SetDataItem("Sample Name", j, sampleByInlet.Name);
					cSVReaderBlock.SetDataItem("Sample Concentration", j, sampleByInlet.GetRelativeConcentration().ToString());
					cSVReaderBlock.SetDataItem("Sample Type", j, sampleByInlet.GetTypeName());
				}
				for (int k = 0; k < detectorContainer.detectorMixContents.ProbeTypeNames.Count; k++)
				{
					string text2 = (string)detectorContainer.detectorMixContents.ProbeTypeNames[k];
					if (reagentMixByInlet != null && exportDetectors)
					{
						Detector detector = (Detector)reagentMixByInlet.GetReagent(text2);
						if (detector != null)
						{
							cSVReaderBlock.SetDataItem(text2, j, detector.Name);
							cSVReaderBlock.SetDataItem(text2 + " Type", j, detector.detectorType.ToString());
						}
					}
				}
			}
			return cSVReaderBlock;
		}

		/// <summary>
		/// Applies one horizontal well block to the existing containers. It throws when the block
		/// or either container is missing.
		/// </summary>
		private void ProcessDAInletDefinition(CSVReaderBlock block, bool importSamples, bool importDetectors)
		{
			if (block == null)
			{
				throw new Exception("CSV block data null");
			}
			if (sampleContainer == null)
			{
				throw new Exception("Sample container is not defined");
			}
			if (reagentContainer == null)
			{
				throw new Exception("Detector container is not defined");
			}
			block.DataLayout = Layout.HORZ;
			block.NumberOfHeaders = 1;
			// num is the first column treated as a probe-type column: 1, or 4 when the three
			// sample columns are being imported.
			int num = 1;
			if (importSamples)
			{
				num += 3;
			}
			int numberDataColumns = block.NumberDataColumns;
			for (int i = 0; i < block.NumberDataRows; i++)
			{
				string value = "";
				string value2 = "";
				string value3 = "";
				string value4 = "";
				// Rows without a well location, or with one that is not an integer, are skipped.
				if (!block.GetDataItem("Well Location", i, out value))
				{
					continue;
				}
				int num2 = 0;
				try
				{
					num2 = Convert.ToInt32(value);
				}
				catch
				{
					continue;
				}
				if (importSamples)
				{
					block.GetDataItem("Sample Name", i, out value2);
					block.GetDataItem("Sample Concentration", i, out value3);
					block.GetDataItem("Sample Type", i, out value4);
					// A concentration that fails to parse is applied as 0.0 instead of aborting
					// the row.
					double relConcentration = 0.0;
					try
					{
						relConcentration = Convert.ToDouble(value3);
					}
					catch
					{
					}
					Sample sampleByInlet = GetSampleByInlet(num2);
					if (sampleByInlet != null)
					{
						sampleByInlet.Name = value2;
						sampleByInlet.SetRelativeConcentration(relConcentration);
						sampleByInlet.SetTypeByName(value4);
					}
				}
				if (!importDetectors)
				{
					continue;
				}
				// Each header from num onward is tried as a probe-type name. Only headers for
				// which the inlet's mix returns a detector are applied, and the matching "<probe>
				// Type" cell, when present, sets the detector type.
				for (int j = num; j < numberDataColumns; j++)
				{
					string value5 = "";
					if (block.GetHeaderItem(0, j, out value5))
					{
						string value6 = "";
						if (block.GetDataItem(value5, i, out value6))
						{
							ReagentMix reagentMixByInlet = GetReagentMixByInlet(num2);
							if (reagentMixByInlet != null)
							{
								Detector detector = (Detector)reagentMixByInlet.GetReagent(value5);
								if (detector != null)
								{
									detector.Name = value6;
									string value7 = "";
									if (block.GetDataItem(value5 + " Type", i, out value7))
									{
										detector.SetTypeByName(value7);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Requires exactly one vertical header block and one horizontal well block, then processes
		/// blocks in file order. The header block can create the containers, while
		/// ProcessDAInletDefinition throws when they are missing. A well block that comes before
		/// the header block therefore fails unless the containers already exist.
		/// </summary>
		public void ImportDAPlateFromCSVReader(CSVReaderWriter csvReader, bool importSamples, bool importDetectors)
		{
			if (csvReader == null)
			{
				throw new ArgumentException("Csv reader is not initialized");
			}
			string[] headersToTest = new string[5]
			{
				"File Format",
				"DA Plate Name",
				"Barcode ID",
				"Description",
				"Plate Type"
			};
			string[] headersToTest2 = new string[1]
			{
				"Well Location"
			};
			string a = "Digital Array Format V1.0";
			if (csvReader.GetBlockHeaderCount(0, Layout.VERT, headersToTest) != 1)
			{
				throw new Exception("Invalid file format");
			}
			if (csvReader.GetBlockHeaderCount(0, Layout.HORZ, headersToTest2) != 1)
			{
				throw new Exception("Invalid file format");
			}
			for (int i = 0; i < csvReader.Blocks.Length; i++)
			{
				CSVReaderBlock cSVReaderBlock = csvReader.Blocks[i];
				if (cSVReaderBlock == null)
				{
					continue;
				}
				if (cSVReaderBlock.TestBlockHeaders(0, Layout.VERT, headersToTest) == Confidence.CERTAIN)
				{
					cSVReaderBlock.DataLayout = Layout.VERT;
					cSVReaderBlock.NumberOfHeaders = 1;
					string value = string.Empty;
					if (!cSVReaderBlock.GetDataItem("File Format", 0, out value))
					{
						throw new Exception("File format field is missing");
					}
					string value2 = string.Empty;
					if (!cSVReaderBlock.GetDataItem("DA Plate Name", 0, out value2))
					{
						throw new Exception("DA Plate Name field is missing");
					}
					string value3 = string.Empty;
					if (!cSVReaderBlock.GetDataItem("Barcode ID", 0, out value3))
					{
						throw new Exception("Barcode ID field is missing");
					}
					string value4 = string.Empty;
					if (!cSVReaderBlock.GetDataItem("File Format", 0, out value4))
					{
						throw new Exception("File format field is missing");
					}
					string value5 = string.Empty;
					if (!cSVReaderBlock.GetDataItem("Plate Type", 0, out value5))
					{
						throw new Exception("Plate Type field is missing");
					}
					// The format check ignores case and accepts any value that contains the
					// expected format text.
					if (!value.ToUpper().Contains(a.ToUpper()))
					{
						throw new Exception("Incorrect file format");
					}
					eContainerType eContainerType = eContainerType.FICC;
					eContainerFormat eContainerFormat = Pelmemex.VelnoRia.DataModel.eContainerFormat.SBS384;
					// "SBS96" or "SBSPLATE" selects a 96-well SBS plate, and "SBS384" selects a
					// 384-well plate. Any other value, including "Inlets" as written by the export
					// below, selects inlet dispensing with the 384 format.
					if (value5.ToUpper() == eContainerFormat.SBS96.ToString() || value5.ToUpper() == "SBSPLATE")
					{
						eContainerType = eContainerType.SBSPlate;
						eContainerFormat = Pelmemex.VelnoRia.DataModel.eContainerFormat.SBS96;
					}
					else if (value5.ToUpper() == eContainerFormat.SBS384.ToString())
					{
						eContainerType = eContainerType.SBSPlate;
						eContainerFormat = Pelmemex.VelnoRia.DataModel.eContainerFormat.SBS384;
					}
					else
					{
						eContainerType = eContainerType.FICC;
						eContainerFormat = Pelmemex.VelnoRia.DataModel.eContainerFormat.SBS384;
					}
					// Containers are created only when missing, so an existing setup is kept and
					// must match the file.
					if (sampleContainer == null)
					{
						NewSampleContainer(eContainerType, eContainerFormat);
					}
					if (reagentContainer == null)
					{
						NewReagentContainer(eContainerType, eContainerFormat);
					}
					// A mismatch between inlet and plate dispensing is rejected. Importing into
					// the wrong setup would place samples at the wrong wells.
					if (sampleContainer.ContainerType != eContainerType)
					{
						string message = string.Empty;
						if (sampleContainer.ContainerType == eContainerType.FICC)
						{
							message = string.Format("The chip run is currently setup for Sample Inlet dispensing which does not match the dispensing type of the import file.\nTo import this file you will need to create a new SBS Plate dispensing setup.");
						}
						else
						{
							message = string.Format("The chip run is currently setup for SBS Plate dispensing which does not match the dispensing type of the import file.\nTo import this file you will need to create a new Sample Inlet dispensing setup.");
						}
						throw new Exception(message);
					}
					// For plates, the format must also match and both containers need a
					// plate-to-chip mapping before wells can be resolved.
					if (sampleContainer.ContainerType == eContainerType.SBSPlate)
					{
						if (sampleContainer.ContainerFormat != eContainerFormat)
						{
							throw new Exception($"The dispensing setup plate format {sampleContainer.ContainerFormat.ToString()} does not match the format in the import file {eContainerFormat.ToString()}.\nTo import this file you will need to create a new dispensing setup.");
						}
						if (sampleContainer.ToChipContainerMapping == null)
						{
							throw new Exception("Importing a .csv file for SBS Plate dispensing requires that a plate mapping is first selected.");
						}
						if (reagentContainer.ToChipContainerMapping == null)
						{
							throw new Exception("Importing a .csv file for SBS Plate dispensing requires that a plate mapping is first selected.");
						}
					}
					// The plate name and barcode are copied onto both containers so they stay
					// identical.
					reagentContainer.Name = (sampleContainer.Name = value2);
					reagentContainer.Barcode = (sampleContainer.Barcode = value3);
				}
				else if (cSVReaderBlock.TestBlockHeaders(0, Layout.HORZ, headersToTest2) == Confidence.CERTAIN)
				{
					ProcessDAInletDefinition(cSVReaderBlock, importSamples, importDetectors);
				}
			}
		}

		/// <summary>
		/// Reports the dose meter as disabled when the run description contains "DISABLE
		/// DOSEMETER", ignoring case.
		/// </summary>
		public bool IsDoseMeterDisabled()
		{
			if (!string.IsNullOrEmpty(Description))
			{
				return Description.ToUpper().Contains("DISABLE DOSEMETER");
			}
			return false;
		}

		/// <summary>
		/// Adds a vertical five-field header block and then the well block to the writer. It
		/// returns false only when there is no writer or no sample container. The well block is
		/// left out when CreateDAInletDefinition returns null.
		/// </summary>
		public bool ExportDAPlateToCSVWriter(CSVReaderWriter csvWriter, bool exportSamples, bool exportDetectors)
		{
			if (csvWriter == null)
			{
				return false;
			}
			if (sampleContainer == null)
			{
				return false;
			}
			string value = "Digital Array Format V1.0";
			CSVReaderBlock cSVReaderBlock = new CSVReaderBlock();
			cSVReaderBlock.DataLayout = Layout.VERT;
			cSVReaderBlock.NumberOfHeaders = 1;
			cSVReaderBlock.HeaderIndex = 0;
			cSVReaderBlock.NumberDataRows = 5;
			cSVReaderBlock.NumberDataColumns = 1;
			cSVReaderBlock.SetHeaderItem(0, 0, "File Format");
			cSVReaderBlock.SetHeaderItem(1, 0, "DA Plate Name");
			cSVReaderBlock.SetHeaderItem(2, 0, "Barcode ID");
			cSVReaderBlock.SetHeaderItem(3, 0, "Description");
			cSVReaderBlock.SetHeaderItem(4, 0, "Plate Type");
			cSVReaderBlock.SetDataItem("File Format", 0, value);
			cSVReaderBlock.SetDataItem("DA Plate Name", 0, sampleContainer.Name);
			cSVReaderBlock.SetDataItem("barcode id", 0, sampleContainer.Barcode);
			cSVReaderBlock.SetDataItem("Description", 0, sampleContainer.Description);
			// Inlet setups are written as "Inlets". On import this falls into the default branch,
			// which maps back to inlet dispensing.
			if (sampleContainer.ContainerType == eContainerType.FICC)
			{
				cSVReaderBlock.SetDataItem("Plate Type", 0, "Inlets");
			}
			else
			{
				cSVReaderBlock.SetDataItem("Plate Type", 0, sampleContainer.ContainerFormat.ToString());
			}
			csvWriter.AddBlock(cSVReaderBlock);
			CSVReaderBlock cSVReaderBlock2 = CreateDAInletDefinition(exportSamples, exportDetectors);
			if (cSVReaderBlock2 != null)
			{
				csvWriter.AddBlock(cSVReaderBlock2);
			}
			return true;
		}
	}
}
