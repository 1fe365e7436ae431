using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>Summary description for ProtocolSystemConfiguration.</summary>
    public class ProtocolSystemConfiguration
    {
        /// <summary>deprecated - Minimum allowable temperature for instrument</summary>
        public double TemperatureMin = 0;
        /// <summary>deprecated - The default temperature for each protocol</summary>
        public double DefaultTemperature;
        /// <summary>deprecated - The default ramp rate for each protocol point</summary>
        public double DefaultRampRate;
        /// <summary>deprecated - Amount of tolerance in degree in sample reading to be considered acceptable for recording</summary>
        public double ReadingTolerance;
        /// <summary>deprecated - How long to wait before taking a temperature reading after reaching set point</summary>
        public double ReadingDelay;
        /// <summary>deprecated - The time before sample temperature change value expired</summary>
        public int TemperatureExpiredTime;
        /// <summary>collection of supported ramp rate (name/rate pair)</summary>
        public List<RampRateDefinition> RampRates = new List<RampRateDefinition>();
        /// <summary> turn this flag on if system support camera </summary>
        public bool SupportsCamera = true;
        /// <summary>deprecated - maximum allowable temperature for instrument</summary>
        public double TemperatureMax = 100.0;
        /// <summary>the name of the system instrument (e.g. VelnoRia)</summary>
        public string ModelName = string.Empty;
        /// <summary>the serial number of the system instrument (e.g. 12pm101711)</summary>
        public string SerialNumber = string.Empty;



        /// <summary> retrieve rate definition by rate in hundredth of a degree </summary>
        /// <param name="rate">ramp rate as integer - hundreds of a degree</param>
        /// <returns></returns>
        public RampRateDefinition GetRampRate(int rate)
        {
            // find the definition that matches the rate
            foreach (RampRateDefinition rampDef in RampRates)
            {
                if (rampDef.StoredRampRate == rate)
                    return rampDef;
            }

            // no match found -- return null
            return null;
        }

        /// <summary> retrieve rate definition by rate in hundredth of a degree, but clip it to the boundaries if outside </summary>
        /// <param name="rate">ramp rate as integer - hundreds of a degree</param>
        /// <returns></returns>
        public RampRateDefinition GetClippedRampRate(int rate)
        {
            // retrieve max and min storedRampRates
            int minRate = int.MaxValue;
            int maxRate = int.MinValue;
            foreach (RampRateDefinition rampDef in RampRates)
            {
                minRate = Math.Min(rampDef.StoredRampRate, minRate);
                maxRate = Math.Max(rampDef.StoredRampRate, maxRate);
            }

            // clip to min or max if outside the range
            if (rate < minRate)
                return GetRampRate(minRate);
            else if (rate > maxRate)
                return GetRampRate(maxRate);

            // not needed, since it's in the range
            return null;
        }

        /// <summary>
        /// determine if this ramp rate is within the supported range of this instrument
        /// </summary>
        /// <param name="rate">ramp rate as integer - hundreds of a degree</param>
        /// <returns>true if in range; false otherwise</returns>
        public bool IsRampRateInRange(int rate)
        {
            // retrieve max and min storedRampRates
            int minRate = int.MaxValue;
            int maxRate = int.MinValue;
            foreach (RampRateDefinition rampDef in RampRates)
            {
                minRate = Math.Min(rampDef.StoredRampRate, minRate);
                maxRate = Math.Max(rampDef.StoredRampRate, maxRate);
            }

            // check to see if the rate falls within the range
            if (rate < minRate || rate > maxRate)
                return false;

            return true;
        }

        /// <summary> internal class to hold available ramp rates for this instrument configuration </summary>
        public class RampRateDefinition
        {
            /// <summary> ActualRampRate </summary>
            public double ActualRampRate;
            /// <summary> StoredRampRate </summary>
            public int StoredRampRate;
            /// <summary> The name of the RampRate </summary>
            public string Name = string.Empty;
            /// <summary> (Optional) User friendly display name of ramp rate </summary>
            public string DisplayName = string.Empty;

            /// <summary> ToString : overriding </summary>
            public override string ToString()
            {
                return Name;
            }
        }	// end of class RampRateDefinition

        /// <summary> Initialize this class with settings from the default system config file </summary>
        public void LoadSystemConfiguration()
        {
            // first get the location of the system config file
            XmlDocument xmlDoc = new XmlDocument();

            // try to load the non-encrypted xml file first
            // if that doesn't work, then try loading the xmx file (encrypted)
            // this allows us to use the xml file for easier customization during
            // development and the xmx file (encrypted) in the actual product
            string systemConfigFileName = XML_FILE_PATH.strSystemXmlFile;
            if (File.Exists(systemConfigFileName))
            {
                xmlDoc.Load(systemConfigFileName);
            }
            else // try the xmx file
            {
                systemConfigFileName = systemConfigFileName.ToUpper().Replace(".XML", ".XMX");
                if (!File.Exists(systemConfigFileName))
                    throw new Exception("Could not location system configuration file: " + systemConfigFileName);
                string strXml = string.Empty;
                using (FileStream fsCfgFile = new FileStream(systemConfigFileName,
                    FileMode.Open, FileAccess.Read))
                { strXml = Cipher.ReadEncodedFile(fsCfgFile, Cipher.Scheme.VelnoriaScheme); }
                xmlDoc.LoadXml(strXml);
            }

            // populate the values loaded from the xml document
            LoadSystemConfigurationFromXmlDocument(xmlDoc);
        }

        /// <summary> Initialize this class with settings from the given system config file </summary>
        public void LoadSystemConfiguration(string systemConfigFile)
        {
            // first get the location of the system config file
            XmlDocument xmlDoc = new XmlDocument();

            // try to load the non-encrypted xml file first
            // if that doesn't work, then try loading the xmx file (encrypted)
            // this allows us to use the xml file for easier customization during
            // development and the xmx file (encrypted) in the actual product
            if (File.Exists(systemConfigFile))
            {
                xmlDoc.Load(systemConfigFile);
            }
            else // try the xmx file
            {
                systemConfigFile = systemConfigFile.ToUpper().Replace(".XML", ".XMX");
                if (!File.Exists(systemConfigFile))
                    throw new Exception("Could not location system configuration file: " + systemConfigFile);
                string strXml = string.Empty;
                using (FileStream fsCfgFile = new FileStream(systemConfigFile,
                    FileMode.Open, FileAccess.Read))
                { strXml = Cipher.ReadEncodedFile(fsCfgFile, Cipher.Scheme.VelnoriaScheme); }
                xmlDoc.LoadXml(strXml);
            }

            // populate the values loaded from the xml document
            LoadSystemConfigurationFromXmlDocument(xmlDoc);
        }

        private void LoadSystemConfigurationFromXmlDocument(XmlDocument xmlDoc)
        {
            // validate the config file and required nodes
            if (xmlDoc == null)
                throw new Exception("No system configuration xml defined");

            // check to see if the instrument supports a camera
            XmlNode cameraNode = xmlDoc.SelectSingleNode("//SysConfig_XML/Camera");
            SupportsCamera = (cameraNode != null);

            XmlNode thermoCyclerNode = xmlDoc.SelectSingleNode(
                "//SysConfig_XML/Instruments/ThermoCycler");
            if (thermoCyclerNode == null)
                throw new Exception("Could not locate ThermoCycler element in system configuration xml file.");

            // validate required attributes
            if (thermoCyclerNode.Attributes["dMaximumTemperature"] == null)
                throw new Exception("Could not locate maximum temperature attribute in system configuration xml file.");
            if (thermoCyclerNode.Attributes["dMinimumTemperature"] == null)
                throw new Exception("Could not locate minimum temperature attribute in system configuration xml file.");
            if (thermoCyclerNode.Attributes["ModelName"] == null)
                throw new Exception("Could not locate model name attribute in system configuration xml file.");

            // retrieve required attributes
            double dMaximumTemperature = Convert.ToDouble(
                thermoCyclerNode.Attributes["dMaximumTemperature"].Value,
                System.Globalization.CultureInfo.InvariantCulture);
            double dMinimumTemperature = Convert.ToDouble(
                thermoCyclerNode.Attributes["dMinimumTemperature"].Value,
                System.Globalization.CultureInfo.InvariantCulture);
            ModelName = thermoCyclerNode.Attributes["ModelName"].Value;

            // stored in the object
            TemperatureMax = dMaximumTemperature;
            TemperatureMin = dMinimumTemperature;

            // retrieve optional values
            if (thermoCyclerNode.Attributes["SerialNo"] != null)
                SerialNumber = thermoCyclerNode.Attributes["SerialNo"].Value;

            // load other user configurable settings
            // these are all optional, so use the defaults if nothing is given
            // but don't fail if we can't find any given settings
            try
            {
                if (thermoCyclerNode.Attributes["dDefaultTemperature"] != null)
                    DefaultTemperature = Convert.ToDouble(
                        thermoCyclerNode.Attributes["dDefaultTemperature"].Value,
                        System.Globalization.CultureInfo.InvariantCulture);

                if (thermoCyclerNode.Attributes["dDefaultRampRate"] != null)
                    DefaultRampRate = Convert.ToDouble(
                        thermoCyclerNode.Attributes["dDefaultRampRate"].Value,
                        System.Globalization.CultureInfo.InvariantCulture);

                if (thermoCyclerNode.Attributes["dReadingTolerance"] != null)
                    ReadingTolerance = Convert.ToDouble(
                        thermoCyclerNode.Attributes["dReadingTolerance"].Value,
                        System.Globalization.CultureInfo.InvariantCulture);

                if (thermoCyclerNode.Attributes["dReadingDelay"] != null)
                    ReadingDelay = Convert.ToDouble(
                        thermoCyclerNode.Attributes["dReadingDelay"].Value,
                        System.Globalization.CultureInfo.InvariantCulture);

                if (thermoCyclerNode.Attributes["iTemperatureExpiredTime"] != null)
                    TemperatureExpiredTime = Convert.ToInt32(
                        thermoCyclerNode.Attributes["iTemperatureExpiredTime"].Value);
            }
            catch { }

            // retrieve supported ramp rates from their own xml file
            XmlDocument rampRatesDoc = new XmlDocument();

            // find the ramp rate configuration file that was installed based on the model name
            string rampRateConfigFileName =
                Path.Combine(XML_FILE_PATH.ConfigPrefixPath, ModelName + "_RampRates.xml");
            if (File.Exists(rampRateConfigFileName))
            {
                rampRatesDoc.Load(rampRateConfigFileName);
            }
            else // try the xmx file
            {
                rampRateConfigFileName = Path.ChangeExtension(rampRateConfigFileName.ToUpper(), ".XMX");
                if (!File.Exists(rampRateConfigFileName))
                    throw new Exception("Could not locate system ramp rate file");
                string strXml = string.Empty;
                using (FileStream fsCfgFile = new FileStream(rampRateConfigFileName,
                    FileMode.Open, FileAccess.Read))
                { strXml = Cipher.ReadEncodedFile(fsCfgFile, Cipher.Scheme.VelnoriaScheme); }
                rampRatesDoc.LoadXml(strXml);
            }

            // find Rates element and iterate over child <Rate> elements
            XmlNode ratesNode = rampRatesDoc.SelectSingleNode("//RampRatesConfiguration/Rates");
            if (ratesNode == null)
                throw new Exception("Could not locate Rates element in thermocycler configuration xml file.");

            RampRates.Clear();
            foreach (XmlNode rateNode in ratesNode.ChildNodes)
            {
                if (rateNode.NodeType != XmlNodeType.Element)
                    continue;

                // create new rate definition
                RampRateDefinition rampDef = new RampRateDefinition();

                // retrieve properties
                XmlNode nodeActual = rateNode.SelectSingleNode("ActualRampRate");
                if (nodeActual != null && nodeActual.FirstChild != null)
                    rampDef.ActualRampRate =
                        Convert.ToDouble(nodeActual.FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture);
                XmlNode nodeStored = rateNode.SelectSingleNode("StoredRampRate");
                if (nodeStored != null && nodeStored.FirstChild != null)
                    rampDef.StoredRampRate = Convert.ToInt32(nodeStored.FirstChild.Value);
                XmlNode nodeName = rateNode.SelectSingleNode("Name");
                if (nodeName != null && nodeName.FirstChild != null)
                    rampDef.Name = nodeName.FirstChild.Value;
                XmlNode nodeDisplayName = rateNode.SelectSingleNode("DisplayName");
                if (nodeDisplayName != null && nodeDisplayName.FirstChild != null)
                    rampDef.DisplayName = nodeDisplayName.FirstChild.Value;
                else
                    rampDef.DisplayName = rampDef.Name;

                // store in our collection
                RampRates.Add(rampDef);
            }
        }

    }	// end of class ProtocolSystemConfiguration
}	// end of namespace Pelmemex.VelnoRia.Common
