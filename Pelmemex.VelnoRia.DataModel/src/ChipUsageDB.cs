/*
 * Keeps per-chip block usage records, keyed by barcode, and stores the whole database as one
 * binary-serialized file. Each static helper reads the file path from a registry value, opens the
 * file with Open and answers from the matching record. UpdateChipUsage also marks blocks and
 * writes the file back with SaveAs. A record holds parallel arrays indexed by block number for use
 * flags, block names and acquisition times, plus an expiration date fixed when the record is
 * created. GetDisplayList turns records into text rows of available and used block names and usage
 * dates.
 */
using System;
using System.Collections.Generic;
using Pelmemex.VelnoRia.Common;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class ChipUsageDB
    {
        #region Private Data Members

        /// <summary>
        /// Searched linearly by GetCBU. MarkUsedBlocks adds at most one record per barcode, so the
        /// first match is the only one.
        /// </summary>
        List<ChipBlockUsage> lChips = new List<ChipBlockUsage>();
        #endregion
        #region Public Methods

        public bool[] GetUsageByBarcode(string barcode)
        {
            ChipBlockUsage cbu = GetCBU(barcode);
            return cbu != null ? cbu.Usage : null;
        }

        public DateTime[] GetAcqTimeByBarcode(string barcode)
        {
            ChipBlockUsage cbu = GetCBU(barcode);
            return cbu != null ? cbu.AcqTime : null;
        }

        /// <summary>
        /// Precondition: when the barcode is new, block_names must have at least used.Length
        /// entries. For an existing record, used must not be longer than that record's arrays.
        /// </summary>
        public void MarkUsedBlocks(string barcode, bool[] used, string[] block_names, DateTime dt, int ExpirationDays)
        {
            // Create Chip Block Usage if not already in the database
            ChipBlockUsage cbu = GetCBU(barcode);
            // The block count, names and expiration date are set only here, the first time a
            // barcode is seen; later calls never change them.
            if (cbu == null)
            {
                cbu = new ChipBlockUsage();
                cbu.Barcode = barcode;
                cbu.NumBlocks = used.Length;
                cbu.Usage = new bool[used.Length];
                cbu.Name = new string[used.Length];
                cbu.AcqTime = new DateTime[used.Length];
                for (int j = 0; j < used.Length; j++)
                {
                    cbu.Usage[j] = false;
                    cbu.Name[j] = string.Copy(block_names[j]);
                    cbu.AcqTime[j] = DateTime.MinValue;
                }
                // Expiration counts from the date passed on this first call; for example, a dt of
                // day 1 with ExpirationDays 30 gives day 31.
                cbu.ExpDate= dt.AddDays(ExpirationDays);
                lChips.Add(cbu);
            }
            // Mark the blocks that are used
            for (int i = 0; i < used.Length; i++)
            {
                // Only true entries are written, so a false entry never clears an earlier use, and
                // re-marking a block overwrites its acquisition time with dt. For example, used
                // {true,false,true} at time T on a new record gives Usage {true,false,true} and
                // AcqTime {T,MinValue,T}.
                if (used[i])
                {
                    cbu.Usage[i] = true;
                    cbu.AcqTime[i] = dt;
                }
            }
        }

        /// <summary>
        /// Returns null both when the database is empty and when every chip is filtered out.
        /// </summary>
        public List<string[]> GetDisplayList(bool partial_only)
        {
            if (lChips.Count < 1)
                return null;
            List<string[]> table = null;
            foreach (ChipBlockUsage cbu in lChips)
            {
                int num_used = 0, num_available = 0;
                cbu.GetUseStatus(ref num_used, ref num_available);

                // Skip chips that do not have any used blocks
                if (num_used == 0)
                    continue;

                // Skip chips that do not have available blocks
                if (num_available == 0 && partial_only)
                    continue;
                // Columns: barcode, available block names, used block names, first use, last use,
                // expiration date.
                string[] row = new string[6];
                row[0] = cbu.Barcode;
                row[1] = GetSortedNames(cbu.GetAvailableBlocks(), cbu.Name);
                row[2] = GetSortedNames(cbu.GetUsedBlocks(), cbu.Name);
                row[3] = cbu.GetFirstUse().ToString();
                row[4] = cbu.GetLastUse().ToString();
                row[5] = cbu.ExpDate.ToString();
                if (table == null)
                    table = new List<string[]>();
                // Inserting at the front reverses the stored order, so the most recently added
                // record comes first.
                table.Insert(0, row);
            }
            return table;
        }

        /// <summary>
        /// Maps block indices to names, sorts the names and joins them with ", "; a null index
        /// array yields an empty string. For example, indices {2,0} with names {"B1","B2","B3"}
        /// give "B1, B3".
        /// </summary>
        private string GetSortedNames(int [] bl, string[] bname)
        {
            string blocks = "";
            if (bl == null)
                return blocks;
            string[] arr = new string[bl.Length];
            for(int i=0; i<bl.Length; i++)
                arr[i] = bname[bl[i]];
            Array.Sort<string>(arr);
            for (int i = 0; i < bl.Length; i++)
            {
                blocks += arr[i];
                if (i != bl.Length - 1)
                    blocks += ", ";
            }
            return blocks;
        }
        /// <summary>
        /// FileMode.Create overwrites any existing file. Only a SerializationException is caught
        /// and reported as false, and the file is closed either way. An error while opening the
        /// file propagates to the caller.
        /// </summary>
        public bool SaveAs(string filename)
        {
            // Open a file and serialize the object into it in binary format.
            FileStream stream = new FileStream(
                filename, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            bool bSuccess = true;
            try
            {
                formatter.Serialize(stream, this);
            }
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                bSuccess = false;
            }
            finally
            {
                stream.Close();
            }

            return bSuccess;
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Uses exact string comparison and returns null when no record has this barcode.
        /// </summary>
        private ChipBlockUsage GetCBU(string barcode)
        {
            foreach (ChipBlockUsage cbu in lChips)
            {
                if (cbu.Barcode == barcode)
                    return cbu;
            }
            return null;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// True only when the registry value is found and names an existing file; the file itself
        /// is not opened.
        /// </summary>
        public static bool ChipUsageDBAccessable()
        {
            string filename = null;
            if (RegistryAccess.GetValue(RegistryAccess.FlexArrayUsageTrackingFileName,
                out filename))
                if (File.Exists(filename))
                    return true;
            return false;
        }

        /// <summary>
        /// Each call reads and deserializes the whole file again. It returns null when the path,
        /// the file or the barcode is missing.
        /// </summary>
        public static bool[] GetChipUsage(string barcode)
        {
            string filename = null;
            if (RegistryAccess.GetValue(RegistryAccess.FlexArrayUsageTrackingFileName,
                out filename))
            {
                ChipUsageDB db = ChipUsageDB.Open(filename);
                if (db != null)
                {
                    return db.GetUsageByBarcode(barcode);
                }
            }
            return null;
        }
        public static DateTime[] GetChipAcqTime(string barcode)
        {
            string filename = null;
            if (RegistryAccess.GetValue(RegistryAccess.FlexArrayUsageTrackingFileName,
                out filename))
            {
                ChipUsageDB db = ChipUsageDB.Open(filename);
                if (db != null)
                {
                    return db.GetAcqTimeByBarcode(barcode);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns 0 when the path, file or record is missing, or when no used block has a real
        /// acquisition time. Otherwise it gives the days left until first use plus expDays,
        /// truncated toward zero by the int cast: a first use 10.4 days ago with expDays 30 leaves
        /// 19.6, so 19. The result goes negative once that date has passed. It uses expDays, not
        /// the record's stored ExpDate.
        /// </summary>
        public static int GetChipRemainingUseDays(string barcode, int expDays)
        {
            string filename = null;
            int RemainDays = 0;
            if (RegistryAccess.GetValue(RegistryAccess.FlexArrayUsageTrackingFileName,
                out filename))
            {
                ChipUsageDB db = ChipUsageDB.Open(filename);
                if (db != null)
                {
                    ChipBlockUsage cbu = db.GetCBU(barcode);
                    if (cbu != null)
                    {
                        DateTime firstUseDate = cbu.GetFirstUse();
                        // GetFirstUse returns MaxValue when no dated used block exists; MinValue
                        // is excluded as well.
                        if (firstUseDate != DateTime.MinValue && firstUseDate != DateTime.MaxValue)
                           RemainDays = (int)(firstUseDate.AddDays(expDays) - DateTime.Now).TotalDays;
                    }
                }
            }
            return RemainDays;
        }

        /// <summary>
        /// Returns false without creating anything when the path is unset or the file cannot be
        /// opened, so the file must already exist before any usage can be recorded.
        /// </summary>
        public static bool UpdateChipUsage(string barcode, bool[] usage, string[] block_names, DateTime dt, int ExpirationDays)
        {
            string filename = null;
            if (RegistryAccess.GetValue(RegistryAccess.FlexArrayUsageTrackingFileName,
                out filename))
            {
                ChipUsageDB db = ChipUsageDB.Open(filename);
                if (db != null)
                {
                    db.MarkUsedBlocks(barcode, usage, block_names, dt, ExpirationDays);
                    // True here reports that the database was opened and marked in memory.
                    db.SaveAs(filename);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when the file is missing, cannot be opened, fails to deserialize or holds
        /// some other type (the as cast). Once the stream is opened, it is closed in every case.
        /// </summary>
        public static ChipUsageDB Open(string filename)
        {
            ChipUsageDB db = null;
            FileStream stream = null;
            try
            {
                if (File.Exists(filename))
                    stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            }
            catch
            {
                stream = null;
            }
            if (stream == null)
                return null;

            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                db = formatter.Deserialize(stream) as ChipUsageDB;
            }
            catch (SerializationException e)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
                db = null;
            }
            finally
            {
                stream.Close();
            }

            return db;
        }

        #endregion

        #region FlexArray Chip Usage Accounting and Representation

        /// <summary>
        /// Usage, Name and AcqTime are parallel arrays, each NumBlocks long and indexed by block
        /// number. An unused block's time is DateTime.MinValue, and ExpDate stays MinValue until
        /// MarkUsedBlocks sets it.
        /// </summary>
        [Serializable]
        // Chip usage array is defined as an array of Booleans and
        private class ChipBlockUsage
        {
            public string Barcode;
            public int NumBlocks;
            public bool[] Usage;
            public string[] Name;
            public DateTime[] AcqTime;

            public DateTime ExpDate = DateTime.MinValue;

            /// <summary>
            /// A null Usage array counts as zero used and zero available.
            /// </summary>
            public void GetUseStatus(ref int num_used, ref int num_available)
            {
                num_used = 0;
                num_available = 0;
                if (Usage != null)
                {
                    for (int i = 0; i < Usage.Length; i++)
                    {
                        if (Usage[i])
                            num_used++;
                        else
                            num_available++;
                    }
                }
            }

            // Get the date and time this chip was used for the first time
            public DateTime GetFirstUse()
            {
                // MaxValue means there is no used block with a real time; callers compare against
                // it.
                DateTime firstUseDate = DateTime.MaxValue;
                if (Usage == null)
                    return firstUseDate;
                for (int i = 0; i < Usage.Length; i++)
                {
                    if (Usage[i] && firstUseDate > AcqTime[i] && AcqTime[i] != DateTime.MinValue)
                    {
                        firstUseDate = AcqTime[i];
                    }
                }
                return firstUseDate;
            }

            public DateTime GetLastUse()
            {
                // MinValue when no block is used, which GetDisplayList then prints as it is.
                DateTime lastUseDate = DateTime.MinValue;
                if (Usage == null)
                    return lastUseDate;
                for (int i = 0; i < Usage.Length; i++)
                {
                    if (Usage[i] && lastUseDate < AcqTime[i])
                    {
                        lastUseDate = AcqTime[i];
                    }
                }
                return lastUseDate;
            }

            /// <summary>
            /// Returns the indices of used blocks in ascending order, or null when there are none;
            /// GetAvailableBlocks returns the complement. With Usage {true,false,true} this gives
            /// {0,2}, and GetAvailableBlocks gives {1}.
            /// </summary>
            public int[] GetUsedBlocks()
            {
                int num_used = 0, num_available = 0;
                GetUseStatus(ref num_used, ref num_available);
                if (num_used == 0)
                    return null;
                int[] blocks = new int[num_used];
                int j = 0;
                for (int i = 0; i < Usage.Length; i++)
                {
                    if (Usage[i])
                        blocks[j++] = i;
                }
                return blocks;
            }
            public int[] GetAvailableBlocks()
            {
                int num_used = 0, num_available = 0;
                GetUseStatus(ref num_used, ref num_available);
                if (num_available == 0)
                    return null;
                int[] blocks = new int[num_available];
                int j = 0;
                for (int i = 0; i < Usage.Length; i++)
                {
                    if (!Usage[i])
                        blocks[j++] = i;
                }
                return blocks;
            }
        }

        #endregion
    }

}
