/*
 * Describes one preset step: its type, script, thermal protocol files, editor key and estimated
 * length, stored in XML as xs:duration text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Pelmemex.Apps.VelnoriaX.Presets
{
    /// <summary>
    /// XmlSerializer writes these by name, so renaming a member breaks existing preset files.
    /// </summary>
    public enum StepType
    {
        PRIME = 0, DISPENSE, LOAD, AMPLIFY, LOAD_AND_AMPLIFY, SINGLE_STEP, COMPLETED, NONE
    }

    public class PresetStep
    {
        public StepType StepType { get; set; }

        [XmlIgnore]
        public TimeSpan EstmatedLength { get; set; }

        [System.ComponentModel.Browsable(false)]
        [XmlElement(DataType = "duration", ElementName = "EstmatedLength")]
        public string EstimatedLengthString
        {
            get => XmlConvert.ToString(EstmatedLength);
            set => EstmatedLength = String.IsNullOrEmpty(value) ? new TimeSpan() : XmlConvert.ToTimeSpan(value);
        }

        
        public string Script { get; set; }

        public List<string> PartialThermalProtocolFiles { get; set; }

        public string CompleteThermalProtocolFile { get; set; }

        public String EditorKey { get; set; }

        #region Ctors
        /// <summary>
        /// XmlSerializer uses this constructor, so a step without a StepType element loads as NONE.
        /// </summary>
        public PresetStep()
        {
            StepType = StepType.NONE;
        }

        public PresetStep(StepType type)
        {
            StepType = type;
        }

        #endregion

    }
}
