/*
 * Loads thermal protocol model templates from an XML file through CXMLParser.
 * ReadProtocolModelFile parses the file and reads optional header info. It then makes the
 * requested model node the parser's current root and reads default ramp rates, a default
 * temperature range and a numbered list of models from it. Each ProtocolModelRampRate parses one
 * ramp rate child. Each model gets a copy of the default ramp rates before it parses its own node.
 * Results stay in the public fields of the instance.
 */
using System;
using System.Collections;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	#region ProtocolModelRamRate Class definition 

	[Serializable]
	public class ProtocolModelRampRate
	{
		public enum XMLAtrrib
		{
			RampRate,
			Slope
		};

		private string strName = null;
		private int nRampRate;
		private double dSlope;

		/// <summary>
		/// Returns false without touching the fields when the named child is missing. Once the
		/// child is found, the attribute reads are not checked, so success is reported even if
		/// RampRate or Slope is absent. StepOut must follow StepIntoChild so the parser is back on
		/// the parent node for the caller's next lookup.
		/// </summary>
		public bool ParseRampRate(CXMLParser XmlParser, string name)
		{
			//step into the node
			if (!XmlParser.StepIntoChild(name))
				return false;
			strName = name;

			XmlParser.GetAttributeValue(XMLAtrrib.RampRate.ToString(), ref nRampRate);
			XmlParser.GetAttributeValue(XMLAtrrib.Slope.ToString(), ref dSlope);

			XmlParser.StepOut();
			return true;
		}

		public string Name
		{
			get { return strName; }
			set { strName = value; }
		}
		public int Rate
		{
			get { return nRampRate; }
			set { nRampRate = value; }
		}
		public double Slope
		{
			get { return dSlope; }
			set { dSlope = value; }
		}
	};

	#endregion ProtocolModelRamRate Class definition

	public class ProtocolModelTemplates
	{
		#region name spaces specific to this class
		public enum XMLAtrrib {
			nNumberOfRampRates,
			NumOfModels,
			dMinTemperature,
			dMaxTemperature
		}
		public enum XMLElements
		{
			ThermoProtocolModel_XML,
		  	Models,
			DefaultRampRates,
			RampRate,
			Model,
			DefaultTemperatureRange
		}
		public struct TempRange {
			public double dMinTemperature;
			public double dMaxTemperature;
		};
	
		#endregion

		#region public variables
		/// <summary>
		/// Holds ProtocolModelTemplate objects. Reading appends without clearing, so a second read
		/// on the same instance adds to the earlier models.
		/// </summary>
		public ArrayList arModels = new ArrayList();
		/// <summary>
		/// Null until a DefaultRampRates node is read. Slots whose RampRateN child is missing stay
		/// null.
		/// </summary>
		public ProtocolModelRampRate[] arDefaultRampRates;
		public TempRange rangeTemps;
		public PelmemexXmlHeaderInfo ProtocolHeaderInfo
		{
			get { return m_XmlHeaderInfo; }
		}
		#endregion

		#region protected variables
		private PelmemexXmlHeaderInfo m_XmlHeaderInfo;
		#endregion

		#region private functions
		/// <summary>
		/// Only logs the failure; the caller decides whether to return false.
		/// </summary>
		private void ReportXMLParseError(string element, string attribute, string file)
		{
			ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to read " + element + "->" + attribute + " in " + file);
		}
		#endregion

		#region public functions
		public bool ReadProtocolModelFile()
		{
			return ReadProtocolModelFile("Models");
		}

		/// <summary>
		/// Uses the fixed template file path; the parameterless overload passes "Models" as the
		/// node name.
		/// </summary>
		public bool ReadProtocolModelFile(string xmlModelNode)
		{
			bool bSuccess = ReadProtocolModelFile(XML_FILE_PATH.ThermoProtocolModelTemplatesXmlFile, xmlModelNode);
			return bSuccess;
		}

		public bool ReadProtocolModelFile(string strPath, string xmlModelNode)
		{
			///////////////////////////////////////
			/// Parse the xml file
			CXMLParser XmlParser = new CXMLParser();
			// Any exception from parsing is caught and turned into false without logging, unlike
			// the parse-failure path inside the try.
			try
			{
				if (!XmlParser.ParseXMLFile(strPath, XMLElements.ThermoProtocolModel_XML.ToString()))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ERROR_FILE_PARSE, "Failed to process " + strPath + " with Root =" + XMLElements.ThermoProtocolModel_XML.ToString());
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

			//////////////////////////////////////////
			/// file header info
			if (XmlParser.HasChildNode("Info"))
			{
				// Without an Info child the header keeps whatever it held before, which is null on
				// a fresh instance.
				m_XmlHeaderInfo = XmlParser.ReadHeaderInfo();
			}

			//////////////////////////////////////////
			/// default rates info
			CXMLElement Root;
			if ((Root = XmlParser.FindChildNode(xmlModelNode)) == null)
			{
				return false;
			}
			// Later StepIntoChild and GetAttributeValue calls work relative to this node,
			// including the NumOfModels read further down.
			XmlParser.CurrentRootNode = Root;

			if (XmlParser.StepIntoChild(XMLElements.DefaultRampRates.ToString()))
			{
				int nNumberOfRampRates = 0;
				if (!XmlParser.GetAttributeValue(XMLAtrrib.nNumberOfRampRates.ToString(), ref nNumberOfRampRates))
				{
					ReportXMLParseError(XMLElements.DefaultRampRates.ToString(), XMLAtrrib.nNumberOfRampRates.ToString(), strPath);
					return false;
				}

				///allocate the space
				arDefaultRampRates = new ProtocolModelRampRate[nNumberOfRampRates];

				//////////////////////////////////////////
				/// parse the ramp rates and slope info
				for (int i = 0; i < nNumberOfRampRates; i++)
				{
					// Child names are 1-based while the array is 0-based. With nNumberOfRampRates
					// 3, the children RampRate1, RampRate2 and RampRate3 fill indices 0, 1 and 2.
					string element = XMLElements.RampRate.ToString() + (i + 1).ToString();
					if (arDefaultRampRates[i] == null)
					{
						ProtocolModelRampRate rate = new ProtocolModelRampRate();
						if (rate.ParseRampRate(XmlParser, element))
						{
							arDefaultRampRates[i] = rate;
						}
					}
				}
				XmlParser.StepOut();
			}

			//////////////////////////////////////////
			/// Range temperatures
			if (XmlParser.StepIntoChild(XMLElements.DefaultTemperatureRange.ToString()))
			{
				//set min and max temperature
				XmlParser.GetAttributeValue(XMLAtrrib.dMaxTemperature.ToString(), ref rangeTemps.dMaxTemperature);
				XmlParser.GetAttributeValue(XMLAtrrib.dMinTemperature.ToString(), ref rangeTemps.dMinTemperature);

				XmlParser.StepOut();
			}
			else
			{
				// A missing range node sets both limits to 0.0 rather than keeping earlier values.
				rangeTemps.dMaxTemperature = 0.0;
				rangeTemps.dMinTemperature = 0.0;
			}

			//////////////////////////////////////////////////////
			/// Parse the model
			int nNumberOfModels = 0;
			// Returning false here happens after the ramp rates and range are already stored, so a
			// false result can leave those fields filled.
			if (!XmlParser.GetAttributeValue(XMLAtrrib.NumOfModels.ToString(), ref nNumberOfModels))
			{
				ReportXMLParseError(XMLElements.Models.ToString(), XMLAtrrib.NumOfModels.ToString(), strPath);
				return false;
			}

			for (int i = 1; i <= nNumberOfModels; i++)
			{
				// Models are read as Model1 through ModelN. A model whose parse fails is skipped
				// and later ones still load, so arModels can end up with fewer than NumOfModels
				// new entries.
				string element = XMLElements.Model.ToString() + i.ToString();
				ProtocolModelTemplate model = new ProtocolModelTemplate();
				// Each model starts from the default ramp rates before its own node is parsed.
				if (arDefaultRampRates != null)
					model.CopyRampRates(arDefaultRampRates);
				if (model.ParseModel(XmlParser, element))
				{
					arModels.Add(model);
				}
			}

			return true;
		}
		#endregion
	};
}
