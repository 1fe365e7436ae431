/*
 * Checks a protocol template against structural and temperature rules and reports the first broken
 * rule. ValidateProtocol runs the checks in a fixed order: base structure, PCR/MCA order,
 * temperature drops, then two more checks only for constrained models. Each check throws
 * ProtocolException, which stops the remaining checks and is shown in an error message box before
 * false is returned.
 */
using System;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    public class ProtocolValidator
    {
        ProtocolModelTemplate modelTemplate = null;


        public ProtocolValidator(ProtocolModelTemplate template)
        {
            this.modelTemplate = template;
        }

        /// <summary>
        /// Only ProtocolException is caught; any other exception passes to the caller. A null
        /// template is reported the same way as a rule failure.
        /// </summary>
        public bool ValidateProtocol()
        {
            try
            {
                if (this.modelTemplate == null)
                    throw new ProtocolException("Protocol Model is not defined");

                ValidateBase();
                ValidatePCRMCA();
                ValidateTemperatureDrop();

                if (modelTemplate.ConstrainedModel == true)
                {
                    ValidateEndPoint();
                    ValidatePCR();
                }

            }
            catch (ProtocolException ex)
            {
                MessageBox.Show(ex.Message, "Validation error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires at least one segment, and at least one slice in each segment, before the
        /// template's image capture rules are checked.
        /// </summary>
        private void ValidateBase()
        {
            if (modelTemplate.Segments.Count == 0)
                throw new ProtocolException("Protocols must contain at least 1 segment");

            foreach (ProtocolSegmentTemplate segment in modelTemplate.Segments)
            {
                if (segment.Slices.Count == 0)
                    throw new ProtocolException("All protocol segments must contain at least 1 phase");
            }

            if (modelTemplate.ContainImageCaptureInThermalMix())
            {
                throw new ProtocolException("Thermal Mix can't contain image capture");
            }

            if (modelTemplate.ContainMultipleImageCaptureInOneSegment())
            {
                throw new ProtocolException("Only one slice in a segment can contain image capture");
            }

        }
        /// <summary>
        /// Walks every slice in order across segments and compares each one with a reference slice.
        /// Temperatures are kept in tenths of a degree as truncated ints, so 25.0 becomes 250, 10.0
        /// becomes 100 and a 65-degree drop is 650.
        /// </summary>
        private void ValidateTemperatureDrop()
        {
            // start temperature
            int? currentTemp = null;
            // time
            int? currentDuration = null;

            for (int i = 0; i < modelTemplate.Segments.Count; i++)
            {
                ProtocolSegmentTemplate segment = (ProtocolSegmentTemplate)modelTemplate.Segments[i];
                for (int j = 0; j < segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                    if (currentTemp == null)
                    {
                        currentTemp = (int)(slice.Temperature * 10);
                        currentDuration = slice.Duration;
                    }
                    else
                    {
                        int iTemp = (int)(slice.Temperature * 10);
                        bool t120 = currentDuration >= 120;
                        bool tless10 = currentTemp < 100;
                        bool tDegC250 = currentTemp == 250;
                        bool Nor2C = slice.RampRate <= 10;
                        bool tdrop65 = currentTemp - iTemp > 650;
                        bool t10 = iTemp <= 100;
                        bool iduro5 = slice.Duration > 5;
                        // Any slice at or below 10.0 with a ramp rate above 10 fails first,
                        // whatever the reference is.
                        if (t10 && !Nor2C)
                        {
                            throw new ProtocolException("[" + segment.Name + "-" + slice.Name + "] Ramp rate must be Normal 2C/s or slower with temperature at or below 10C");
                        }

                        // When the reference is below 100 and the new slice is at or below 100, no
                        // other rule applies and the reference is not advanced, so later slices
                        // are compared with the first cold slice.
                        if (!(tless10 && t10))
                        {
                            // Example: a reference of 25.0 held 120 s followed by 4.0 for 30 s
                            // passes; a reference of 30.0, or one of 25.0 held only 60 s, fails.
                            if (!tless10 && t10 && iduro5 && !(tDegC250 && t120))
                            {
                                throw new ProtocolException(string.Format("[{0}-{1}] Temperature must be held at {2} for {3} seconds before going to {4} or below for more than {5} seconds", segment.Name, slice.Name, "25C", 120, "10C", 5));
                            }

                            // Example: going from 95.0 to 25.0 is a drop of 700, so a slice held
                            // there for more than 5 s needs a ramp rate of 10 or less.
                            if (tdrop65 && iduro5 && !Nor2C)
                            {
                                throw new ProtocolException(string.Format("[{0}-{1}] Ramp rate must be {2} or slower with temperature change greather than {3} for more than {4} seconds", segment.Name, slice.Name, "Normal 2C/s", "65C", 5));
                            }

                            // set current and duration
                            currentTemp = iTemp;
                            currentDuration = slice.Duration;
                        }
                    }
                }
            }

        }
        private void ValidateEndPoint()
        {
        }
        /// <summary>
        /// Once the first MCA segment appears, any later PCR segment fails; segments of other types
        /// are ignored. PCR, MCA, PCR fails at the third segment.
        /// </summary>
        private void ValidatePCRMCA()
        {
            bool MCAFound = false;
            foreach (ProtocolSegmentTemplate segment in modelTemplate.Segments)
            {
                if (segment.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.MCA)
                {
                    MCAFound = true;
                }
                else if (segment.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.PCR)
                {
                    if (MCAFound)
                        throw new ProtocolException("MCA protocol segments must be after PCR protocol segments");
                }
            }
        }
        private void ValidatePCR()
        {
            ProtocolSegmentTemplate PCRSegment = null;

            // find 
            foreach (ProtocolSegmentTemplate segment in modelTemplate.Segments)
            {
                if (segment.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.PCR)
                {
                    PCRSegment = segment;
                }
            }
 

        }


    }

    /// <summary>
    /// Carries a rule message from the checks to the message box in ValidateProtocol.
    /// </summary>
    public class ProtocolException : Exception
    {
        public ProtocolException(string msg)
            : base(msg)
        {
        }
    }
}
