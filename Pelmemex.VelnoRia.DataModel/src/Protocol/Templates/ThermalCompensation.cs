/*
 * Reads a thermal compensation scheme from XML as a tree: a scheme holds numbered Compensation
 * children, and each compensation holds numbered Overshoot children. Every parse method steps into
 * its named child through the shared CXMLParser, reads attributes at that position, parses its own
 * children and steps back out. That way the cursor is back on the parent before the next sibling
 * is looked up. A missing required attribute makes a method return false but does not stop it, and
 * children that fail are left out without changing the parent's result.
 */
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	public class ThermalCompensationOvershoot
	{
		public enum XMLAtrrib
		{
			Index,
			Overshoot,
			Duration,
			RampRate,
			Wait,
		}

		public int nIndex;
		public double dOvershoot;
		int nDuration;
		public int nRampRate;
		public bool bWait;
		/// <summary>
		/// Shown by index, so lists display "1", "2" and so on.
		/// </summary>
		public override string ToString() { return nIndex.ToString(); }
		public int Duration
		{
			get { return nDuration; }
			set{nDuration = value; }
		}
		public int RampRate
		{
			get { return nRampRate; }
			set { nRampRate = value ; }
		}
		/// <summary>
		/// Returns before StepOut when the child is missing, because nothing was entered. Once
		/// inside, it reads all five attributes even after a failure, so that StepOut always runs.
		/// </summary>
		public bool ParseThermalCompensationOvershoot(CXMLParser XmlParser, string name)
		{
			bool bRet = true;

			if (!XmlParser.StepIntoChild(name))
			{
				return false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.Index.ToString(), ref nIndex))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.Overshoot.ToString(), ref dOvershoot))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.Duration.ToString(), ref nDuration))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.RampRate.ToString(), ref nRampRate))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.Wait.ToString(), ref bWait))
			{
				bRet = false;
			}
			XmlParser.StepOut();

			return bRet;
		}

		
	}

	public class ThermalCompensation
	{
		public enum XMLAtrrib
		{
			CompensationID,
			HoldOffset,
			RampRateToHold,
			WaitAfterOvershoot,
			NumberOfOvershoots,
			OvershootThreshold,
		}
		public enum XMLElements
		{
			Overshoot
		}


		public string strCompensationID;
		public double dHoldOffset;
		/// <summary>
		/// Initial values for a new object; the parse below reads RampRateToHold as a required
		/// attribute.
		/// </summary>
		public int nRampRateToHold = 10;
		public bool bWaitAfterOvershoot ;
		public int nOvershootThreshold = 10;
		public System.Collections.ArrayList arOvershoots = new System.Collections.ArrayList();

		public override string ToString() { return strCompensationID; }
		public bool ParseThermalCompensation(CXMLParser XmlParser, string name)
		{
			bool bRet = true;

			if (!XmlParser.StepIntoChild(name))
			{
				return false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.CompensationID.ToString(), ref strCompensationID))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.HoldOffset.ToString(), ref dHoldOffset))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.RampRateToHold.ToString(), ref nRampRateToHold))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.WaitAfterOvershoot.ToString(), ref bWaitAfterOvershoot))
			{
				bRet = false;
			}
			// Reset to 10 before the optional read, whose result is ignored, so a missing
			// attribute does not make the parse fail.
			nOvershootThreshold = 10;
			XmlParser.GetAttributeValue(XMLAtrrib.OvershootThreshold.ToString(), ref nOvershootThreshold);

			int nOvershoots = 0;
			// Optional count; 0 means no Overshoot children are read.
			XmlParser.GetAttributeValue(XMLAtrrib.NumberOfOvershoots.ToString(), ref nOvershoots);

			string sName;
			for (int i = 0; i < nOvershoots; i++)
			{
				// Children are numbered from 1, so i = 0 looks for "Overshoot1".
				sName = XMLElements.Overshoot.ToString() + (i + 1).ToString();
				ThermalCompensationOvershoot overshoot = new ThermalCompensationOvershoot();
                // Each overshoot steps back out itself, so the cursor is on this compensation
                // again for the next name.
                if (overshoot.ParseThermalCompensationOvershoot(XmlParser, sName))
                {
					arOvershoots.Add(overshoot);
				}
			}

			// Runs even when required attributes failed, so the caller's cursor is restored.
			XmlParser.StepOut();

			return bRet;
		}
	}



	public class ThermalCompensationScheme
	{
		public enum XMLAtrrib
		{
			ThermoCycler,
			Model,
			CompensationMethod,
			NumberOfCompensations
		}


		public enum XMLElements
		{
			Compensation
		}


		public string strThermoCycler;
		public string strModel;
		public string strCompensationMethod;
		public System.Collections.ArrayList arThermalCompensations = new System.Collections.ArrayList();

		public override string ToString() { return strCompensationMethod; }
		/// <summary>
		/// Same pattern as ThermalCompensation: required attributes only set the return value, and
		/// the optional count defaults to 0.
		/// </summary>
		public bool ParseCompensationModel(CXMLParser XmlParser, string name)
		{
			bool bRet = true;

			if (!XmlParser.StepIntoChild(name))
			{
				return false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.ThermoCycler.ToString(), ref strThermoCycler))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.Model.ToString(), ref strModel))
			{
				bRet = false;
			}
			if (!XmlParser.GetAttributeValue(XMLAtrrib.CompensationMethod.ToString(), ref strCompensationMethod))
			{
				bRet = false;
			}
			int nCompensations = 0;
			XmlParser.GetAttributeValue(XMLAtrrib.NumberOfCompensations.ToString(), ref nCompensations);

			string sName;
			for (int i = 0; i < nCompensations; i++)
			{
				sName = XMLElements.Compensation.ToString() + (i + 1).ToString();
				ThermalCompensation compensation = new ThermalCompensation();
				// A compensation that fails to parse is left out, and the scheme's result does not
				// change; its array holds only the ones that succeeded.
				if (!compensation.ParseThermalCompensation(XmlParser, sName))
				{
				}
				else
				{
					arThermalCompensations.Add(compensation);
				}
			}

			XmlParser.StepOut();

			return bRet;
		}
	}


}
