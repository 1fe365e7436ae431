using System;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    #region public enum eContainerType
    [Serializable]
    public enum eContainerType
    {
        SBSPlate = 0,
        FICC = 1,
        SBS96MicroLitreVolume = 2,
        Plate = SBSPlate,
        Plate384 = SBSPlate,
        PlateFormat = SBSPlate,
        ChipDefinition = FICC
    }
    #endregion

    #region public enum eContainerFormat
    [Serializable]
    public enum eContainerFormat
    {
        SBS96 = 0,
        SBS384 = 1,
        SBS1536 = 2,
        SBS384Mod = 3,
        DID96 = 4,
        D48 = 5,
        Undefined = 6,
        Unknown = Undefined
    }
    #endregion

    #region public enum eImmunoSampleType
    public enum eImmunoSampleType
    {
        Unknown,
    }
    #endregion

    #region public enum eDNASampleType
    public enum eDNASampleType
    {
        Blank,
        NAC,
        NTC,
        Unknown,
        Reference,
        Standard,
        Control
    }
    #endregion

    #region public enum eImmunoComponentType
    [Serializable]
    public enum eImmunoComponentType
    {
        [Description("Blank")]
        Blank,
        [Description("Capture")]
        Capture,
        [Description("Detection")]
        Detection,
        [Description("Antigen")]
        Antigen,
        [Description("Unknown")]
        Unknown,
        [Description("MBA Mix")]
        MBA_MIX
    }
    #endregion

    #region public enum eImmunoReagentType
    public enum eImmunoReagentType
    {
        [Description("Blank")]
        Blank,
        [Description("Capture")]
        Capture,
        [Description("Detection")]
        Detection
    }
    #endregion

    #region public enum eConcentrationUnit
    [Serializable]
    public enum eConcentrationUnit
    {
        [Description("mg/ml")]
        mg_per_ml = 0,
        [Description("ug/ml")]
        ug_per_ml,
        [Description("ng/ml")]
        ng_per_ml,
        [Description("pg/ml")]
        pg_per_ml,
        [Description("nM")]
        nM,
        [Description("pM")]
        pM,
        [Description("uM")]
        uM,
        [Description("mM")]
        mM,
        [Description("M")]
        M
    }
    #endregion

    #region public enum eDetectorType
    public enum eDetectorType
    {
        Test,
        NRC,
        Reference,
        Blank,
        Control
    }
    #endregion

    #region public enum AnnotationMatchType
    // identifies where annotations matches were found and in the case of
    // a match being found, which type of container is associated with
    // the match
    public enum AnnotationMatchType
    {
        None = 0,
        Reagent = 1,
        Sample = 2,
        ReagentAndSample = 3
    }
    #endregion

    #region public enum MeltingCurveCallDefinition
    [Serializable]
	public enum MeltingCurveCallDefinition
	{
		Blank = -4,			
		Invalid = -3,
		NTC = -2,
		NoCall = -1,
		Type1 = 0,
		Type2 = 1,
		Type3 = 2,
		Type4 = 3,
		Type5 = 4,
		Type6 = 5,
		Type7 = 6,
		Type8 = 7,
		Type9 = 8,
		Type10 = 9,
	}
#endregion

	#region public enum SNPCallDefinition
	[Serializable]
	public enum SNPCallDefinition
	{
		Blank = -1,
		Allele11,
		Allele12,
		Allele22,
		NTC,
		NoCall,
		Invalid,
		CallNum
	}
#endregion
	
	#region public enum CNVCallDefinition
	public enum CNVCallDefinition
	{
		Blank = -3,
		NoCall,
		Invalid,
		Resolve = Blank
	}
	#endregion	
	
	#region public enum VelnoRiaApplications : flag
	// defines the aaplications that we have
	// terminology notice - the workload manager uses the term application to
	// indicate top level user application such as gene expression or snp
	// and the label manager uses the concept of view to indicate
	// top level user applications - these two concepts are different but currently,
	// we use the terms so that they are identical and so can be used
	// to map between the two
	[Serializable]
    public enum VelnoRiaApplications
    {
        None = 0,
        GeneExpression = 1,
        SNP = 2,
        DID = 4,
        ImmunoMatrix = DID + 4, // ImmunoMatrix = DID + ELISA
        MeltingCurve = 16,
        ThermalOnly = 32,
        SingleCell = 64,
        CopyNumberVariation_ddCt = 128
    }
    #endregion

	#region public enum AlleleAxis
	[Serializable]
	public enum AlleleAxis
	{
		X = 0,			// X Axis index
		Y = 1,			// Y Axis index
	}
#endregion

	#region public enum SurfaceType
	public enum SurfaceType
	{
		Poly2D = 0,			// poly 2 chip (currently the production chip for immuno and RTPCR)
		Poly2D_3				// Poly 2.3 chip (currently used for Flexible Dilution Immunochip / 12-Plex Chip)

	}
	#endregion

	#region public enum ChipIteratorOrdering
	public enum ChipIteratorOrdering
	{
		ChamberOrder,
		InletOrder
	}
	#endregion
    
	#region public enum Genotyping Analysis Method
	[Serializable]
	public enum MeltingCurveGenotypingAnalysisMethod
	{
		None = -1,
		UnlabeledProbe,
		AmpliconTmShift
	}
	#endregion

    #region public enum MeltingCurveAnalysisType
    [Serializable]
    public enum MeltingCurveAnalysisType
    {
        None = -1,
        TmAnalysis,
        MutantDetection,
        GenotypingDiploid,
        GenotypingPolyploid
    }
    #endregion

    #region public enum CalculationType
    public enum CalculationType
    {
        Interpolation = 0,
        Normalization,
    }
    #endregion
    
	#region public struct _DyeDefaultAutoExposure
	[Serializable]
	public struct _DyeDefaultAutoExposure
	{
		public double dPassiveReferenceDefaultExposureTime;
		public double dTargetInitialUpperIntensity;
		public double dTargetInitialDesiredIntensity;
		public double dTargetInitialLowerIntensity;
	}
	#endregion
}
