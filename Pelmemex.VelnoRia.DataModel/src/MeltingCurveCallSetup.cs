/*
 * Keeps, for one melting-curve analysis, a fixed table of call categories: numTypes call types
 * plus three fixed entries (Invalid, NTC, No Call), each with a color, a label and an editable
 * flag. Each Get/Set accessor takes a MeltingCurveCallDefinition and maps it to an array slot
 * through CallArrayIndex, which adds an offset of 3 and rejects anything outside the table. A
 * rejected value gives a default result, or the call does nothing. UpdateCallBitmaps draws small
 * icons from the colors and labels: a circle, a diamond, a legend swatch, and strips that pair an
 * icon with its label. The icons and the editable flags are not serialized and are rebuilt after a
 * binary load, and the bitmap getters return null until UpdateCallBitmaps has run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    // Every Assay but one/several selected Assays has this same Call Definition
    [Serializable]
    public class MeltingCurveCallSetup
    {
        /// <summary>
        /// Read in InitNonSerializedArrays, where GenotypingDiploid triggers the default genotype
        /// labels.
        /// </summary>
        MeltingCurveAnalysisType analysisType = MeltingCurveAnalysisType.None;
        int numCallTypes;
        int numCalls; // numCallTypes + 3 (invalid/NTC/NoCall)
        /// <summary>
        /// Added to a call's integer value to get its slot; with numTypes 3 the table has 6 slots,
        /// so values -3 through 2 map to slots 0 through 5 and anything else is rejected.
        /// </summary>
        int callArrayOffset = 3;
        Color[] callColors;
        string[] callLabels;
        /// <summary>
        /// These arrays are skipped by serialization; InitNonSerializedArrays reallocates them
        /// after loading, which leaves every editable flag false because EnableAllExceptNTC is not
        /// rerun there.
        /// </summary>
        [NonSerialized]
        Boolean[] editables;
        [NonSerialized]
        Bitmap[] autoBitmaps;
        [NonSerialized]
        Bitmap[] manualBitmaps;
        [NonSerialized]
        Bitmap[] autoBitmapWithCalls;
        [NonSerialized]
        Bitmap[] manualBitmapWithCalls;
        [NonSerialized]
        Bitmap[] legendBitmaps;

        /// <summary>
        /// Creates numTypes + 3 slots, all black, then sets colors and labels for the three fixed
        /// entries and red, green and blue for at most the first three call types. A fourth or
        /// later type stays black, and every call type's label stays null until SetCallLabel. No
        /// bitmaps are drawn here.
        /// </summary>
        public MeltingCurveCallSetup(MeltingCurveAnalysisType eType, int numTypes)
        {
            analysisType = eType;
            numCallTypes = numTypes;
            numCalls = numTypes + 3;
            callColors = new Color[numCalls];
            callLabels = new string[numCalls];

            for (int i = 0; i < numCalls; i++)
                callColors[i] = Color.FromArgb(0, 0, 0);  // intialized with black.

            callColors[CallArrayIndex(MeltingCurveCallDefinition.Invalid)] = Color.FromArgb(0xff, 0xff, 0x00);
            callColors[CallArrayIndex(MeltingCurveCallDefinition.NTC)] = Color.FromArgb(0x00, 0x00, 0x00);
            callColors[CallArrayIndex(MeltingCurveCallDefinition.NoCall)] = Color.FromArgb(0x80, 0x80, 0x80);

            callLabels[CallArrayIndex(MeltingCurveCallDefinition.Invalid)] = "Invalid";
            callLabels[CallArrayIndex(MeltingCurveCallDefinition.NTC)] = "NTC";
            callLabels[CallArrayIndex(MeltingCurveCallDefinition.NoCall)] = "No Call";

            if (numTypes > 0)
                callColors[CallArrayIndex(MeltingCurveCallDefinition.Type1)] = Color.FromArgb(0xff, 0x00, 0x00);
            if (numTypes > 1)
                callColors[CallArrayIndex(MeltingCurveCallDefinition.Type2)] = Color.FromArgb(0x00, 0xff, 0x00);
            if (numTypes > 2)
                callColors[CallArrayIndex(MeltingCurveCallDefinition.Type3)] = Color.FromArgb(0x00, 0x00, 0xff);

            // Must come before EnableAllExceptNTC, which writes into the editables array allocated
            // here.
            AllocateWorkingArrays();

            EnableAllExceptNTC();
        }

        public int NumberOfCallTypes
        {
            get { return numCallTypes; }
        }

        public int NumberOfCalls
        {
            get { return numCalls; }
        }

        /// <summary>
        /// Casts callIndex straight to the enum, without the offset, and accepts only 0 to
        /// numCallTypes-1. For example, with 3 types, callIndex 1 becomes enum value 1, which is
        /// slot 4, and that slot's label is returned. Any other index gives an empty string.
        /// </summary>
        public string CallTypeName(int callIndex)
        {
            string szCallName = String.Empty;

            if (callIndex <= this.numCallTypes - 1 && callIndex > -1)
            {
                MeltingCurveCallDefinition enumCall = (MeltingCurveCallDefinition) callIndex;
                szCallName = GetCallLabel(enumCall);
            }

            return szCallName;
        }

        private void AllocateWorkingArrays()
        {
            editables = new bool[numCalls];
            autoBitmaps = new Bitmap[numCalls];
            manualBitmaps = new Bitmap[numCalls];
            autoBitmapWithCalls = new Bitmap[numCalls];
            manualBitmapWithCalls = new Bitmap[numCalls];
            legendBitmaps = new Bitmap[numCalls];

        }

        /// <summary>
        /// Returns -1 instead of throwing when the shifted value falls outside 0..numCalls-1; each
        /// Get/Set accessor checks for it.
        /// </summary>
        private int CallArrayIndex(MeltingCurveCallDefinition eCall)
        {
            int aryIndex = (int)eCall + this.callArrayOffset;

            if (aryIndex < 0 || aryIndex >= numCalls)
                return -1;

            return aryIndex;
        }

        /// <summary>
        /// Inverse of CallArrayIndex: subtracts the offset and casts, so slot 0 becomes enum value
        /// -3.
        /// </summary>
        private MeltingCurveCallDefinition ArrayIndexToCall(int aryIndex)
        {
            MeltingCurveCallDefinition callIndex = MeltingCurveCallDefinition.Blank;

            try
            {
                callIndex = (MeltingCurveCallDefinition)(aryIndex - this.callArrayOffset);
            }
            catch (Exception)
            {
            }

            return callIndex;
        }

        /// <summary>
        /// Both bulk setters overwrite every flag, so earlier SetCalEditable changes are lost.
        /// </summary>
        public void EnableAllExceptNTC()
        {
            for (int i = 0; i < numCalls; i++)
                editables[i] = true;
            editables[CallArrayIndex(MeltingCurveCallDefinition.NTC)] = false;
        }

        public void DisableAllExceptInvalid()
        {
            for (int i = 0; i < numCalls; i++)
                editables[i] = false;
            editables[CallArrayIndex(MeltingCurveCallDefinition.Invalid)] = true;
        }

        /// <summary>
        /// Rejected calls read as white, the same color updateCallBitmap turns transparent.
        /// </summary>
        public Color GetCallColor(MeltingCurveCallDefinition eCall)
        {
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                return callColors[index];

            return Color.White;
        }

        public void SetCallColor(MeltingCurveCallDefinition eCall, Color callColor)
        {
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                callColors[index] = callColor;
        }

        /// <summary>
        /// Rejected calls give the text Blank; in-range call types that were never labelled give
        /// null.
        /// </summary>
        public string GetCallLabel(MeltingCurveCallDefinition eCall)
        {
            string szLabel = "Blank";
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                szLabel = callLabels[index];

            return szLabel;
        }

        public void SetCallLabel(MeltingCurveCallDefinition eCall, string szLabel)
        {
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                callLabels[index] = szLabel;
        }

        /// <summary>
        /// Reverse lookup by exact, case-sensitive label over every slot. The loop never stops
        /// early, so when two slots share a label the later slot wins. A null, empty or unmatched
        /// label gives Blank.
        /// </summary>
        public MeltingCurveCallDefinition GetCallDefinition(string szCallLabel)
        {
            MeltingCurveCallDefinition matchedEnumCallLabel = MeltingCurveCallDefinition.Blank;

            if (string.IsNullOrEmpty(szCallLabel))
               return matchedEnumCallLabel;

            for (int i = 0; i < numCalls; i++)
            {
                if (this.callLabels[i] == szCallLabel)
                {
                    matchedEnumCallLabel = ArrayIndexToCall(i);
                }
            }

            return matchedEnumCallLabel;
        }

        public void SetCalEditable(MeltingCurveCallDefinition eCall, Boolean bEditable)
        {
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                editables[index] = bEditable;
        }

        /// <summary>
        /// False for rejected calls, and for every call after deserialization until the flags are
        /// set again.
        /// </summary>
        public Boolean GetCalEditable(MeltingCurveCallDefinition eCall)
        {
            bool bEditable = false;
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                bEditable = editables[index];
            return bEditable;
        }

        /// <summary>
        /// Each bitmap getter returns null for a rejected call, or before UpdateCallBitmaps has
        /// drawn that slot.
        /// </summary>
        public Bitmap GetAutoBitmap(MeltingCurveCallDefinition eCall)
        {
            Bitmap bitmap = null;
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                bitmap = autoBitmaps[index];
            return bitmap;
        }

        public Bitmap GetAutoBitmapWithCall(MeltingCurveCallDefinition eCall)
        {
            Bitmap bitmap = null;
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                bitmap = autoBitmapWithCalls[index];
            return bitmap;
        }

        public Bitmap GetManualBitmap(MeltingCurveCallDefinition eCall)
        {
            Bitmap bitmap = null;
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                bitmap = manualBitmaps[index];
            return bitmap;
        }

        public Bitmap GetManualBitmapWithCall(MeltingCurveCallDefinition eCall)
        {
            Bitmap bitmap = null;
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                bitmap = manualBitmapWithCalls[index];
            return bitmap;
        }

        public Bitmap GetLegendBitmap(MeltingCurveCallDefinition eCall)
        {
            Bitmap bitmap = null;
            int index = CallArrayIndex(eCall);
            if (index >= 0)
                bitmap = legendBitmaps[index];
            return bitmap;
        }

        /// <summary>
        /// Redraws every slot from the current colors and labels; SetCallColor and SetCallLabel do
        /// not redraw, so call this after them.
        /// </summary>
        public void UpdateCallBitmaps()
        {
            for (int i = 0; i < this.numCalls; i++)
            {
                updateCallBitmap(ArrayIndexToCall(i));
            }
        }

        /// <summary>
        /// Bitmaps are created once per slot and then redrawn in place on every call. The set is a
        /// 16x16 circle for auto, a 16x16 diamond for manual, 60x16 strips pairing each icon with
        /// the label, and a 20x16 legend swatch.
        /// </summary>
        private void updateCallBitmap(MeltingCurveCallDefinition eCall)
        {
            Color color = GetCallColor(eCall);

                int index = CallArrayIndex(eCall);

                if (this.autoBitmaps[index] == null)
                {
                    this.autoBitmaps[index] = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
                }
                drawCircle(this.autoBitmaps[index], color);
                if (this.autoBitmapWithCalls[index] == null)
                {
                    this.autoBitmapWithCalls[index] = new Bitmap(60, 16, PixelFormat.Format24bppRgb);
                }
                // The strip is composed before MakeTransparent runs on the icon below, so the
                // icon's white background is copied as white onto the strip's white fill.
                drawBitmapWithCall(this.autoBitmaps[index], GetCallLabel(eCall), ref this.autoBitmapWithCalls[index]);

                if (this.manualBitmaps[index] == null)
                {
                    this.manualBitmaps[index] = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
                }
                drawDiamond(this.manualBitmaps[index], color);
                if (this.manualBitmapWithCalls[index] == null)
                {
                    this.manualBitmapWithCalls[index] = new Bitmap(60, 16, PixelFormat.Format24bppRgb);
                }
                drawBitmapWithCall(this.manualBitmaps[index], GetCallLabel(eCall), ref this.manualBitmapWithCalls[index]);

                if (this.legendBitmaps[index] == null)
                {
                    this.legendBitmaps[index] = new Bitmap(20, 16, PixelFormat.Format24bppRgb);
                }
                drawRectangle(this.legendBitmaps[index], color);

            // White turns transparent only after all drawing, so a call whose color is pure white
            // gets fully transparent icons.
            this.autoBitmaps[index].MakeTransparent(Color.White);
            this.manualBitmaps[index].MakeTransparent(Color.White);
            this.legendBitmaps[index].MakeTransparent(Color.White);
        }

        private void drawCircle(Bitmap bitmap, Color callColor)
        {
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    // Fills pixels whose centers lie within radius 6.5 of (7.5, 7.5). On row 7,
                    // column 1 gives 42.25 + 0.25 = 42.5, which is outside and stays white, while
                    // column 2 gives 30.5 and is filled; so the middle rows span columns 2 to 13.
                    if ((j - 7.5) * (j - 7.5) + (i - 7.5) * (i - 7.5) <= 42.25)
                    {
                        bitmap.SetPixel(j, i, callColor);
                    }

                    else
                    {
                        bitmap.SetPixel(j, i, Color.White);
                    }
                }
            }
        }

        private void drawDiamond(Bitmap bitmap, Color callColor)
        {
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    bitmap.SetPixel(j, i, Color.White);
                }
            }
            // Fills the top-left quarter of a diamond and mirrors it into the other three
            // quarters. Row i (1 to 7) covers columns 8-i to 7, so row 1 fills columns 7 and 8 and
            // row 7 fills columns 1 to 14, with rows 8 to 14 mirroring them. Row 0, row 15 and
            // columns 0 and 15 stay white.
            for (int i = 1; i < 8; i++)
            {
                for (int j = 8 - i; j < 8; j++)
                {
                    bitmap.SetPixel(j, i, callColor);
                    bitmap.SetPixel(16 - j - 1, i, callColor);
                    bitmap.SetPixel(j, 16 - i - 1, callColor);
                    bitmap.SetPixel(16 - j - 1, 16 - i - 1, callColor);
                }
            }
        }

        private void drawRectangle(Bitmap bitmap, Color callColor)
        {
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    // Fills rows 2 to 12 and columns 2 to 17, a 16 by 11 swatch with a 2-pixel
                    // white margin at the top and sides and 3 white rows below.
                    if (i >= 2 && i <= 12 && j >= 2 && j <= 17)
                    {
                        bitmap.SetPixel(j, i, callColor);
                    }
                    else
                    {
                        bitmap.SetPixel(j, i, Color.White);
                    }
                }
            }

        }

        /// <summary>
        /// Clears the strip to white, copies the icon 2 pixels in from the left, writes the label
        /// in black starting at x = icon width + 3 (19 for the 16-pixel icons), and stores the
        /// label in Tag. Text past the 60-pixel width is clipped.
        /// </summary>
        private void drawBitmapWithCall(Bitmap callBitmap, string callLabel, ref Bitmap bitmapWithCall)
        {
            for (int m = 0; m < bitmapWithCall.Height; m++)
            {
                for (int j = 0; j < bitmapWithCall.Width; j++)
                {
                    bitmapWithCall.SetPixel(j, m, Color.White);
                }
            }
            for (int m = 0; m < callBitmap.Height; m++)
            {
                for (int j = 0; j < callBitmap.Width; j++)
                {
                    if (callBitmap.GetPixel(j, m) != Color.Transparent)
                    {
                        bitmapWithCall.SetPixel((int)(j + 2), (int)m, callBitmap.GetPixel(j, m));
                    }
                }
            }
            using (Graphics graphic = Graphics.FromImage(bitmapWithCall))
            using (Font legendfont = new Font("Veranda", 8))
            {
                TextRenderer.DrawText(graphic, callLabel, legendfont,
                                    new System.Drawing.Point(callBitmap.Width + 3, 1),
                                    Color.Black, Color.White);
            }
            bitmapWithCall.Tag = callLabel;
        }

        /// <summary>
        /// Runs after binary deserialization. It gives diploid genotyping setups saved without a
        /// Type1 label the default genotype labels, then rebuilds the non-serialized arrays and
        /// bitmaps.
        /// </summary>
        [OnDeserialized]
        void InitNonSerializedArrays(StreamingContext sc)
        {
            if (this.analysisType == MeltingCurveAnalysisType.GenotypingDiploid
                    && string.IsNullOrEmpty(GetCallLabel(MeltingCurveCallDefinition.Type1)))
            {
                SetCallLabel(MeltingCurveCallDefinition.Type1, "Hom1");
                SetCallLabel(MeltingCurveCallDefinition.Type2, "Het");
                SetCallLabel(MeltingCurveCallDefinition.Type3, "Hom2");
            }
            // Must come before UpdateCallBitmaps, which writes into these arrays.
            AllocateWorkingArrays();
            UpdateCallBitmaps();
        }
   }
}
