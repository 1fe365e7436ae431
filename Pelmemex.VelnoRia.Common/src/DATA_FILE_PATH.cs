using System;
using System.IO;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// Folders of the application's data files: chip definitions and the saved default settings.
	/// They live beside the application, next to the Config folder of XML_FILE_PATH; no trailing separator.
	/// </summary>
	public static class DATA_FILE_PATH
	{
		private static readonly string DataPrefixPath = AppDomain.CurrentDomain.BaseDirectory;
		private static readonly string DefaultsPrefixPath = Path.Combine(DataPrefixPath, "Defaults");

		public static readonly string ChipDefinitionDirectory = Path.Combine(DataPrefixPath, "ChipDefinitions");
		public static readonly string DefaultChipRunCommentsAcceleratorKeysDirector = Path.Combine(DefaultsPrefixPath, "ChipRunComments");
		public static readonly string DefaultGenoTypeLabelDirectory = Path.Combine(DefaultsPrefixPath, "GenoTypeLabels");
		public static readonly string DefaultMeltingCurveAnalysisDirectory = Path.Combine(DefaultsPrefixPath, "MeltingCurveAnalysis");
		public static readonly string DefaultReagentMappingDirectory = Path.Combine(DefaultsPrefixPath, "ReagentMappings");
		public static readonly string DefaultSampleMappingDirectory = Path.Combine(DefaultsPrefixPath, "SampleMappings");
		public static readonly string DefaultPlateMappingDirectory = Path.Combine(DefaultsPrefixPath, "PlateMappings");

		/// <summary>
		/// Creates the folders that files are saved into, where missing.
		/// </summary>
		public static void InitAppDirectories()
		{
			Directory.CreateDirectory(DefaultReagentMappingDirectory);
			Directory.CreateDirectory(DefaultSampleMappingDirectory);
			Directory.CreateDirectory(DefaultPlateMappingDirectory);
		}
	}
}
