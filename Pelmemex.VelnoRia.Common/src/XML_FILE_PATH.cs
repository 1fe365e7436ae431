using System;
using System.IO;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// Paths of the application's XML settings files and the root names of its XML documents.
	/// The settings live in the Config folder beside the application.
	/// </summary>
	public static class XML_FILE_PATH
	{
		// folder of the settings files, no trailing separator
		public static readonly string ConfigPrefixPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
		public static readonly string strSystemXmlFile = Path.Combine(ConfigPrefixPath, "SysConfig.xml");
		public static readonly string strAppDataXmlfile = Path.Combine(ConfigPrefixPath, "AppData.xml");
		public static readonly string ThermoProtocolModelTemplatesXmlFile = Path.Combine(ConfigPrefixPath, "ThermoProtocolModels.xml");
		public static readonly string strThermoCompensationModels = Path.Combine(ConfigPrefixPath, "ThermoCompensationModels.xml");
		// folder of the error logs, ends with its separator
		public static readonly string LogFilePathName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log") + Path.DirectorySeparatorChar;

		public const string ChipDefinitionXmlRoot = "ChipDefinition_XML";
		public const string strProtocolXmlRoot = "Protocol_XML";
	}
}
