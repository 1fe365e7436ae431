/*
 * Lowercase protocol command keywords, a record tying a script to its ID, name, instruction ID and
 * parameters, and a unit linking an instruction ID to a function name with two untyped parameters.
 */
using System;
using System.Collections;

namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    public class ProtocolScript
    {
        #region public static constant
        public static string SetTemperature = "settemp";
        public static string SetRamp        = "setramp" ;
        public static string HoldTemperature= "holdtemp";
        public static string CaptureImage   = "capture" ;
        public static string UpdateChipRunStatus = "updatechiprunstatus" ;
        #endregion
    }

	public class ScriptsMapping
	{
		public int iNumberOfParameters = 0;
		public int iScriptID           = 0;
		public string ScriptName       = null;
		public int InstructionID       = 0;
		/// <summary>
		/// Starts empty rather than null; nothing shown keeps iNumberOfParameters equal to its
		/// count.
		/// </summary>
		public ArrayList ParameterList = new ArrayList();
	}

	public class InstructionMappingUnit
	{
		#region data members
		public String MappedFunctionName;
		public int InstructionID;
		public object Param1 = null;
		public object Param2 = null;
		#endregion
	}
}
