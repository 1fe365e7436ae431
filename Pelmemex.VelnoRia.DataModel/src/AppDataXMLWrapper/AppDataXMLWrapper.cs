/*
 * Loads dye, quencher and probe definitions from the application data file and filter positions
 * from the system file into in-memory lists, lets callers edit those lists, and writes the dye,
 * quencher and probe sections back. Each Load method opens its file on its own, clears its list
 * first, and walks numbered child elements up to a count attribute. SaveXMLFile checks names, the
 * links from probes to dyes and quenchers, and the exposure limits, stopping with a message box at
 * the first problem; it then makes a .bak copy and rewrites the file. Probes hold dye and quencher
 * names as strings, and these are only resolved when saving. Each definition class writes its own
 * attributes into a GXDElement, and DefaultAutoExposure carries exposure targets with their range
 * check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper
{
	/// <summary>
	/// this file will parse the gxd file, load and save it to a system parameters
	/// </summary>
	public class AppDataXMLWrapper
	{
		/// <summary>
		/// Each list holds one element type, exposed through a typed array property; ArrayList does
		/// not enforce that type, so an object of another type would make the matching ToArray call
		/// throw.
		/// </summary>
		ArrayList emissionFilters = new ArrayList();
		ArrayList excitationFilters = new ArrayList();
		ArrayList dyes = new ArrayList();
		ArrayList quenchers = new ArrayList();
		ArrayList probes = new ArrayList();

		public AppDataXMLWrapper()
		{
		}

		public FilterParameters[] EmissionFilters
		{
			get 
			{
				// ToArray copies the list into a new array on every access, so the array cannot
				// add or remove filters, though the FilterParameters objects in it are the same
				// ones the list holds.
				return (FilterParameters[]) emissionFilters.ToArray(typeof(FilterParameters));
			}
		}

		public FilterParameters[] ExcitationFilters
		{
			get 
			{
				return (FilterParameters[]) excitationFilters.ToArray(typeof(FilterParameters));
			}
		}

		#region Dye

		/// <summary>
		/// A public struct field, so its members can be assigned in place. It stays all zeros until
		/// LoadDyeDefinitions finds a DefaultAutoExposure element, is not reset by later loads, and
		/// SaveXMLFile writes whatever it holds.
		/// </summary>
		public DefaultAutoExposure AutoExposure;

		public DyeDefinition[] Dyes
		{
			get
			{
				return (DyeDefinition[]) dyes.ToArray(typeof(DyeDefinition));
			}
		}

		public void ClearDyes()
		{
			dyes.Clear();
		}

		/// <summary>
		/// Linear search in which each loop test and each access rebuilds the Dyes array. Matching
		/// is exact and case-sensitive, unlike the case-insensitive duplicate check in SaveXMLFile,
		/// the first match wins, and null is returned when nothing matches.
		/// </summary>
		public DyeDefinition GetDyeByName(string name)
		{
			for (int i = 0; i < this.Dyes.Length; i++)
			{
				DyeDefinition dye = Dyes[i];
				if (dye.Name == name)
					return dye;
			}
			return null;
		}

		/// <summary>
		/// No check for a null entry or a repeated name here; duplicate names are only rejected
		/// later by SaveXMLFile.
		/// </summary>
		public void AddDye(DyeDefinition dye)
		{
			dyes.Add(dye);
		}

		/// <summary>
		/// ArrayList.Remove uses Equals, which DyeDefinition does not override, so only the same
		/// object instance is removed; passing an object not in the list does nothing.
		/// </summary>
		public void RemoveDye(DyeDefinition dye)
		{
			dyes.Remove(dye);
		}

		#endregion
		#region Quencher

		public QuencherDefinition[] Quenchers
		{
			get
			{
				return (QuencherDefinition[]) quenchers.ToArray(typeof(QuencherDefinition));
			}
		}

		public void ClearQuenchers()
		{
			quenchers.Clear();
		}

		/// <summary>
		/// Same search as GetDyeByName: exact, case-sensitive, first match, null when no quencher
		/// has the name.
		/// </summary>
		public QuencherDefinition GetQuencherByName(string name)
		{
			for (int i = 0; i < this.Quenchers.Length; i++)
			{
				QuencherDefinition quencher = Quenchers[i];
				if (quencher.Name == name)
					return quencher;
			}
			return null;
		}

		public void AddQuencher(QuencherDefinition quencher)
		{
			quenchers.Add(quencher);
		}

		public void RemoveQuencher(QuencherDefinition quencher)
		{
			quenchers.Remove(quencher);
		}

		#endregion
		#region Probe

		public ProbeDefinition[] Probes
		{
			get
			{
				return (ProbeDefinition[]) probes.ToArray(typeof(ProbeDefinition));
			}
		}

		public void ClearProbes()
		{
			probes.Clear();
		}

		/// <summary>
		/// A probe keeps DyeName and QuencherName as plain strings, so adding it does not check
		/// that they exist; SaveXMLFile does that check.
		/// </summary>
		public void AddProbe(ProbeDefinition probe)
		{
			probes.Add(probe);
		}

		public void RemoveProbe(ProbeDefinition probe)
		{
			probes.Remove(probe);
		}
		#endregion

		#region Load_Save

		/// <summary>
		/// Clears the probe list before reading, so if the read fails the list is left empty or
		/// holding only the probes read before the failure.
		/// </summary>
		public void LoadProbeDefinitions()
		{
			probes.Clear();
			string filename = XML_FILE_PATH.strAppDataXmlfile;

			try
			{
				GXDFile gxdFile = new GXDFile();
				// Load XML file that has probe type information
				gxdFile.ReadFile(filename);
				// Called with false, a missing element comes back as null, which is turned into an
				// exception instead of being created.
				GXDElement root = gxdFile.GetElement("AppData_XML",false);
				if (root==null)
					throw new GXDException("Invalid configuration file");

				GXDElement elem = root.GetElement("ProbeTypes",false);
				if (elem==null)
					throw new GXDException("Invalid configuration file");
				
				// The count attribute, not the number of children, decides what is read: with
				// iNumOfProbeTypes = 3 the loop asks for ProbeType1 to ProbeType3, skips a missing
				// ProbeType2, and ignores any ProbeType4.
				int value = elem.GetAttributeValueAsInt("iNumOfProbeTypes");

				// Iterate each probe type and save them to probe array list
				for(int i=0; i<value; i++)
				{
					// Define name
					string name = "ProbeType" + (i+1).ToString();

					GXDElement element = elem.GetElement(name,false);
					if (element!=null)
					{
						ProbeDefinition p = new ProbeDefinition();
						// If reading an attribute throws, filling stops there but the probe is
						// still added: fields not yet set keep the constructor defaults (name
						// "Probe", exposure 2, 15, 5, 25). For example, if reading Barcode throws,
						// Description, both names and the exposure values stay at their defaults.
						try{
							p.Name = element.GetAttributeValueAsString("Name");
							p.ReferenceID = element.GetAttributeValueAsString("ReferenceID");
							p.Barcode = element.GetAttributeValueAsString("Barcode");
							p.Description = element.GetAttributeValueAsString("Description");
							p.DyeName = element.GetAttributeValueAsString("ReporterDye");
							p.QuencherName = element.GetAttributeValueAsString("Quencher");

							p.Exposure.dTargetInitialUpperIntensity = element.GetAttributeValueAsDouble("dTargetInitialUpperIntensity");
							p.Exposure.dTargetInitialLowerIntensity = element.GetAttributeValueAsDouble("dTargetInitialLowerIntensity");
							p.Exposure.dTargetInitialDesiredIntensity = element.GetAttributeValueAsDouble("dTargetInitialDesiredIntensity");
							p.Exposure.dDefaultExposureTime = element.GetAttributeValueAsDouble("dDefaultExposureTime");

						}
						catch{}

						probes.Add(p);
					}
				}
			}
			catch
			{
				// Every failure, including the Invalid configuration file exceptions above, is
				// replaced by this one message, so callers cannot tell a missing file from a
				// missing section.
				throw new GXDException("Failed to read configuration file");
			}
		}

		/// <summary>
		/// Same shape as LoadProbeDefinitions, reading the Quenchers section with its
		/// iNumOfQuenchers count and Quencher1 to QuencherN children.
		/// </summary>
		public void LoadQuencherDefinitions()
		{
			quenchers.Clear();
			string filename = XML_FILE_PATH.strAppDataXmlfile;

			try
			{
				GXDFile gxdFile = new GXDFile();
				// Load XML file that has quencher type information
				gxdFile.ReadFile(filename);

				GXDElement root = gxdFile.GetElement("AppData_XML",false);
				if (root==null)
					throw new GXDException("Invalid configuration file");

				GXDElement elem = root.GetElement("Quenchers",false);
				if (elem==null)
					throw new GXDException("Invalid configuration file");
				
				int value = elem.GetAttributeValueAsInt("iNumOfQuenchers");

				// Iterate each quencher type and save them to quencher array list
				for(int i=0; i<value; i++)
				{
					// Define name
					string name = "Quencher" + (i+1).ToString();

					GXDElement element = elem.GetElement(name,false);
					if (element!=null)
					{
						QuencherDefinition q = new QuencherDefinition();
						try{
							q.Name = element.GetAttributeValueAsString("Name");
							q.ReferenceID = element.GetAttributeValueAsString("ReferenceID");
							q.Barcode = element.GetAttributeValueAsString("Barcode");
							q.Description = element.GetAttributeValueAsString("Description");

							// bEmissionType is read before the numeric values; if it throws, none
							// of the wavelengths are read and they keep their default of -1. The
							// file's EmissionFilterBandwidth and ExcitationFilterBandwidth
							// attributes fill the ...WaveBandwidth properties.
							q.EmissionType = element.GetAttributeValueAsBool("bEmissionType");
							q.EmissionWaveLength = element.GetAttributeValueAsDouble("EmissionWaveLength");
							q.ExcitationWaveLength = element.GetAttributeValueAsDouble("ExcitationWaveLength");
							q.EmissionFilterWaveBandwidth = element.GetAttributeValueAsDouble("EmissionFilterBandwidth");
							q.EmissionFilterWaveLength = element.GetAttributeValueAsDouble("EmissionFilterWaveLength");
							q.ExcitationFilterWaveBandwidth = element.GetAttributeValueAsDouble("ExcitationFilterBandwidth");
							q.ExcitationFilterWaveLength = element.GetAttributeValueAsDouble("ExcitationFilterWaveLength");
						}
						catch{}

						quenchers.Add(q);
					}
				}
			}
			catch
			{
				throw new GXDException("Failed to read configuration file");
			}
		}

		public void LoadDyeDefinitions()
		{
			dyes.Clear();
			string filename = XML_FILE_PATH.strAppDataXmlfile;

			try
			{
				GXDFile gxdFile = new GXDFile();
				// Load XML file that has dye type information
				gxdFile.ReadFile(filename);
				GXDElement root = gxdFile.GetElement("AppData_XML",false);
				if (root==null)
					throw new GXDException("Invalid configuration file");

				GXDElement elem = root.GetElement("Dyes",false);
				if (elem==null)
					throw new GXDException("Invalid configuration file");

				// DefaultAutoExposure is optional. When it is absent, AutoExposure keeps what it
				// already held: zeros on a new wrapper, or the values from an earlier load.
				GXDElement elem1 = elem.GetElement("DefaultAutoExposure",false);
				if (elem1!=null)
				{
					// If one attribute throws, the values already assigned stay and the rest keep
					// their previous contents.
					try
						{
							this.AutoExposure.dTargetInitialUpperIntensity = elem1.GetAttributeValueAsDouble("dTargetInitialUpperIntensity");
							this.AutoExposure.dTargetInitialLowerIntensity = elem1.GetAttributeValueAsDouble("dTargetInitialLowerIntensity");
							this.AutoExposure.dTargetInitialDesiredIntensity = elem1.GetAttributeValueAsDouble("dTargetInitialDesiredIntensity");
							// The file's dPassiveReferenceDefaultExposureTime fills
							// dDefaultExposureTime, and SaveXMLFile writes it back under the same
							// attribute name, so the value survives a save and reload.
							this.AutoExposure.dDefaultExposureTime = elem1.GetAttributeValueAsDouble("dPassiveReferenceDefaultExposureTime");
						}
					catch
					{
					}

				}

			
				// As with probes, iNumOfDyes decides how many DyeN children are looked for, and
				// missing ones are skipped.
				int value = elem.GetAttributeValueAsInt("iNumOfDyes");

				// Iterate each dye type and save them to dye array list
				for(int i=0; i<value; i++)
				{
					// Define name
					string name = "Dye" + (i+1).ToString();

					GXDElement element = elem.GetElement(name,false);
					if (element!=null)
					{
						DyeDefinition q = new DyeDefinition();
						try{
							
							q.Name = element.GetAttributeValueAsString("Name");
							q.ReferenceID = element.GetAttributeValueAsString("ReferenceID");
							q.Barcode = element.GetAttributeValueAsString("Barcode");
							q.Description = element.GetAttributeValueAsString("Description");
							// Read before the filter values. SaveXMLFile later rejects any probe
							// whose reporter dye has this flag set.
							q.CanBeUsedAsPassiveReference = element.GetAttributeValueAsBool("bCanBeUsedAsPassiveReference");

							// Optional Information START
							q.EmissionWaveLength = element.GetAttributeValueAsDouble("EmissionWaveLength");
							q.ExcitationWaveLength = element.GetAttributeValueAsDouble("ExcitationWaveLength");
							q.EmissionFilterWaveBandwidth = element.GetAttributeValueAsDouble("EmissionFilterBandwidth");
							q.EmissionFilterWaveLength = element.GetAttributeValueAsDouble("EmissionFilterWaveLength");
							q.ExcitationFilterWaveBandwidth = element.GetAttributeValueAsDouble("ExcitationFilterBandwidth");
							q.ExcitationFilterWaveLength = element.GetAttributeValueAsDouble("ExcitationFilterWaveLength");
							// Only GXDException is caught here, so a missing ratio leaves the
							// default of 1 and keeps everything read above. Any other exception
							// reaches the outer empty catch, and the dye is still added.
							try
							{
								q.ExposureRatio60To20 = element.GetAttributeValueAsDouble("ExposureRatio60To20");
							}
							catch(GXDException)
							{
								// do nothing
							}
							// Optional Information END

						}
						catch{}

						dyes.Add(q);
					}
				}
			}
			catch
			{
				throw new GXDException("Failed to read configuration file");
			}
		}

		/// <summary>
		/// Filters come from the system file under SysConfig_XML/Instruments. There is no try
		/// around each filter, so any attribute that fails aborts the whole load through the outer
		/// catch. Emission filters are read first, so a failure there leaves the excitation list
		/// empty.
		/// </summary>
		public void LoadFilterDefinitions()
		{
			emissionFilters.Clear();
			excitationFilters.Clear();
			string filename = XML_FILE_PATH.strSystemXmlFile;

			try
			{
				GXDFile gxdFile = new GXDFile();
				// Load SYS XML file that has filter information
				gxdFile.ReadFile(filename);
				GXDElement root = gxdFile.GetElement("SysConfig_XML",false);
				if (root==null)
					throw new GXDException("Invalid configuration file");

				GXDElement elem = root.GetElement("Instruments",false);
				if (elem==null)
					throw new GXDException("Invalid configuration file");
				GXDElement emElem = elem.GetElement("Emission_Filter",false);
				if (emElem==null)
					throw new GXDException("Invalid configuration file");
				// iNumberOfPositions gives the number of EM_FilterN children to look for; for
				// example, 4 means EM_Filter1 to EM_Filter4, with missing ones skipped.
				int value = emElem.GetAttributeValueAsInt("iNumberOfPositions");
				for(int i=0; i<value; i++)
				{
					// Define name
					string name = "EM_Filter" + (i+1).ToString();

					GXDElement element = emElem.GetElement(name,false);
					if (element!=null)
					{
						Pelmemex.VelnoRia.Common.FilterTypeParameters q = new Pelmemex.VelnoRia.Common.FilterTypeParameters();
						q.Name = element.GetAttributeValueAsString("Name");
						q.Alias = element.GetAttributeValueAsString("Alias");
						q.Position = element.GetAttributeValueAsInt("Position");
						q.Wavelength = element.GetAttributeValueAsDouble("Wavelength");
						q.Bandwidth = element.GetAttributeValueAsDouble("Bandwidth");
						q.Attenuation = element.GetAttributeValueAsDouble("Attenuation");
						q.UserSelectable = element.GetAttributeValueAsBool("UserSelectable");

						// Each set of filter values is wrapped in a FilterParameters, whose text
						// form is the filter's Name.
						emissionFilters.Add(new FilterParameters(q));
					}
				}
				GXDElement exElem = elem.GetElement("Excitation_Filter",false);
				if (exElem==null)
					throw new GXDException("Invalid configuration file");
				// The same variable is reused for the excitation count, which is read from the
				// Excitation_Filter element's own iNumberOfPositions.
				value = exElem.GetAttributeValueAsInt("iNumberOfPositions");
				for(int i=0; i<value; i++)
				{
					// Define name
					string name = "EX_Filter" + (i+1).ToString();

					GXDElement element = exElem.GetElement(name,false);
					if (element!=null)
					{
						Pelmemex.VelnoRia.Common.FilterTypeParameters q = new Pelmemex.VelnoRia.Common.FilterTypeParameters();
						q.Name = element.GetAttributeValueAsString("Name");
						q.Alias = element.GetAttributeValueAsString("Alias");
						q.Position = element.GetAttributeValueAsInt("Position");
						q.Wavelength = element.GetAttributeValueAsDouble("Wavelength");
						q.Bandwidth = element.GetAttributeValueAsDouble("Bandwidth");
						q.Attenuation = element.GetAttributeValueAsDouble("Attenuation");
						q.UserSelectable = element.GetAttributeValueAsBool("UserSelectable");

						excitationFilters.Add(new FilterParameters(q));
					}
				}
			}
			catch
			{
				throw new GXDException("Failed to read configuration file");
			}
		}

		/// <summary>
		/// Copies the application data file to the same path with .bak appended, overwriting any
		/// earlier backup. Any failure, such as a missing source file on a first save, returns
		/// false instead of throwing.
		/// </summary>
		bool CreateBackupXMLFile()
		{
			string filename = XML_FILE_PATH.strAppDataXmlfile;

			// Create backup file
			try
			{
				string fn = filename + ".bak";
				File.Copy(filename, fn, true);
			}
			catch
			{
				return false;
			}
		
			return true;
		}

		/// <summary>
		/// Runs in three stages: validation, then a backup, then the write. The first failed check
		/// shows a message and returns false before anything is written. The existing file is read
		/// first, so only the Info, Dyes, Quenchers and ProbeTypes sections are changed and other
		/// elements are kept.
		/// </summary>
		public bool SaveXMLFile()
		{
			string filename = XML_FILE_PATH.strAppDataXmlfile;

			// Data validation and verification
			// Dye need not be null
			// Dye need to have a valid name
			if (this.Dyes!=null)
			{
				// For each dye, the blank-name test comes first, then a comparison against every
				// other dye that ignores case, so "DyeA" and "dyea" count as duplicates. The same
				// pair is met again as (j, i), but the first match returns.
				for(int i=0; i<this.Dyes.Length; i++)
				{
					if (string.IsNullOrEmpty(this.Dyes[i].Name))
					{
						MessageBox.Show("Dye can not have a blank name.", "Error");
                        return false;
					}
					// dye can not have the same name
					for(int j=0; j<this.Dyes.Length; j++)
					{
						if (i!=j&&string.Compare(this.Dyes[i].Name, this.Dyes[j].Name, true)==0)
						{
							MessageBox.Show("Duplicated dye names are not allowed.", "Error");
							return false;
						}
					}
				}
			}

			// quencher need not be null
			// quencher need to have a valid name
			if (this.Quenchers!=null)
			{
				// The same blank-name and case-insensitive duplicate checks as for dyes.
				for(int i=0; i<this.Quenchers.Length; i++)
				{
					if (string.IsNullOrEmpty(this.Quenchers[i].Name))
					{
                        MessageBox.Show("Quencher can not have a blank name.", "Error");
                        return false;
                  }
					// quencher can not have the same name
					for(int j=0; j<this.Quenchers.Length; j++)
					{
						if (i!=j&&string.Compare(this.Quenchers[i].Name, this.Quenchers[j].Name, true)==0)
						{
							MessageBox.Show("Duplicated quencher names are not allowed.", "Error");
							return false;
						}
					}
				}
			}

			// probe need to have a unique name
			// probe reporter dye can not be null
			// probe quencher can not be null
			if (this.Probes!=null)
			{
				for(int i=0; i<this.Probes.Length; i++)
				{
					// The reporter dye is looked up by exact, case-sensitive name, so a DyeName
					// that differs from a dye only in case also fails here and shows the blank
					// reporter dye message.
					DyeDefinition dye = GetDyeByName(Probes[i].DyeName);
					if (dye==null)
					{
						MessageBox.Show("Probe Type " + Probes[i].Name + " can not have a blank reporter dye.", "Error");
						return false;
					}
					// only non-passive reference dye can be used as a reporter for the probe
					if (dye.CanBeUsedAsPassiveReference==true)
					{
						MessageBox.Show("Probe Type " + Probes[i].Name + " can not use a passive reference dye as a reporter dye.", "Error");
						return false;
					}
					if (GetQuencherByName(Probes[i].QuencherName)==null)
					{
						MessageBox.Show("Probe Type " + Probes[i].Name + " can not have a blank quencher.", "Error");
						return false;
					}
					// This check comes after the dye and quencher lookups, so a probe with a blank
					// name and an unknown dye gets the dye message first.
					if (string.IsNullOrEmpty(Probes[i].Name))
					{
						MessageBox.Show("Probe Type can not have a blank name.", "Error");
						return false;
					}
					// For example, the constructor defaults (time 2, lower 5, desired 15, upper
					// 25) pass, while desired 25 with upper 25 fails.
					if (Probes[i].Exposure.IsValid()==false)
					{
						MessageBox.Show("Exposure settings of Probe Type " + Probes[i].Name + " are invalid.", "Error");
						return false;
					}
					// probe can not have the same name
					for(int j=0; j<this.Probes.Length; j++)
					{
						if (i!=j&&string.Compare(this.Probes[i].Name, this.Probes[j].Name, true)==0)
						{
							MessageBox.Show("Duplicated probe type names are not allowed.", "Error");
							return false;
						}
					}
				}
			}

			// Create backup file
			if (!CreateBackupXMLFile())
			{
				// If the backup fails, the user chooses: Yes goes on to save with no backup, No
				// returns false and leaves the file untouched.
				if (System.Windows.Forms.MessageBox.Show("Failed to create backup file.  Do you wish to continue?", "Error", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Stop)==System.Windows.Forms.DialogResult.No)
				{
					return false;
				}
			}
		
			// Save file
			try
			{
				GXDFile gxdFile = new GXDFile();

				// If there is a file, then just read it
				try
				{
					// A missing or unreadable file is ignored, so the document starts empty and
					// every element below is created from scratch.
					gxdFile.ReadFile(filename);
				}
				catch
				{
				}

				// Create element
				GXDElement root = gxdFile.GetElement("AppData_XML", true);
				// Called with true, the element is fetched or created; a null result becomes an
				// exception, which the outer catch reports as a failed save.
				if (root==null)
					throw new GXDException("Failed to create element");

				// Create file information
				GXDElement elem = root.GetElement("Info", true);
				if (elem==null)
					throw new GXDException("Failed to create element");
				elem.SetAttribute("Company", "Example Labs Ltd", true);
				elem.SetAttribute("Doc_Name", Path.GetFileName(filename), true);
				elem.SetAttribute("Purpose", "Application Data Parameters", true);
				// Created_Date and Created_By are written only when the file has no Created_Date
				// yet, so they keep their first values across saves, while the Modified fields are
				// overwritten every time.
				if (elem.GetAttribute("Created_Date",false)==null)
				{
					elem.SetAttribute("Created_Date", System.DateTime.Now.ToString(), true);
					elem.SetAttribute("Created_By", "Editor", true);
				}
				// Modified information should always be up-to-date
				elem.SetAttribute("Modified_Date", System.DateTime.Now.ToString(), true);
				elem.SetAttribute("Modified_By", "Editor", true);

				elem.SetAttribute("File_Type", "DynamicArray_AppData", true);
				elem.SetAttribute("Version", "1.0", true);
				elem.SetAttribute("Comment", "Start from Dye, Quencher and Probe Type", true);

				// Save Dye Structure
				root.RemoveElement("Dyes");
				// Removing the old Dyes section first means it is rebuilt only from the current
				// list. For example, if the file held Dye1 to Dye5 and the list now has 3 dyes,
				// the saved section contains Dye1 to Dye3 with iNumOfDyes 3.
				GXDElement dyeelem = root.GetElement("Dyes", true);
				if (dyeelem==null)
					throw new GXDException("Failed to create element");
				GXDElement autoexposurematrix = dyeelem.GetElement("DefaultAutoExposure", true);
				if (autoexposurematrix==null)
					throw new GXDException("Failed to create element");
				// The auto exposure values are written under the same attribute names that
				// LoadDyeDefinitions reads.
				autoexposurematrix.SetAttribute("dPassiveReferenceDefaultExposureTime", this.AutoExposure.dDefaultExposureTime.ToString(),true);
				autoexposurematrix.SetAttribute("dTargetInitialUpperIntensity", this.AutoExposure.dTargetInitialUpperIntensity.ToString(),true);
				autoexposurematrix.SetAttribute("dTargetInitialDesiredIntensity", this.AutoExposure.dTargetInitialDesiredIntensity.ToString(),true);
				autoexposurematrix.SetAttribute("dTargetInitialLowerIntensity", this.AutoExposure.dTargetInitialLowerIntensity.ToString(),true);

				// dyes.Count and Dyes.Length agree here, so the stored count matches the DyeN
				// children written below, which is what the load loop relies on.
				dyeelem.SetAttribute("iNumOfDyes", dyes.Count.ToString(), true);
				for(int i=0; i<Dyes.Length; i++)
				{
					string name = "Dye"+(i+1).ToString();
					// Numbering restarts at 1 in list order, so a dye removed in the middle shifts
					// the numbers of those after it.
					GXDElement element = dyeelem.GetElement(name, true);
					// Overwrite
					Dyes[i].WriteToGXDElement(element);
				}
				// Save quencher structure
				root.RemoveElement("Quenchers");
				// Rebuilt the same way as the dye section, with iNumOfQuenchers and Quencher1 to
				// QuencherN.
				GXDElement quencherelem = root.GetElement("Quenchers", true);
				if (quencherelem==null)
					throw new GXDException("Failed to create element");
				quencherelem.SetAttribute("iNumOfQuenchers", quenchers.Count.ToString(), true);
				for(int i=0; i<Quenchers.Length; i++)
				{
					string name = "Quencher"+(i+1).ToString();
					GXDElement element = quencherelem.GetElement(name, true);
					// Overwrite
					Quenchers[i].WriteToGXDElement(element);
				}

				// Save Probe Structure
				root.RemoveElement("ProbeTypes");
				// Rebuilt the same way, with iNumOfProbeTypes and ProbeType1 to ProbeTypeN, which
				// LoadProbeDefinitions reads back.
				GXDElement probeelem = root.GetElement("ProbeTypes", true);
				if (probeelem==null)
					throw new GXDException("Failed to create element");
				probeelem.SetAttribute("iNumOfProbeTypes", probes.Count.ToString(), true);
				for(int i=0; i<Probes.Length; i++)
				{
					string name = "ProbeType"+(i+1).ToString();
					GXDElement element = probeelem.GetElement(name, true);
					Probes[i].WriteToGXDElement(element);
				}
				// Save File
				gxdFile.WriteFile(filename);

			}
			catch
			{
				// Any exception while building or writing, including a WriteToGXDElement null
				// check, shows one message and returns false; a backup made above stays in place.
				MessageBox.Show("Error : Failed to save file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}

			return true;
		}
		#endregion

	}
		
	/// <summary>
	/// Filter Parameters
	/// </summary>
	public class FilterParameters
	{
		/// <summary>
		/// Holds the filter values read by LoadFilterDefinitions; the reference is set once in the
		/// constructor and exposed read-only.
		/// </summary>
		Pelmemex.VelnoRia.Common.FilterTypeParameters filter;

		public Pelmemex.VelnoRia.Common.FilterTypeParameters Filter
		{
			get
			{
				return filter;
			}
		}

		public FilterParameters(Pelmemex.VelnoRia.Common.FilterTypeParameters filter)
		{
			this.filter = filter;
		}

		/// <summary>
		/// Returning the filter's Name means any code that formats this object as text shows that
		/// name.
		/// </summary>
		public override string ToString()
		{
			return filter.Name;
		}
	}

	/// <summary>
	/// Probe Type Definition
	/// </summary>
	public class ProbeDefinition
	{
		#region Property
		/// <summary>
		/// Defaults used when a probe is created empty or when loading stops before these fields
		/// are read.
		/// </summary>
		string name = "Probe";
		string description = "";
		string referenceID = "";
		string barcode = "";
		/// <summary>
		/// Dye
		/// </summary>
		public string DyeName = "";
		/// <summary>
		/// Quencher
		/// </summary>
		public string QuencherName = "";
		/// <summary>
		/// Auto Exposure settings
		/// </summary>
		public DefaultAutoExposure Exposure;

		#endregion

		#region Construction
		/// <summary>
		/// Constructor of class
		/// </summary>
		public ProbeDefinition()
		{
			// These defaults pass DefaultAutoExposure.IsValid: the time 2 is above 0, each
			// intensity lies in 1 to 99, and 15 lies strictly between 5 and 25.
			Exposure.dDefaultExposureTime				= 2;
			Exposure.dTargetInitialDesiredIntensity		= 15;
			Exposure.dTargetInitialLowerIntensity		= 5;
			Exposure.dTargetInitialUpperIntensity		= 25;
		}
		/// <summary>
		/// Constructor of class
		/// </summary>
		public ProbeDefinition(ProbeType probeType)
		{
			// Copies the plain fields and takes only the Name of the ProbeType's reporter dye and
			// quencher, matching how probes refer to them by name.
			this.Name					= probeType.Name;
			this.ReferenceID			= probeType.ReferenceID;
			this.Description			= probeType.Description;
			this.Barcode				= probeType.Barcode;
			this.DyeName				= probeType.ReporterDye.Name;
			this.QuencherName			= probeType.quencher.Name;

			Exposure.dDefaultExposureTime					= probeType.dDefaultExposureTime ;
			Exposure.dTargetInitialUpperIntensity			= probeType.dTargetInitialUpperIntensity;
			Exposure.dTargetInitialDesiredIntensity			= probeType.dTargetInitialDesiredIntensity;
			Exposure.dTargetInitialLowerIntensity			= probeType.dTargetInitialLowerIntensity;
		}
		#endregion

		public override string ToString()
		{
			return Name;
		}

		#region Write_To_File_Methods

		/// <summary>
		/// Not virtual. It writes the same attribute names that LoadProbeDefinitions reads, so a
		/// saved probe reloads with the same fields, and it throws GXDException when given no
		/// element.
		/// </summary>
		public void WriteToGXDElement(GXDElement elem)
		{
			if (elem==null)
				throw new GXDException("Failed to create element");
			elem.SetAttribute("Name", this.Name, true);
			elem.SetAttribute("ReferenceID", this.ReferenceID, true);
			elem.SetAttribute("Description", this.Description, true);
			elem.SetAttribute("Barcode", this.Barcode, true);
			elem.SetAttribute("ReporterDye", this.DyeName, true);
			elem.SetAttribute("Quencher", this.QuencherName, true);

			elem.SetAttribute("dDefaultExposureTime", this.Exposure.dDefaultExposureTime.ToString(), true);
			elem.SetAttribute("dTargetInitialUpperIntensity", this.Exposure.dTargetInitialUpperIntensity.ToString(), true);
			elem.SetAttribute("dTargetInitialDesiredIntensity", this.Exposure.dTargetInitialDesiredIntensity.ToString(), true);
			elem.SetAttribute("dTargetInitialLowerIntensity", this.Exposure.dTargetInitialLowerIntensity.ToString(), true);

			elem.AddComment(new Comment("The Target intensity is defined as a percentage of the camera dynamic range.  The upper and lower target intensity is used to determine the exposure time"));
			elem.AddComment(new Comment("For example, if the camera is 16 bit, Target intensity 50 means 65536/2."));
		}

		#endregion

		#region Get_Set_Methods

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public string ReferenceID
		{
			get { return referenceID; }
			set { referenceID = value; }
		}

		public string Barcode
		{
			get { return barcode; }
			set { barcode = value; }
		}

		#endregion
	}

	/// <summary>
	///  Quencher Definition
	/// </summary>
	public class QuencherDefinition : DyeDefinition
	{
		#region Properties
		/// <summary>
		/// QuencherDefinition inherits every dye field and adds only this emission flag.
		/// </summary>
		bool bEmissionType;
		#endregion

		public QuencherDefinition()
		{

		}

		/// <summary>
		/// Copies the wavelength and filter values from a Quencher; the passive-reference flag and
		/// exposure ratio keep their dye defaults of false and 1.
		/// </summary>
		public QuencherDefinition(Quencher quencher)
		{
			this.Name = quencher.Name;
			this.ReferenceID = quencher.ReferenceID;
			this.Description = quencher.Description;
			this.Barcode = quencher.Barcode;
			this.EmissionWaveLength = quencher.dEmissionWaveLength;
			this.ExcitationWaveLength = quencher.dExcitationWaveLength;
			this.EmissionFilterWaveLength = quencher.dEmissionFilterWaveLength;
			this.EmissionFilterWaveBandwidth = quencher.dEmissionFilterWaveBandwidth;
			this.ExcitationFilterWaveLength = quencher.dExcitationFilterWaveLength;
			this.ExcitationFilterWaveBandwidth = quencher.dExcitationFilterWaveBandwidth;
			this.EmissionType = quencher.bEmissionType;
		}
		/// <summary>
		/// Write quencher parameters to element
		/// </summary>
		/// <param name="elem"></param>
		public override void WriteToGXDElement(GXDElement elem)
		{
			// Writes bEmissionType but not bCanBeUsedAsPassiveReference or ExposureRatio60To20,
			// and LoadQuencherDefinitions reads neither, so those inherited values stay at false
			// and 1 across a save and reload.
			if (elem==null)
				throw new GXDException("Failed to create element");
			elem.SetAttribute("Name", this.Name, true);
			elem.SetAttribute("ReferenceID", this.ReferenceID, true);
			elem.SetAttribute("Description", this.Description, true);
			elem.SetAttribute("Barcode", this.Barcode, true);
			elem.SetAttribute("bEmissionType", this.EmissionType.ToString(), true);
			elem.SetAttribute("EmissionWaveLength", this.EmissionWaveLength.ToString(), true);
			elem.SetAttribute("ExcitationWaveLength", this.ExcitationWaveLength.ToString(), true);
			elem.SetAttribute("EmissionFilterWaveLength", this.EmissionFilterWaveLength.ToString(), true);
			elem.SetAttribute("EmissionFilterBandwidth", this.EmissionFilterWaveBandwidth.ToString(), true);
			elem.SetAttribute("ExcitationFilterWaveLength", this.ExcitationFilterWaveLength.ToString(), true);
			elem.SetAttribute("ExcitationFilterBandwidth", this.ExcitationFilterWaveBandwidth.ToString(), true);
			elem.AddComment(new Comment("The filter information is needed is bEmissionType is true.  Need to be filled for the immediate future"));

		}

		#region Get_Set_Methods

		public bool EmissionType
		{
			get { return bEmissionType; }
			set { bEmissionType = value; }
		}
		#endregion

	}


	/// <summary>
	/// Dye Definition
	/// </summary>
	public class DyeDefinition
	{

		#region Properties
		/// <summary>
		/// Wavelength and filter fields start at -1 and are written out as -1 when never set; the
		/// exposure ratio starts at 1, the value kept when the file has no ExposureRatio60To20.
		/// </summary>
		bool bCanBeUsedAsPassiveReference;
		string name = "Dye";
		string description = "";
		string referenceID = "";
		string barcode = "";
		double dEmissionWaveLength = -1;
		double dExcitationWaveLength = -1;
		double dEmissionFilterWaveLength = -1;
		double dEmissionFilterWaveBandwidth = -1;
		double dExposureRatio60To20 = 1;
		double dExcitationFilterWaveLength = -1;
		double dExcitationFilterWaveBandwidth = -1;
		#endregion

		public DyeDefinition()
		{
		}

		/// <summary>
		/// Copies every field from a Dye, including the passive-reference flag and the 60-to-20
		/// exposure ratio.
		/// </summary>
		public DyeDefinition(Dye dye)
		{
			this.Name = dye.Name;
			this.ReferenceID = dye.ReferenceID;
			this.Description = dye.Description;
			this.Barcode = dye.Barcode;
			this.EmissionWaveLength = dye.dEmissionWaveLength;
			this.ExcitationWaveLength = dye.dExcitationWaveLength;
			this.EmissionFilterWaveLength = dye.dEmissionFilterWaveLength;
			this.EmissionFilterWaveBandwidth = dye.dEmissionFilterWaveBandwidth;
			this.ExcitationFilterWaveLength = dye.dExcitationFilterWaveLength;
			this.ExcitationFilterWaveBandwidth = dye.dExcitationFilterWaveBandwidth;
			this.CanBeUsedAsPassiveReference = dye.bCanBeUsedAsPassiveReference;
			this.ExposureRatio60To20 = dye.d60To20ExposureRatio;
		}

		public override string ToString()
		{
			return Name;
		}

		#region Write_To_File_Methods

		/// <summary>
		/// Virtual, so a QuencherDefinition placed in the dye list through AddDye is written in the
		/// quencher format, without the passive-reference flag and exposure ratio.
		/// </summary>
		public virtual void WriteToGXDElement(GXDElement elem)
		{
			if (elem==null)
				throw new GXDException("Failed to create element");
			// Reads the backing fields directly, which hold the same values the properties return.
			elem.SetAttribute("Name", this.name, true);
			elem.SetAttribute("ReferenceID", this.referenceID, true);
			elem.SetAttribute("Description", this.description, true);
			elem.SetAttribute("Barcode",	this.barcode, true);

			elem.SetAttribute("EmissionWaveLength", this.EmissionWaveLength.ToString(), true);
			elem.SetAttribute("ExcitationWaveLength", this.ExcitationWaveLength.ToString(), true);
			elem.SetAttribute("EmissionFilterWaveLength", this.EmissionFilterWaveLength.ToString(), true);
			elem.SetAttribute("EmissionFilterBandwidth", this.EmissionFilterWaveBandwidth.ToString(), true);
			elem.SetAttribute("ExcitationFilterWaveLength", this.ExcitationFilterWaveLength.ToString(), true);
			elem.SetAttribute("ExcitationFilterBandwidth", this.ExcitationFilterWaveBandwidth.ToString(), true);
			elem.SetAttribute("bCanBeUsedAsPassiveReference",	this.CanBeUsedAsPassiveReference.ToString(), true);
			elem.SetAttribute("ExposureRatio60To20", this.ExposureRatio60To20.ToString(), true);

			elem.AddComment(new Comment("Filter Information is optional, -1: indicates Filter is selected by Application algorithm"));

		}

		#endregion
		#region Get_Set_Methods

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public string ReferenceID
		{
			get { return referenceID; }
			set { referenceID = value; }
		}

		public string Barcode
		{
			get { return barcode; }
			set { barcode = value; }
		}

		public double EmissionWaveLength
		{
			get { return dEmissionWaveLength; }
			set { dEmissionWaveLength = value; }
		}

		public double ExcitationWaveLength
		{
			get { return dExcitationWaveLength; }
			set { dExcitationWaveLength = value; }
		}

		public bool CanBeUsedAsPassiveReference
		{
			get { return bCanBeUsedAsPassiveReference; }
			set { bCanBeUsedAsPassiveReference = value; }
		}

		public double EmissionFilterWaveLength
		{
			get { return dEmissionFilterWaveLength; }
			set { dEmissionFilterWaveLength = value; }
		}

		public double EmissionFilterWaveBandwidth
		{
			get { return dEmissionFilterWaveBandwidth; }
			set { dEmissionFilterWaveBandwidth = value; }
		}

		public double ExposureRatio60To20
		{
			get { return dExposureRatio60To20; }
			set { dExposureRatio60To20 = value; }
		}

		public double ExcitationFilterWaveLength
		{
			get { return dExcitationFilterWaveLength; }
			set { dExcitationFilterWaveLength = value; }
		}

		public double ExcitationFilterWaveBandwidth
		{
			get { return dExcitationFilterWaveBandwidth; }
			set { dExcitationFilterWaveBandwidth = value; }
		}

		#endregion

	}

	/// <summary>
	/// Default Auto Exposure
	/// </summary>
	public struct DefaultAutoExposure
	{
		public double dDefaultExposureTime;		
		public double dTargetInitialUpperIntensity;		
		public double dTargetInitialDesiredIntensity;		
		public double dTargetInitialLowerIntensity;		

		/// <summary>
		/// Returns true only when the exposure time is above zero, both the upper and lower targets
		/// lie between 1 and 99 inclusive, and desired lies strictly between lower and upper.
		/// </summary>
		public bool IsValid()
		{
			if (dDefaultExposureTime<=0)
				return false;
			if (dTargetInitialUpperIntensity<1 || dTargetInitialUpperIntensity>99)
				return false;
			if (dTargetInitialLowerIntensity<1 || dTargetInitialLowerIntensity>99)
				return false;
			// Requiring desired to be strictly between the two bounds also means lower must be
			// below upper: with lower 30 and upper 20, no desired value passes. Desired itself is
			// not range-checked apart from this.
			if (dTargetInitialDesiredIntensity<=dTargetInitialLowerIntensity || dTargetInitialDesiredIntensity>=dTargetInitialUpperIntensity)
				return false;
			return true;
		}
	}

	/// <summary>
	/// A name and value string pair, both empty by default.
	/// </summary>
	public class GXDAttribute
	{
		public GXDAttribute()
		{
		}

		public GXDAttribute(string name, string value)
		{
			this.name  = name;
			this.value = value;
		}
		string name  = "";
		string value = "";

		public string Name
		{
			get {return name;}
			set {name = value;}
		}

		public string Value
		{
			get {return value;}
			set {this.value = value;}
		}
	}

	/// <summary>
	/// Holds the text passed to GXDElement.AddComment by the WriteToGXDElement methods.
	/// </summary>
	public class Comment
	{
		public Comment(string value)
		{
			this.value = value;
		}
		string value = "";

		public string Value
		{
			get {return value;}
			set {this.value = value;}
		}
	}
}
