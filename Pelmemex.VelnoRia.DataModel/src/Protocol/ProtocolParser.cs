/*
 * Reads a thermal run protocol into an array of segments, each holding an array of slices, and
 * then flattens that array into an ordered list of script mappings. The protocol comes either from
 * an XML file laid out as Run_Protocol, SegmentN and SegmentN_SliceM elements, or from a
 * ProtocolModelTemplate. Both parse paths end in TranslateToScripts_Modified, which reads only
 * NumOfSegments and SegmentArray, so those two must be set before it runs. The instance is usually
 * shared through GetSingleton, and the file parse overwrites its fields in place.
 * GetEstimatedProtocolTime, DumpScriptMappingList and GetScriptsCount read the results back
 * afterwards.
 */
using System;
using System.Collections;
using System.Diagnostics;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;

using Pelmemex.VelnoRia.DataModel.Protocol.Templates;


namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public class ProtocolParser
    {
        // XML file parser
        public enum eProtoclXmlElements
        {
            /// <summary>
            /// Member names are turned into XML element names with ToString, so renaming a member
            /// changes which element is read; the numeric values are not used here.
            /// </summary>
            Run_Protocol		=0
                ,Segment
                ,Slice
        }
        public enum eProtocolXmlAttributes
        {
            /// <summary>
            /// Each name is passed verbatim as an XML attribute name, so the spelling must match
            /// the file exactly.
            /// </summary>
            Name				= 0
                ,Number_Of_Segments
                ,Number_Of_Repeats
                ,Number_Of_Slices
                ,Type
                ,Holding_Time
                ,Wait_For_Reach_Target
                ,Target_Temperature
                ,Slope_For_Target_Temperature
                ,Image_Capture_Mode
        }
        /// <summary>
        /// Filled by reference from Number_Of_Segments, and also the bound of both loops in
        /// TranslateToScripts_Modified, so it must not be larger than SegmentArray's length.
        /// </summary>
        int m_iNumOfSegments;
        string m_strProtocolFileName;
        string m_strProtocolName;
        PelmemexXmlHeaderInfo		m_PelmemexXmlHeaderInfo;
        CXMLParser					m_XmlParser = null;
       
        /// <summary>
        /// One entry per segment; each entry's SliceArray is sized from that entry's iNumOfSlices,
        /// which the script loops rely on.
        /// </summary>
        Segment[]					SegmentArray;
        /// <summary>
        /// Holds ScriptsMapping objects in execution order and is cleared and rebuilt on every
        /// translation.
        /// </summary>
        public ArrayList		ScriptsMappingList = new ArrayList();

        string m_Scripts = string.Empty;

        private static object syncLock = new object();
        /// <summary>
        /// Typed as object and cast on return; syncLock guards both creation and release.
        /// </summary>
        private static object instance = null;

        public ProtocolParser()
        {
            
        }
        public int NumOfSegments
        {
            get{return m_iNumOfSegments;}
            set{m_iNumOfSegments=value;}
        }
        public string ProtocolFileName
        {
            set{m_strProtocolFileName=value;}
            get{return m_strProtocolFileName;}
        }
        public string ProtocolName
        {
            set{m_strProtocolName=value;}
            get{return m_strProtocolName;}
        }

        public string Scripts
        {
            set{m_Scripts=value;}
            get{return m_Scripts;}
        }
        /// <summary>
        /// Sums Holding_Time times the segment's repeat count for every slice, and adds 10 per
        /// repeat when the slice waits for its target. For example, 40 repeats of slices holding 15
        /// and 30, where only the second waits, gives 600 + 1200 + 400 = 2200. SegmentArray must
        /// already be set, or the foreach throws.
        /// </summary>
        public double GetEstimatedProtocolTime()
        {
            double lRetVal=0;

			foreach(Segment segment in SegmentArray)
			{
				foreach (Slice slice in segment.SliceArray)
				{
					lRetVal += slice.Holding_Time * segment.iNumOfRepeats;
                    if(slice.Wait_For_Reach_Target)
                    {
                        lRetVal += 10 * segment.iNumOfRepeats ;
                    }					
				}
			}

            return lRetVal;
        }

        /// <summary>
        /// Asks the XML parser again on every read instead of returning the cached header, so it
        /// needs ParseProtocolXMLFile to have created m_XmlParser first.
        /// </summary>
        public PelmemexXmlHeaderInfo ProtocolHeaderInfo
        {
            get { return  m_XmlParser.ReadHeaderInfo(); }
        }

        public Segment[] Segments
        {
            set{SegmentArray=value;}
            get{return SegmentArray;}
        }

        #region singleton pattern
        /// <summary>
        /// Double-checked locking: the outer test skips the lock once an instance exists, and the
        /// inner test stops two threads that both saw null from creating two instances.
        /// </summary>
        public static ProtocolParser GetSingleton()
        {
            if(instance == null)
            {
                lock(syncLock)
                {
                    if(instance == null)
                    {
                        instance = new ProtocolParser();
                    }
                }
            }

            return (ProtocolParser)instance;
        }
        /// <summary>
        /// After release, the next GetSingleton call builds a fresh, empty parser; callers still
        /// holding the old reference keep using it.
        /// </summary>
        public static void ReleaseSingleton()
        {
            lock(syncLock)
            {
                instance = null;
            }
        }
        #endregion

        /// <summary>
        /// Reads the header, protocol name and segment count, then every attribute of every slice,
        /// in file order. Each failed read is logged and returns false, except a segment count
        /// below 1, which throws. Fields already filled before a failure keep their new values.
        /// </summary>
        public bool ParseProtocolXMLFile(string strXMLFile)
        {   
            m_XmlParser = new CXMLParser();
            if(m_XmlParser.ParseXMLFile( strXMLFile, XML_FILE_PATH.strProtocolXmlRoot) == false)
            {
				ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_PARSING_PROTOCOL, "Failed to process " + strXMLFile + " with Root =" + XML_FILE_PATH.strProtocolXmlRoot);
				return false;
            }
            // Set only after the file loads, but kept even if a later read fails.
            this.ProtocolFileName = strXMLFile;

            m_PelmemexXmlHeaderInfo = m_XmlParser.ReadHeaderInfo();
            if(m_XmlParser.GetAttributeValue(eProtoclXmlElements.Run_Protocol.ToString()
                ,eProtocolXmlAttributes.Name.ToString()
                ,ref m_strProtocolName)==false)
            {
				ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + eProtoclXmlElements.Run_Protocol.ToString() + "->" + eProtocolXmlAttributes.Name.ToString() + " in " + strXMLFile);
				return false;
            }

            if(m_XmlParser.GetAttributeValue(eProtoclXmlElements.Run_Protocol.ToString()
                ,eProtocolXmlAttributes.Number_Of_Segments.ToString()
                ,ref m_iNumOfSegments)==false)
            {
				ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + eProtoclXmlElements.Run_Protocol.ToString() + "->" + eProtocolXmlAttributes.Number_Of_Segments.ToString() + " in " + strXMLFile);
				return false;
            }

            // Zero or a negative count throws instead of returning false, so callers must handle
            // both outcomes.
            if(NumOfSegments < 1)
            {
                throw new InvalidOperationException( "Failed to parse Protocol number of segments. \n" + 
                       "Please check the file, " + this.ProtocolFileName);
            }

            // A new array replaces the previous protocol's segments before any segment is read.
            SegmentArray = new Segment[NumOfSegments];
            string xmlElement;
            for(int i = 0; i < NumOfSegments; i++)
            {
                // Segments are numbered from 1 in the file, so index 0 reads "Segment1".
                xmlElement = eProtoclXmlElements.Segment.ToString( ) + (i+1).ToString();
                if(m_XmlParser.GetAttributeValue(xmlElement
			                ,eProtocolXmlAttributes.Number_Of_Repeats.ToString()
			                ,ref SegmentArray[i].iNumOfRepeats)==false)
                {
					ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + xmlElement + "->" + eProtocolXmlAttributes.Number_Of_Repeats.ToString() + " in " + strXMLFile);
					return false;
                }

                if(m_XmlParser.GetAttributeValue(xmlElement
                    ,eProtocolXmlAttributes.Number_Of_Slices.ToString()
                    ,ref SegmentArray[i].iNumOfSlices)==false)
                {
					ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + xmlElement + "->" + eProtocolXmlAttributes.Number_Of_Slices.ToString() + " in " + strXMLFile);
					return false;
                }
                // A slice count of 0 gives an empty array, and the inner loop then reads nothing
                // for that segment.
                SegmentArray[i].SliceArray = new Slice[SegmentArray[i].iNumOfSlices];

                // strVal is reused for both Type and Image_Capture_Mode, and each value is
                // converted before the next read overwrites it.
                string strVal = "";
                string xmlSubElement;
                int numOfSlice = SegmentArray[i].iNumOfSlices;
                for(int j = 0; j < numOfSlice; j++)
                {
                    // For example, i = 1 and j = 2 read the element "Segment2_Slice3".
                    xmlSubElement = xmlElement + "_" + eProtoclXmlElements.Slice.ToString() + (j+1).ToString();
                    if(m_XmlParser.GetAttributeValue(xmlSubElement
                        ,eProtocolXmlAttributes.Type.ToString()
                        ,ref strVal)==false)
                    {
						ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + xmlSubElement + "->" + eProtocolXmlAttributes.Type.ToString() + " in " + strXMLFile);
						return false;
                    }
                    // An unrecognised type is stored as UNKNOWN_SLICE_TYPE rather than failing the
                    // parse.
                    SegmentArray[i].SliceArray[j].SliceType = ConvertSliceType(strVal);

                    if(m_XmlParser.GetAttributeValue(xmlSubElement
                        ,eProtocolXmlAttributes.Holding_Time.ToString()
                        ,ref SegmentArray[i].SliceArray[j].Holding_Time)==false)
                    {
						ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + xmlSubElement + "->" + eProtocolXmlAttributes.Holding_Time.ToString() + " in " + strXMLFile);
						return false;
                    }

                    // This is the only optional slice attribute: if it cannot be read, the slice
                    // waits for its target.
                    if(m_XmlParser.GetAttributeValue(xmlSubElement
                        ,eProtocolXmlAttributes.Wait_For_Reach_Target.ToString()
                        ,ref SegmentArray[i].SliceArray[j].Wait_For_Reach_Target)==false)
                    {
                        SegmentArray[i].SliceArray[j].Wait_For_Reach_Target = true;
                    }

                    if(m_XmlParser.GetAttributeValue(xmlSubElement
                        ,eProtocolXmlAttributes.Target_Temperature.ToString()
                        ,ref SegmentArray[i].SliceArray[j].Target_Temperature) == false)
                    {
						ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + xmlSubElement + "->" + eProtocolXmlAttributes.Target_Temperature.ToString()  + " in " + strXMLFile);
						return false;
                    }
                    // The file's slope attribute is stored as the slice's Ramp_Rate.
                    if(m_XmlParser.GetAttributeValue(xmlSubElement
                       , eProtocolXmlAttributes.Slope_For_Target_Temperature.ToString()
                       , ref SegmentArray[i].SliceArray[j].Ramp_Rate) == false)
                    {
						ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + xmlSubElement + "->" + eProtocolXmlAttributes.Slope_For_Target_Temperature.ToString() + " in " + strXMLFile);
						return false;
                    }
                    if(m_XmlParser.GetAttributeValue(xmlSubElement
                        ,eProtocolXmlAttributes.Image_Capture_Mode.ToString()
                        ,ref strVal) ==  false)
                    {
						ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + xmlSubElement + "->" + eProtocolXmlAttributes.Image_Capture_Mode.ToString() + " in " + strXMLFile);
						return false;
                    }
                    SegmentArray[i].SliceArray[j].CaptureMode = ConvertCaptureMode(strVal);
                }
            }
            // The scripts are regenerated only after every segment and slice has been read
            // successfully.
            TranslateToScripts_Modified();
            return true;
        }

        /// <summary>
        /// Converts the template to its expert-time form using the two capture times, applies
        /// compensation, and hands the result to ProtocolModelTranslator before rebuilding the
        /// scripts. A null template, or a null result from compensation, returns false before any
        /// script is rebuilt.
        /// </summary>
        public bool ParseNewProtocol(ProtocolModelTemplate protocolModel, double imageCaptureTimeFirst, double imageCaptureTimeRemaining)
        {
            if (protocolModel == null)
            {
                return false;
            }
            ProtocolModelTemplate protocolModelCompsenated =
                ProtocolModelTranslator.CompensateModel(protocolModel.GetExpertTimeModel(imageCaptureTimeFirst, imageCaptureTimeRemaining));

            if (protocolModelCompsenated == null)
            {
                return false;
            }

            ProtocolModelTranslator.TranslateModelToParser(protocolModelCompsenated);
            TranslateToScripts_Modified();
            return (true);
        }

        /// <summary>
        /// A template that ReadFromFile returns as null makes ParseNewProtocol return false.
        /// </summary>
        public bool ParseNewProtocolFile(string strXMLFile, double imageCaptureTimeFirst, double imageCaptureTimeRemaining)
        {
            ProtocolModelTemplate protocolModel = ProtocolModelTemplate.ReadFromFile(strXMLFile);

            return ParseNewProtocol(protocolModel, imageCaptureTimeFirst, imageCaptureTimeRemaining);
            
        }

        /// <summary>
        /// Indexes are zero-based. The next TranslateToScripts_Modified overwrites this value with
        /// its own running count.
        /// </summary>
        public void SetSliceMessgeID(int seg_index, int slc_index, int msg_id)
        {
            SegmentArray[seg_index].SliceArray[slc_index].MessageIndex = msg_id;
        }

        /// <summary>
        /// Matching is case-insensitive because the input is upper-cased and compared with the
        /// upper-case enum names; for example "hold_target" becomes HOLD_TARGET.
        /// </summary>
        private eSliceType ConvertSliceType(string strVal)
        {
            string sVal = strVal.ToUpper();
            if(sVal.CompareTo(eSliceType.HOLD_TARGET.ToString()) == 0)
            {
                return eSliceType.HOLD_TARGET;
            }
            else if(sVal.CompareTo(eSliceType.CAPTURE_IMAGE.ToString()) == 0)
            {
                return eSliceType.CAPTURE_IMAGE;
            }
            else if(sVal.CompareTo(eSliceType.CONTINUE_CAPTURE.ToString()) == 0)
            {
                return eSliceType.CONTINUE_CAPTURE;
            }

            return eSliceType.UNKNOWN_SLICE_TYPE;
        }
        /// <summary>
        /// Same matching as ConvertSliceType; any other text becomes CAPTURE_MODE_NONE.
        /// </summary>
        private eCaptureMode ConvertCaptureMode(string strVal)
        {
            string sVal = strVal.ToUpper();
            if(sVal.CompareTo(eCaptureMode.EXPERT_TIME.ToString()) == 0)
            {
                return eCaptureMode.EXPERT_TIME;
            }
            else if(sVal.CompareTo(eCaptureMode.SMART_TIME.ToString()) == 0)
            {
                return eCaptureMode.SMART_TIME;
            }
            return eCaptureMode.CAPTURE_MODE_NONE;
        }
       
        /// <summary>
        /// Emits a status update for each executed slice, repeats included, followed by the
        /// commands for that slice's type. Slices are expanded in protocol order: segment, then
        /// repeat, then slice. It always returns true.
        /// </summary>
        private bool TranslateToScripts_Modified()
        {
            Scripts = string.Empty;
            ScriptsMappingList.Clear();
            int totalNumOfStep = 0;
            // The first pass counts every slice execution so that a percentage can be computed.
            // For example, one segment of 3 slices × 40 repeats plus one segment of 1 slice × 1
            // repeat gives 121. The division below only runs inside the innermost loop, so the
            // total is at least 1 whenever it divides.
            for(int iSegIndex = 0; iSegIndex < NumOfSegments; iSegIndex++)
            {
                for(int iLoopIndex = 0; iLoopIndex < SegmentArray[iSegIndex].iNumOfRepeats; iLoopIndex++)
                {
                    totalNumOfStep += SegmentArray[iSegIndex].iNumOfSlices;
                }
            }
            int completedSteps = 0;
            for(int iSegIndex = 0; iSegIndex < NumOfSegments; iSegIndex++)
            {
                for(int iLoopIndex = 0; iLoopIndex < SegmentArray[iSegIndex].iNumOfRepeats; iLoopIndex++)
                {
                    for(int iSliceIndex = 0; iSliceIndex < SegmentArray[iSegIndex].iNumOfSlices; iSliceIndex++)
                    {
                        //The message ID for each slice now incremenets over the entire protocol
                        SegmentArray[iSegIndex].SliceArray[iSliceIndex].MessageIndex = completedSteps;
                        // A slice is revisited on each repeat, so its MessageIndex ends up holding
                        // the step number of its last repeat.
                        completedSteps++;
                        //Put the message index above the lower 8 bits, and a percent complete in the lower 8 bits
                        int replyMessageId = (100 * (completedSteps) / totalNumOfStep) + (SegmentArray[iSegIndex].SliceArray[iSliceIndex].MessageIndex << 8);

                        // With 10 steps in total, the third step has MessageIndex 2 and
                        // completedSteps 3, so the reply id is 100*3/10 + (2 << 8) = 30 + 512 =
                        // 542. The percent reaches 100 only on the last step. The status record
                        // comes first for every step, even for a slice type the switch does not
                        // handle.
                        AddScriptMapping(eScriptID.updatechiprunstatus, 2, SegmentArray[iSegIndex].SliceArray[iSliceIndex].PCRCycleIndex, replyMessageId);
                        switch(SegmentArray[iSegIndex].SliceArray[iSliceIndex].SliceType)
                        {
                            case eSliceType.HOLD_TARGET:
                                //Could be 
                                // SetRamp()
                                // SetTemp(xx)
                                // Hold(xxx)
                                //Set TargetTemp and RampRate
                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Ramp_Rate, null);
                                // The wait flag goes with both the temperature and the hold
                                // commands, so the hold can follow the same rule as the setpoint.
                                AddScriptMapping(eScriptID.settemp, 2, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Target_Temperature, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Wait_For_Reach_Target);

                                AddScriptMapping(eScriptID.holdtemp, 2, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Holding_Time, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Wait_For_Reach_Target);
                                break;
                            case eSliceType.CAPTURE_IMAGE:
                                //Could be
                                // SetRamp or set temp
                                // Hold xxx
                                // Capture

                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Ramp_Rate, null);
                                AddScriptMapping(eScriptID.settemp, 2, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Target_Temperature, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Wait_For_Reach_Target);
                          
                                AddScriptMapping(eScriptID.holdtemp, 2, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Holding_Time, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Wait_For_Reach_Target);
                                // The capture command's second parameter is fixed at 0 here, while
                                // continuous capture passes the hold time instead.
                                AddScriptMapping(eScriptID.capture, 2, SegmentArray[iSegIndex].SliceArray[iSliceIndex].CaptureMode, 0);
                                break;
                            case eSliceType.CONTINUE_CAPTURE:
                                //Formation imaging, could be
                                //SetRamp
                                //SetTemp
                                //Capture + hold.
                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Ramp_Rate, null);
                                // Here the temperature is set without waiting, and the hold time
                                // travels with the capture command instead of a separate hold.
                                AddScriptMapping(eScriptID.settemp, 2, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Target_Temperature, false);
                                AddScriptMapping(eScriptID.capture, 2, SegmentArray[iSegIndex].SliceArray[iSliceIndex].CaptureMode, SegmentArray[iSegIndex].SliceArray[iSliceIndex].Holding_Time);
                                break;
                        }
                    }
                }
            }
            System.Diagnostics.Trace.WriteLine(Scripts);

            return true;
		}
		/// <summary>
		/// Always stores two parameters, whatever iNumberOfParameters says, so the declared count
		/// tells a reader how many of the two to use. For example, setramp declares 1 and carries
		/// null as its second. The return value is always 1.
		/// </summary>
		private int AddScriptMapping(eScriptID ScriptID, int iNumberOfParameters, object ObjParam1, object ObjParam2)
        {
            ScriptsMapping  ScriptMapping = new ScriptsMapping();
            ScriptMapping.iScriptID = (int)ScriptID;
            ScriptMapping.ScriptName = ScriptID.ToString();
            ScriptMapping.iNumberOfParameters = iNumberOfParameters;		
			
            ScriptMapping.ParameterList.Add(ObjParam1);
            ScriptMapping.ParameterList.Add(ObjParam2);
            ScriptsMappingList.Add(ScriptMapping);      
			
            return (1);
        }
        
		/// <summary>
		/// Writes one line per mapping as "[id(count)]name p1 p2 " and prints null parameters as 0,
		/// so a setramp entry ends in its ramp rate followed by 0.
		/// </summary>
		public string DumpScriptMappingList()
		{
			string strDump = "";
			
			IEnumerator listEnumerator = ScriptsMappingList.GetEnumerator();
			
			while(listEnumerator.MoveNext())
			{
				ScriptsMapping ScriptMapping = (ScriptsMapping)listEnumerator.Current;
				strDump = strDump + "[" + ScriptMapping.iScriptID.ToString() + "(" + ScriptMapping.iNumberOfParameters.ToString() + ")]";
				strDump = strDump + ScriptMapping.ScriptName + " ";
				IEnumerator paramEnumerator = ((ArrayList)ScriptMapping.ParameterList).GetEnumerator();
				while(paramEnumerator.MoveNext())
				{
					if(paramEnumerator.Current != null)
					{
						strDump = strDump + paramEnumerator.Current.ToString() + " ";
					}
					else
					{
						strDump += "0 ";
					}
				}
				strDump += "\n";
			}
			
			return strDump;
		}

		public int GetScriptsCount()
		{
			return ScriptsMappingList.Count;
		}

    }
}
