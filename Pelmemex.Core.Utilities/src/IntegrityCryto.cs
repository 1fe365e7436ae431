/*
 * Builds an Integrity.dat manifest inside a chip run folder. Any old manifest is deleted first. A
 * line giving the integrity library's file version is appended when that library sits beside the
 * application. Then one tab-separated name-and-hash line is appended per expected result file and,
 * optionally, per .tif image under Data. RecordIntegrity does the per-file work, so every expected
 * name appears in the manifest even when the file is absent. EncryptFile replaces a file with an
 * encrypted copy whose extension gains an x, and GetMD5String hashes a single file independently
 * of the manifest.
 */
using Pelmemex.Core.Integrity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Pelmemex.Core.Utilities
{
    public class IntegrityCryto
    {
        #region -------------  Velnoria-----------------------
        /// <summary>
        /// Result_all.csvx is the name EncryptFile gives to Result_all.csv. Encrypting before this
        /// call lets the manifest hash the encrypted copy; otherwise its line reads None.
        /// </summary>
        public static void ChipRunIntegrity(string ChipRunFolder, string password = "PASSWORD_PLACEHOLDER", string hashMethod = "MD5", bool checkImages = true)
        {
            try
            {
                List<string> InputFiles = new List<string>();
                InputFiles.Add("ChipRun.bml");
                InputFiles.Add("ChipRun.Processed.bin");
                InputFiles.Add("Result_heatmap.csv");
                InputFiles.Add("Result_all.csvx");

                string integrityFile = "Integrity.dat";
                // Every later write appends, so the old manifest must be removed first or its
                // lines would be duplicated.
                string integrityFileTL = Path.Combine(ChipRunFolder, integrityFile);
                if (File.Exists(integrityFileTL))
                {
                    File.Delete(integrityFileTL);
                }

                //Record Integrity dll version
                string integrityDLLName = "Pelmemex.Core.Integrity.dll";
                string integrityDLLPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, integrityDLLName);

                // If the library is not found, no version line is written and the manifest starts
                // with the first file line.
                if (File.Exists(integrityDLLPath))
                {
                    string fileVersion = FileVersionInfo.GetVersionInfo(integrityDLLPath).FileVersion;
                    StreamWriter strWriter = new StreamWriter(integrityFileTL, true);
                    strWriter.WriteLine(String.Format("{0}\t{1}", integrityDLLName, fileVersion));
                    strWriter.Close();
                }

                foreach (var inputFile in InputFiles)
                {
                    RecordIntegrity(ChipRunFolder, inputFile, integrityFile, password, hashMethod);
                }

                // for each .tif file
                if (checkImages)
                {
                    // With checkImages true, a missing Data folder makes GetFiles throw, and the
                    // exception is rethrown to the caller.
                    var di = new DirectoryInfo(Path.Combine(ChipRunFolder, "Data"));
                    // Images are listed by last write time, oldest first, not by name.
                    FileInfo[] filesByDate = (from p in di.GetFiles("*.tif") orderby p.LastWriteTime select p).ToArray();

                    foreach (var filename in filesByDate)
                    {
                        string inputfile = "Data\\" + filename.Name; // alway use \\ as separator.
                        RecordIntegrity(ChipRunFolder, inputfile, integrityFile, password, hashMethod);
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Appends one line, the relative name as given, a tab and the hash, to outputFile under
        /// rootFolder. The hash comes from Checksum using the chosen method and password.
        /// </summary>
        public static void RecordIntegrity(string rootFolder, string inputFile, string outputFile, string pwd, string hashMethod)
        {
            try
            {
                string inputFileTL = Path.Combine(rootFolder, inputFile.Replace('\\', Path.DirectorySeparatorChar));
                string output1FileTL = Path.Combine(rootFolder, outputFile);
                if (File.Exists(inputFileTL))
                {
                    Checksum cs = new Checksum();
                    cs.HashName = hashMethod;
                    cs.Password = pwd;

                    // The whole file is read into memory before hashing.
                    byte[] fileBuffer = File.ReadAllBytes(inputFileTL);
                    string hashstr = cs.CalculateHash(fileBuffer);
                    StreamWriter strWriter = new StreamWriter(output1FileTL, true);
                    strWriter.WriteLine(String.Format("{0}\t{1}", inputFile, hashstr));
                    strWriter.Close();
                }
                else
                {
                    // A missing file still gets a line, with None in place of the hash.
                    StreamWriter strWriter = new StreamWriter(output1FileTL, true);
                    strWriter.WriteLine(String.Format("{0}\t{1}", inputFile, "None"));
                    strWriter.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public static void EncryptFile(string ChipRunFolder, string inputFile, string password = "PASSWORD_PLACEHOLDER")
        {
            try
            {
                string inputFileTL = Path.Combine(ChipRunFolder, inputFile);
                if (File.Exists(inputFileTL))
                {
                    // For example, Result_all.csv is written as Result_all.csvx in the same
                    // folder.
                    string outputFile = inputFile + "x";
                    string outputFileTL = Path.Combine(ChipRunFolder, outputFile);

                    // An existing encrypted copy is removed before the new one is written.
                    if (File.Exists(outputFileTL))
                        File.Delete(outputFileTL);

                    Cryptography.EncryptFile(inputFileTL, outputFileTL, password);
                    // The plain file is deleted only after encryption returns. If encryption
                    // throws, the original stays in place.
                    File.Delete(inputFileTL);
                }
                else
                {
                    // Unlike RecordIntegrity, a missing file is an error here.
                    throw new Exception("File to be encrypted does not exist: " + inputFile);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static string GetMD5String(string filename)
        {
            try
            {
                byte[] retVal;
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    using (var stream = File.OpenRead(filename))
                    {
                        retVal = md5.ComputeHash(stream);
                    }
                }

                var sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, so a 16-byte MD5 digest gives a
                    // 32-character string.
                    sb.Append(retVal[i].ToString("x2"));
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        #endregion
    }
}
