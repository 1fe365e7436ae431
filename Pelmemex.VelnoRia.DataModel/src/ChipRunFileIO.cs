using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.SystemCalibrations;
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Encapsulates the actual chip run.
    /// Changes to this class will affect data serialization.
    /// </summary>
    public partial class ChipRun : Element, Common.IParameterStore, IDisposable
    {

        /// <summary>
        /// A run counts as new when it has no system ID and no image data, and a null run is never
        /// new. Example: a file written by SaveAsNewTemplate has SystemID "" and iNumOfImageData 0,
        /// so reopening it gives true.
        /// </summary>
        public static bool IsNewChipRun(ChipRun objChipRun)
        {
            if (objChipRun is null)
            {
                return false;
            }

            return string.IsNullOrEmpty(objChipRun.SystemID) && objChipRun.iNumOfImageData == 0;
        }


        /// <summary>
        /// Saving as new is allowed only when the target's directory has no "Data" subfolder.
        /// Example: for a target in folder F, an existing F\Data gives false.
        /// </summary>
        public static bool CanSaveNewChipRunTo(string filename)
        {
            string strPath = Path.GetDirectoryName(filename);
            string strDirectory = Path.Combine(strPath, "Data");
            return !Directory.Exists(strDirectory);
        }

        /// <summary>
        /// Serializes as a new name WITHOUT out of place images
        /// </summary>
        public static bool SaveAsNewTemplate(ChipRun objChipRun, string szFileName) 
        {
            if (objChipRun == null || string.IsNullOrEmpty(szFileName))
            {
                return false;
            }

            // The image data, identity and times are stashed so the template can be written
            // without them. The live object is then restored in the finally block, even if SaveAs
            // throws.
            int numOfImageData = objChipRun.iNumOfImageData;
            ArrayList imageDataArrayList = objChipRun.ImageDataArrayList;

            string systemID = objChipRun.SystemID;
            DateTime startTime = objChipRun.StartTime;
            DateTime endTime = objChipRun.EndTime;
            string fileName = objChipRun.Filename;
            bool bHadFileStream = objChipRun.m_fileStream != null;

            objChipRun.iNumOfImageData = 0;
            objChipRun.ImageDataArrayList = null;

            objChipRun.SystemID = "";
            // Only the written template gets the current time as its start and end; the live run
            // gets its own times back afterwards.
            objChipRun.StartTime = DateTime.Now;
            objChipRun.EndTime = DateTime.Now;

            try
            {
                // SaveAs switches the run over to the new file and leaves it holding an open
                // stream on that template.
                ChipRun.SaveAs(objChipRun, szFileName);
            }
            finally
            {
                objChipRun.iNumOfImageData = numOfImageData;
                objChipRun.ImageDataArrayList = imageDataArrayList;

                objChipRun.SystemID = systemID;
                objChipRun.StartTime = startTime;
                objChipRun.EndTime = endTime;

                // CloseFile runs while the run still refers to the template's stream, and only
                // then is Filename pointed back at the old file. The old file is reopened
                // read-write only if the run held a stream before, so a run that had none stays
                // without one. If SaveAs threw, its exception still propagates after this restore.
                objChipRun.CloseFile();
                objChipRun.Filename = fileName;
                if (bHadFileStream && !string.IsNullOrEmpty(fileName))
                {
                    objChipRun.m_fileStream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite);
                }
            }
            // The result is true whenever no exception escapes; only a null run or an empty name
            // gives false.
            return true;
        }

        private enum AnnotationType
        {
            Sample,
            Reagent
        }

        /// <summary>
        /// Returns the given block's mapping array for reagent or sample wells and null for any
        /// other well type. blockIndex must lie within BlockInfoArray.
        /// </summary>
        private int[] ChipChamberIndexToInletIndexMapping(ContainerWell.WellType wellType, int blockIndex = 0)
        {
            ChipDefinition.ChamberInfo.BlockInfo objBlockInfo = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex];
            if (wellType == ContainerWell.WellType.Reagent)
            {
                return objBlockInfo.ReagentToChamberMapping;
            }
            else if (wellType == ContainerWell.WellType.Sample)
            {
                return objBlockInfo.SampeToChamberMapping;
            }
            return null;
        }

        private bool IsAssaysAsImageColumns()
        {
            // True only when the reagent mapping method is MatrixColumn.
            if (GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a second, separately deserialized instance read from the run's file, or null for
        /// a null run. When the run holds the file open, CloseFile is called first so that Open can
        /// take a read-write stream. That new stream is then handed back to the original run, so
        /// the copy holds no stream and the original keeps the lock.
        /// </summary>
        public static ChipRun CopyByFile(ChipRun chip_run)
        {
            ChipRun chipRun = null;
            if (chip_run != null)
            {
                if (chip_run.m_fileStream != null)
                {
                    chip_run.CloseFile();
                    chipRun = ChipRun.Open(chip_run.Filename);
                    chip_run.m_fileStream = chipRun.m_fileStream;
                    chipRun.m_fileStream = null;
                }
                else
                {
                    chipRun = ChipRun.Open(chip_run.Filename);
                }
            }
            return chipRun;
        }

        /// <summary>
        /// Opens a specific ChipRun file.
        /// </summary>
        /// <param name="strFileName">Full path</param>
        /// <returns>ChipRun if open OK otherwise null</returns>
        public static ChipRun Open(string strFileName, bool displayError = false)
        {
            ChipRun objChipRun = null;
            Stream objStream = null;
            bool bSuccess = true;
            // Open as "ReadWrite" to block it from being opened again
            try
            {
                // Both passes use this full path, and it also becomes the run's Filename.
                strFileName = Path.GetFullPath(strFileName);
                objStream = new System.IO.FileStream(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
                SoapFormatter objSOAPF = new SoapFormatter();

                // The binder and date surrogate are set in both passes, so the file is read the
                // same way whichever access mode succeeds.
                objSOAPF.Binder = new ChipRunSerializationBinder();
                objSOAPF.SurrogateSelector = SoapDateTimeSurrogate.CreateSelector();
                objChipRun = objSOAPF.Deserialize(objStream) as ChipRun;
                if (objChipRun != null)
                {
                    UpdateChipDefinitionIfRequired(objChipRun, strFileName);

                    objChipRun.Filename = strFileName;
                    objChipRun.UniformityNormalization = OpticalUniformityCorrection.GetMySystemDB(Path.GetDirectoryName(strFileName), objChipRun.SystemID);
                    // Keeping the read-write stream open, rather than closing it, is what holds
                    // the file locked for this run.
                    objChipRun.m_fileStream = objStream;
                }
                else
                {
                    bSuccess = false;
                }
            }
            catch (Exception)
            {
                // Any failure of the first pass is swallowed here without a trace message,
                // including the file being held by another stream. The read-only pass then decides
                // the outcome.
                bSuccess = false;
            }
            finally
            {
                if (!bSuccess)
                {
                    // Close the Readwrite filestream and start again with ReadOnly without forfeiting write lock
                    if (objStream != null)
                    {
                        objStream.Close();
                    }
                    if (objChipRun != null)
                    {
                        // Clears the stream reference on a partly loaded run so it does not point
                        // at the stream just closed.
                        objChipRun.m_fileStream = null;
                    }
                }
            }

            // Read-only access can still succeed when the read-write attempt failed. The resulting
            // run is marked IsReadOnly, and its stream is closed at the end, so it holds no lock.
            if (!bSuccess)
            {
                // Try Readonly to see if write lock is established
                bSuccess = true;
                try
                {
                    objStream = new System.IO.FileStream(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    SoapFormatter objSOAPF = new SoapFormatter();
                    
                    objSOAPF.Binder = new ChipRunSerializationBinder();
                    objSOAPF.SurrogateSelector = SoapDateTimeSurrogate.CreateSelector();
                    objChipRun = objSOAPF.Deserialize(objStream) as ChipRun;
                    if (objChipRun != null)
                    {
                        // update the ChipDefinition if there is an UpdateChipDefinition.xml file
                        UpdateChipDefinitionIfRequired(objChipRun, strFileName);

                        objChipRun.Filename = strFileName;
                        objChipRun.UniformityNormalization = OpticalUniformityCorrection.GetMySystemDB(Path.GetDirectoryName(strFileName), objChipRun.SystemID);
                        objChipRun.IsReadOnly = true;
                    }
                }
                catch (Exception except)
                {
                   // The error is always traced; displayError only adds a message box.
                   string szErrorMessage = "Error to deserialize " + strFileName + " \nException: " + except.Message;

                   if (displayError)
                   {
                      MessageBox.Show(szErrorMessage, "Open Chip Run FIle");
                   }

                    System.Diagnostics.Trace.WriteLine(szErrorMessage);

                    bSuccess = false;
                }
                finally
                {
                    if (objStream != null)
                    {
                        objStream.Close();
                    }
                }

                if (objChipRun != null)
                {
                    // CreateSchemaBackup runs whenever a run object exists after the read-only
                    // pass.
                    objChipRun.CreateSchemaBackup();
                }
            }

            // Retrieve workload analysis parameters into the ChipRun
            if (bSuccess && objChipRun != null)
            {
                // Workload loading runs only when the last pass succeeded. A failure here is
                // reported like the one above, but the run is still returned.
                try
                {
                    objChipRun.LoadWorkloadDefinition();
                }
                catch (Exception except)
                {
                    string szErrorMessage = "Error to deserialize workload\nException: " + except.Message;

                    if (displayError)
                    {
                        MessageBox.Show(szErrorMessage, "Load Chip Run Workload");
                    }

                    System.Diagnostics.Trace.WriteLine(szErrorMessage);
                }
            }

            return objChipRun;
        }

        /// <summary>
        /// Sets WorkloadDefinition from Workload/workload.json beside the run file, and leaves both
        /// workload properties untouched when the folder or file is missing. WorkloadAnalysisType
        /// defaults to the whole definition. It is replaced by any additional analysis whose
        /// ChipRunFileName matches this file's name case-insensitively and whose application type
        /// equals this run's, and with several matches the last one wins. Example: a run file
        /// Run7.dat matches an entry named "RUN7.DAT" if the types agree.
        /// </summary>
        public void LoadWorkloadDefinition()
        {
            string szPath = Path.Combine(Path.GetDirectoryName(this.Filename), "Workload");
            if(!Directory.Exists(szPath))
            {
                return;
            }

            string szfileName = Path.Combine(szPath, "workload.json");
            if(!File.Exists(szfileName))
            {
                return;
            }

            this.WorkloadDefinition = ProtocolWorkload.FromJson(File.ReadAllText(szfileName));
            this.WorkloadAnalysisType = this.WorkloadDefinition;
            foreach(ProtocolWorkloadAnalysis objWlAnalysis in this.WorkloadDefinition.AdditionalAnalysisTypes)
            {
                if((Path.GetFileName(this.Filename).ToLower() == objWlAnalysis.ChipRunFileName.ToLower()) &&
                (objWlAnalysis.AnalysisApplicationType == (ushort)this.ApplicationType))
                {
                    this.WorkloadAnalysisType = objWlAnalysis;
                }
            }
        }

        /// <summary>
        /// When UpdateChipDefinition.xml sits in the run file's folder and loads, its definition
        /// replaces the run's. The sample and reagent containers and the custom heat-map layout are
        /// set to null along with it. If the file is absent or fails to load, the run is left as it
        /// is.
        /// </summary>
        public static void UpdateChipDefinitionIfRequired(ChipRun objChipRun,
                                                          string strFileName)
        {
            string szChipDefinitionFileName = Path.Combine(Path.GetDirectoryName(strFileName), "UpdateChipDefinition.xml");
            if (File.Exists(szChipDefinitionFileName))
            {
                ChipDefinition newChipDefinition = null;
                if (VelnoRiaChip.LoadChipDefinition(szChipDefinitionFileName, ref newChipDefinition))
                {
                    objChipRun.chipDefinition = newChipDefinition;
                    objChipRun.sampleContainer = null;
                    objChipRun.reagentContainer = null;
                    objChipRun.customHeatMapLayout = null;
                }
            }
        }

        /// <summary>
        /// A failing delete is ignored, so the file may remain and be applied again by the next
        /// Open.
        /// </summary>
        public static void DeleteUpdateChipDefinitionIfRequired(string strFileName)
        {
            string szChipDefinitionFileName = Path.Combine(Path.GetDirectoryName(strFileName), "UpdateChipDefinition.xml");
            if (File.Exists(szChipDefinitionFileName))
            {
                try
                {
                    File.Delete(szChipDefinitionFileName);
                }
                catch
                {
                    // nothing to do
                }
            }
        }

        /// <summary>
        /// Writes the run to strFileName, creating or truncating it, with a SoapFormatter that has
        /// no binder or surrogate set. The run's earlier file is closed first, and the new stream
        /// is kept as m_fileStream, so the saved file stays open for this run. On error the message
        /// is traced, the new stream is closed and cleared, and the exception is rethrown, so a
        /// normal return is always true.
        /// </summary>
        public static bool SaveAs(ChipRun objChipRun, String strFileName)
        {
            Stream objStream = null;
            bool bSuccess = true;
            try
            {
                objChipRun.CloseFile();

                // create a new file stream for the save operation
                objStream = new FileStream(strFileName, FileMode.Create);

                SoapFormatter objSerializer = new SoapFormatter();

                objSerializer.Serialize(objStream, objChipRun);

                // set the ChipRun fileStream
                objChipRun.Filename = strFileName;
                objChipRun.m_fileStream = objStream;

                // we don't want to serialize out the changes
                ChipRun.DeleteUpdateChipDefinitionIfRequired(strFileName);
            }
            catch (Exception except)
            {
                System.Diagnostics.Trace.WriteLine("Error to serialize " + strFileName + " \nException: " + except.Message);
                bSuccess = false;

                throw;
            }
            finally
            {
                if (!bSuccess)
                {
                    // close filestream without saving
                    if (objStream != null)
                    {
                        objStream.Close();
                    }
                    // remove filestream reference from ChipRun
                    objChipRun.m_fileStream = null;
                }
            }

            return bSuccess;
        }

        /************************************* CreateChipRunLockFile ******************************************/
        /// <summary>
        /// Creates a lock file with the same name as the ChipRun and a .lock extension
        /// and keeps it open, so that the file cannot be deleted while this run holds it.
        /// </summary>
        /// <returns> TRUE if the lock file is created</returns>
        /************************************* CreateChipRunLockFile ******************************************/
        public bool CreateChipRunLockFile()
        {
            // Any lock stream this run already holds is released first, so repeated calls leave
            // only one open lock.
            if (streamFileLock != null)
            {
                streamFileLock.Close();
            }
            streamFileLock = null;

            if(string.IsNullOrEmpty(Filename))
            {
                return false;
            }

            string szLockFileName = string.Format("{0}.lock", Filename);
            try
            {
                // An existing lock file is deleted before it is re-created. If another holder
                // keeps it open, the delete throws and false is returned.
                if (File.Exists(szLockFileName))
                {
                    File.Delete(szLockFileName);
                }
                // The stream stays open in streamFileLock until RemoveChipRunLockFile or a later
                // call here closes it. Example: Filename "Run1.dat" gives "Run1.dat.lock".
                streamFileLock = new FileStream(szLockFileName, FileMode.Create, FileAccess.ReadWrite);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /************************************* ChipRunLockFileExist ******************************************/
        /// <summary>
        /// Determine if Lock file exists by deleting it.
        /// </summary>
        /// <returns> TRUE if lock file exist</returns>
        /************************************* ChipRunLockFileExist ******************************************/
        public bool ChipRunLockFileExist()
        {
            // Probing deletes a stale lock file as a side effect. A missing file or a successful
            // delete gives false; only a delete that throws, as when some stream keeps the file
            // open, gives true. That includes this run's own open streamFileLock.
            bool bLockFileExists = false;
            try
            {
                string szLockFileName = string.Format("{0}.lock", Filename);
                if (File.Exists(szLockFileName))
                {
                    File.Delete(szLockFileName);
                }
            }
            catch
            {
                bLockFileExists = true;
            }
            return bLockFileExists;
        }

        /************************************* RemoveChipRunLockFile ******************************************/
        /// <summary>
        /// Deletes the ChipRun Lock File
        /// </summary>
        /************************************* RemoveChipRunLockFile ******************************************/
        public void RemoveChipRunLockFile()
        {
            try
            {
                // This run's own lock stream is closed before the delete, because the delete
                // cannot succeed while that stream is open.
                if (streamFileLock != null)
                {
                    streamFileLock.Close();
                }
                streamFileLock = null;

                string szLockFileName = string.Format("{0}.lock", Filename);
                if (File.Exists(szLockFileName))
                {
                    File.Delete(szLockFileName);
                }
            }
            catch
            {
                // don't worry too much, will be deleted on next open
            }
        }

    }
}
