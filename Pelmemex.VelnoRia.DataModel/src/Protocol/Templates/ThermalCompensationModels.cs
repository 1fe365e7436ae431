/*
 * Loads thermal compensation schemes from the configured model XML file and looks up one
 * compensation by ID across all of them. ReadThermalCompensationModelFile parses the file, keeps
 * its optional header, and appends each numbered scheme that parses to arCompensationSchemes.
 * GetCompensation searches that list, so it finds nothing until a read has added schemes. Each
 * read appends, so a second call adds the schemes again, and the first match wins.
 */
using System;
using System.Collections;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    public class ThermalCompensationModels
    {

        public enum XMLAtrrib
        {
            NumberOfCompensationSchemes,
        }


        public enum XMLElements
        {
            ThermoCompensationModels_XML,
            SystemCompensationForPCRProtocol,
            CompensationScheme,
        }


        public ArrayList arCompensationSchemes = new ArrayList();
        private PelmemexXmlHeaderInfo m_XmlHeaderInfo;

        public PelmemexXmlHeaderInfo ProtocolHeaderInfo
        {
            get
            {
                return m_XmlHeaderInfo;
            }
        }

        public ThermalCompensation GetCompensation(string strScheme)
        {
            // Searches the schemes in list order and each scheme's compensations in order,
            // returning the first whose strCompensationID equals strScheme under string.Compare,
            // which is case-sensitive and culture-aware. Returns null when none match.
            for (int n = 0; n < arCompensationSchemes.Count; n++)
            {
                ThermalCompensationScheme cmpScheme = (ThermalCompensationScheme)arCompensationSchemes[n];
                for (int k = 0; k < cmpScheme.arThermalCompensations.Count; k++)
                {
                    ThermalCompensation comp = (ThermalCompensation)cmpScheme.arThermalCompensations[k];
                    if (string.Compare(comp.strCompensationID, strScheme) == 0)
                    {
                        return comp;
                    }
                }

            }
            return null;
        }


        public bool ReadThermalCompensationModelFile()
        {
            string strModelXmlFile = XML_FILE_PATH.strThermoCompensationModels;
            CXMLParser XmlParser = new CXMLParser();
            // A parse that reports failure is logged, while a thrown exception is swallowed
            // without logging. Either way the method returns false and adds no schemes.
            try
            {
                if (!XmlParser.ParseXMLFile(strModelXmlFile, XMLElements.ThermoCompensationModels_XML.ToString()))
                {
                    ErrorHandle.ErrorHandlingManager.ErrorLog(ErrorHandle.eAcqERROR.eFAILTOOPENCFGFILE_BASE,
                        "Failed to process " + strModelXmlFile + " with Root =" + XMLElements.ThermoCompensationModels_XML.ToString());
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            // The Info header is optional. It is read before the scheme group, so it stays set
            // even when the group is missing and false is returned.
            if (XmlParser.HasChildNode("Info"))
                m_XmlHeaderInfo = XmlParser.ReadHeaderInfo();
            CXMLElement pSchemeGroupNode = XmlParser.FindChildNode(XMLElements.SystemCompensationForPCRProtocol.ToString());
            if (pSchemeGroupNode == null)
            {
                return false;
            }
            // Makes the scheme group the parser's root, so the count attribute and the numbered
            // scheme elements are looked up under it.
            XmlParser.CurrentRootNode = pSchemeGroupNode;

            int nSchemeCnt = 0;
            // The returned flag is ignored, so a missing count leaves 0: no schemes are read and
            // the method still returns true.
            XmlParser.GetAttributeValue(XMLAtrrib.NumberOfCompensationSchemes.ToString(), ref nSchemeCnt);
            for (int i = 1; i <= nSchemeCnt; i++)
            {
                // Scheme elements are numbered from 1; a count of 2 reads CompensationScheme1 and
                // CompensationScheme2. A scheme that fails to parse is skipped and does not change
                // the result.
                string strSliceLabel = XMLElements.CompensationScheme.ToString() + i.ToString();
                ThermalCompensationScheme cmpScheme = new ThermalCompensationScheme();
                if (cmpScheme.ParseCompensationModel(XmlParser, strSliceLabel))
                {
                    this.arCompensationSchemes.Add(cmpScheme);
                }

            }
            return true;
        }
    }

}
