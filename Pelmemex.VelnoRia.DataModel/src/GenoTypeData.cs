/*
 * Holds per-run genotyping display settings: how two alleles map to symbols, probe types and plot
 * axes, which colour marks each SNP call, and the small icons drawn from those colours.
 * GenoTypeLabelingSetup keeps the settings as serialized fields and rebuilds its icon arrays
 * through UpdateCallBitmaps whenever symbols or colours change, after construction and after SOAP
 * deserialization. The default file written by SaveAsDefault is read back by GetDefault, and the
 * two-argument constructor uses it to seed new setups. GenoTypeAppData groups a labelling setup
 * with other run data for serialization.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.Common;


namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Serializable container; the fields marked OptionalField let older serialized data that lacks
    /// them still deserialize, leaving those members at their type defaults.
    /// </summary>
    [Serializable]
    public class GenoTypeAppData
    {
        /// <summary>
        /// Not optional, so serialized data is expected to carry this member.
        /// </summary>
        public GenoTypeLabelingSetup LabelSetup = null;

        [OptionalField]
        public CompositeChipRunData CompositeChipRun = null;
        [OptionalField]
        public AssayClassifiers ChipRunAssayClassifiers = null;
        [OptionalField]
        public string QCRulesString = string.Empty;
        [OptionalField]
        public string QCRulesEthnicityAndUniquenessDataString = string.Empty;
    }
   
    [Serializable]
    public class GenoTypeLabelingSetup
    {
        AlleleAxis  allele1Axis ;
        char allele1Symbol = 'X'; 
        char allele2Symbol = 'Y';
        string allele1ProbeType = string.Empty;
        string allele2ProbeType = string.Empty;
        AlleleAxis allele2Axis = AlleleAxis.Y;
        /// <summary>
        /// Colours indexed by (int)SNPCallDefinition; six entries are given here, and loops in this
        /// class read only the first CallNum of them.
        /// </summary>
        Color[] callColors =
		{
			Color.FromArgb(255,   0,   0),
			Color.FromArgb(0,   0, 255),
			Color.FromArgb(0, 255,  0),
			Color.FromArgb(0,   0,  0),
			Color.FromArgb(128, 128,128),
            Color.FromArgb(255, 102,  0)
        };


        //following members are init dynamically, so don't need to be serialized


        [NonSerialized]
        bool[] editables = new bool[(int)SNPCallDefinition.CallNum];
        /// <summary>
        /// Each icon array has one slot per SNPCallDefinition value below CallNum; slots stay null
        /// until updateCallBitmap allocates them, and later updates redraw the same Bitmap objects
        /// in place.
        /// </summary>
        [NonSerialized]
        Bitmap[] autoBitmaps = new Bitmap[(int)SNPCallDefinition.CallNum];
        [NonSerialized]
        Bitmap[] manualBitmaps = new Bitmap[(int)SNPCallDefinition.CallNum];
        [NonSerialized]
        Bitmap[] autoBitmapWithCalls = new Bitmap[(int)SNPCallDefinition.CallNum];
        [NonSerialized]
        Bitmap[] manualBitmapWithCalls = new Bitmap[(int)SNPCallDefinition.CallNum];
        [NonSerialized]
        Bitmap[] legendBitmaps = new Bitmap[(int)SNPCallDefinition.CallNum];
        [NonSerialized]
        Bitmap[] crossLegendBitmaps = new Bitmap[(int)SNPCallDefinition.CallNum];


        /// <summary>
        /// Uses the field initializers ('X'/'Y' symbols, allele2 on Y, built-in colours) with every
        /// call non-editable, then builds the icons so the getters return bitmaps right away.
        /// </summary>
        public GenoTypeLabelingSetup()
        {
            for (int i = 0; i < (int)SNPCallDefinition.CallNum; i++)
            {
                editables[i] = false;
            }
            UpdateCallBitmaps();
        }


        /// <summary>
        /// Seeds symbols, axes and colours from the saved default file when its probe types match
        /// this pair in either order; otherwise, or when no default can be read, the field
        /// initializers stay.
        /// </summary>
        public GenoTypeLabelingSetup(string szAllele1ProbeType, string szAllele2ProbeType)

        {
            allele1ProbeType = szAllele1ProbeType;
            allele2ProbeType = szAllele2ProbeType;

            // Open returns null when the file is missing or unreadable, which the null check below
            // handles.
            GenoTypeLabelingSetup objDefaultLabelSetup = GenoTypeLabelingSetup.GetDefault();

            if (objDefaultLabelSetup != null)
            {
                if (objDefaultLabelSetup.Allele1ProbeType == szAllele1ProbeType &&
                    objDefaultLabelSetup.Allele2ProbeType == szAllele2ProbeType)
                {
                    allele1Symbol = objDefaultLabelSetup.allele1Symbol;
                    allele2Symbol = objDefaultLabelSetup.allele2Symbol;
                    allele1Axis = objDefaultLabelSetup.allele1Axis;
                    allele2Axis = objDefaultLabelSetup.allele2Axis;

                    for (int i = 0; i < (int)SNPCallDefinition.CallNum; i++)
                        callColors[i] = objDefaultLabelSetup.callColors[i];
                }
                else if (objDefaultLabelSetup.Allele1ProbeType == szAllele2ProbeType &&
                         objDefaultLabelSetup.Allele2ProbeType == szAllele1ProbeType)
                {
                    allele1Symbol = objDefaultLabelSetup.allele2Symbol;
                    allele2Symbol = objDefaultLabelSetup.allele1Symbol;

                    allele1Axis = objDefaultLabelSetup.allele2Axis;
                    allele2Axis = objDefaultLabelSetup.allele1Axis;

                    for (int i = 0; i < (int)SNPCallDefinition.CallNum; i++)
                        callColors[i] = objDefaultLabelSetup.callColors[i];

                    callColors[(int)SNPCallDefinition.Allele11] = objDefaultLabelSetup.callColors[(int)SNPCallDefinition.Allele22];
                    callColors[(int)SNPCallDefinition.Allele22] = objDefaultLabelSetup.callColors[(int)SNPCallDefinition.Allele11];
                }
            }

            // Runs after the fields are final so the icons use the chosen colours and labels.
            UpdateCallBitmaps();
        }

        public char Allele1Symbol
        {
            get { return allele1Symbol; }
            set { allele1Symbol = value; }
        }

        public string Allele1Label
        {
            // With symbol 'X' this gives "Allele X"; GetProbeTypeNameFromAlleleLabel matches
            // against this exact text.
            get { return "Allele " + allele1Symbol.ToString(); }
        }

        public string Allele12Label
        {
            // Joins both symbols, e.g. "Allele XY" for the default 'X' and 'Y'.
            get { return "Allele " + allele1Symbol.ToString() + allele2Symbol.ToString() ; }
        }


        public char Allele2Symbol
        {
            get { return allele2Symbol; }
            set { allele2Symbol = value; }
        }

        public string Allele2Label
        {
            get { return "Allele " + allele2Symbol.ToString(); }
        }


        public string Allele1ProbeType
        {
            get { return allele1ProbeType; }
            set { allele1ProbeType = value; }
        }

        public string Allele2ProbeType
        {
            get { return allele2ProbeType; }
            set { allele2ProbeType = value; }
        }


        public AlleleAxis Allele1Axis
        {
            get { return allele1Axis; }
            set { allele1Axis = value; }
        }

        public AlleleAxis Allele2Axis
        {
            get { return allele2Axis; }
            set { allele2Axis = value; }
        }

        /// <summary>
        /// Returns White for any call whose index falls outside 0..CallNum-1 instead of throwing.
        /// </summary>
        public Color GetCallColor(SNPCallDefinition eCall)
        {
            int idx = (int)eCall;
            if (idx >= 0 && idx <= (int)SNPCallDefinition.CallNum - 1)
                return callColors[idx];
            else
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Out-of-range calls are ignored. The icons are not redrawn here, so callers must run
        /// UpdateCallBitmaps for the change to show.
        /// </summary>
        public void SetCallColor(SNPCallDefinition eCall, Color callColor)
        {
            int idx = (int)eCall;
            if (idx >= 0 && idx <= (int)SNPCallDefinition.CallNum - 1)
                callColors[idx] = callColor;
        }

        /// <summary>
        /// Reverse of the label properties; when both symbols are equal, allele 1 wins because it
        /// is tested first. Returns "" when neither label matches.
        /// </summary>
        public string GetProbeTypeNameFromAlleleLabel(string szAlleleLabel)
        {
            if (szAlleleLabel == Allele1Label)
                return allele1ProbeType;
            else if (szAlleleLabel == Allele2Label)
                return allele2ProbeType;
            return "";
        }

        /// <summary>
        /// Allele 1 is tested first, so if both probe types are the same string its label is
        /// returned. Returns "" for no match.
        /// </summary>
        public string GetAlleleLabelFromProbeType(string szProbeType)
        {
            if (szProbeType == allele1ProbeType)
                return Allele1Label;
            else if (szProbeType == allele2ProbeType)
                return Allele2Label;
            return "";
        }


        /// <summary>
        /// Only allele1Axis is read: if allele 1 is not on X, allele 2 is assumed to be, whatever
        /// allele2Axis holds.
        /// </summary>
        public string GetXAxisAlleleLabel()
        {
            if (allele1Axis == AlleleAxis.X )
                return Allele1Label;
            else return Allele2Label;
        }

        /// <summary>
        /// The Allele11 colour goes with allele 1 and the Allele22 colour with allele 2, so the
        /// axis colour follows whichever allele that axis shows.
        /// </summary>
        public Color GetXAxisColor()
        {
            if (allele1Axis == AlleleAxis.X)
                return callColors[(int)SNPCallDefinition.Allele11];
            else return callColors[(int)SNPCallDefinition.Allele22];
        }

        /// <summary>
        /// Same rule as GetXAxisColor, keyed on Y; both depend on allele1Axis alone.
        /// </summary>
        public Color GetYAxisColor()
        {
            if (allele1Axis == AlleleAxis.Y)
                return callColors[(int)SNPCallDefinition.Allele11];
            else return callColors[(int)SNPCallDefinition.Allele22];
        }

        public string GetYAxisAlleleLabel()
        {
            if (allele1Axis == AlleleAxis.Y)
                return Allele1Label;
            else return Allele2Label;
        }


        /// <summary>
        /// Follows the same allele1Axis-only test as GetXAxisAlleleLabel.
        /// </summary>
        public string GetXAxisProbeType()
        {
            if (allele1Axis == AlleleAxis.X)
                return allele1ProbeType;
            else return allele2ProbeType;
        }


        public string GetYAxisProbeType()
        {
            if (allele1Axis == AlleleAxis.Y)
                return allele1ProbeType;
            else return allele2ProbeType;
        }

 

        /// <summary>
        /// according to the spec,the axes are switchable, but the calls definition should
        /// change with them: allele1 should always be on x for X call, allele2 should 
        /// always be shown on y for Y call
        /// </summary>
        /// <param name="call"></param>
        /// <returns></returns>
        public string GetCallLabel(SNPCallDefinition call)
        {
            // Calls not handled below, such as Invalid or Blank, keep this text.
            string ret = "Invalid";

            if (call == SNPCallDefinition.Allele11)
            {
                // With symbols 'X' and 'Y', Allele11 gives "XX", Allele12 "XY" and Allele22 "YY".
                ret = Allele1Symbol.ToString() + Allele1Symbol.ToString() ;
            }
            else if (call == SNPCallDefinition.Allele12)
            {
                ret = Allele1Symbol.ToString() + Allele2Symbol.ToString() ;
            }
            else if (call == SNPCallDefinition.Allele22)
            {
                ret = Allele2Symbol.ToString() + Allele2Symbol.ToString() ;
            }
            else if (call == SNPCallDefinition.NTC)
            {
                ret = "NTC";
            }
            else if (call == SNPCallDefinition.NoCall)
            {
                ret = "No Call";
            }

            return ret;
        }

        /// <summary>
        /// Inverts GetCallLabel by building each label in turn; the first match wins, so with equal
        /// symbols "XX" resolves to Allele11. Unmatched text, including "Invalid", gives Invalid.
        /// </summary>
        public SNPCallDefinition GetCallDefinition(string szCallLabel)
        {
            SNPCallDefinition ret = SNPCallDefinition.Invalid;

            if (GetCallLabel(SNPCallDefinition.Allele11) == szCallLabel)
                ret = SNPCallDefinition.Allele11;
            else if (GetCallLabel(SNPCallDefinition.Allele12) == szCallLabel)
                ret = SNPCallDefinition.Allele12;
            else if (GetCallLabel(SNPCallDefinition.Allele22) == szCallLabel)
                ret = SNPCallDefinition.Allele22;
            else if (GetCallLabel(SNPCallDefinition.NTC) == szCallLabel)
                ret = SNPCallDefinition.NTC;
            else if (GetCallLabel(SNPCallDefinition.NoCall) == szCallLabel)
                ret = SNPCallDefinition.NoCall;

            return ret;
        }

        /// <summary>
        /// Blank is skipped; every other call is used directly as an index, so its value must lie
        /// below CallNum.
        /// </summary>
        public void SetCalEditable(SNPCallDefinition callDef, bool bEditable)
        {
            if (callDef != SNPCallDefinition.Blank)
            {
                editables[(int)callDef] = bEditable;
            }
        }

        /// <summary>
        /// Blank always reads as not editable. After deserialization every call starts
        /// non-editable, since the flags are rebuilt empty.
        /// </summary>
        public bool GetCalEditable(SNPCallDefinition callDef)
        {
            bool ret = false;
            if (callDef != SNPCallDefinition.Blank)
            {
                ret = editables[(int)callDef];
            }

            return ret;
        }
        
        /// <summary>
        /// Circle icon (16x16); Blank has no icons and gets null, as in the other bitmap getters.
        /// </summary>
        public Bitmap GetAutoBitmap(SNPCallDefinition callDef)
        {
            Bitmap ret = null;
            if (callDef != SNPCallDefinition.Blank)
            {
                ret = autoBitmaps[(int)callDef];
            }
            return ret;
        }

        /// <summary>
        /// Filled rectangle (20x16) for legends.
        /// </summary>
        public Bitmap GetLegendBitmap(SNPCallDefinition callDef)
        {
            Bitmap ret = null;
            if (callDef != SNPCallDefinition.Blank)
            {
                ret = legendBitmaps[(int)callDef];
            }
            return ret;
        }

        /// <summary>
        /// Cross icon (16x16).
        /// </summary>
        public Bitmap GetCrossLegendBitmap(SNPCallDefinition callDef)
        {
            Bitmap ret = null;
            if (callDef != SNPCallDefinition.Blank)
            {
                ret = crossLegendBitmaps[(int)callDef];
            }
            return ret;
        }

        /// <summary>
        /// 60x16 strip holding the circle icon and the call label text.
        /// </summary>
        public Bitmap GetAutoBitmapWithCall(SNPCallDefinition callDef)
        {
            Bitmap ret = null;
            if (callDef != SNPCallDefinition.Blank)
            {
                ret = autoBitmapWithCalls[(int)callDef];
            }
            return ret;
        }

        /// <summary>
        /// Diamond icon (16x16).
        /// </summary>
        public Bitmap GetManualBitmap(SNPCallDefinition callDef)
        {
            Bitmap ret = null;

            if (callDef != SNPCallDefinition.Blank)
            {
                ret = manualBitmaps[(int)callDef];
            }
            else
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// 60x16 strip holding the diamond icon and the call label text.
        /// </summary>
        public Bitmap GetManualBitmapWithCall(SNPCallDefinition callDef)
        {
            Bitmap ret = null;

            if (callDef != SNPCallDefinition.Blank)
            {
                ret = manualBitmapWithCalls[(int)callDef];
            }
            else ret = null;

            return ret;
        }
        
        /// <summary>
        /// Does in place what the constructor's swapped branch does from the default file:
        /// exchanges probe types, symbols, axes and the two homozygous colours, so allele 1 and
        /// allele 2 trade every attribute.
        /// </summary>
        public void ReverseProbeTypeDefinition()
        {
            string szAllele =  Allele1ProbeType;
            Allele1ProbeType = Allele2ProbeType;
            Allele2ProbeType = szAllele;

            char cAllele = Allele1Symbol;
            Allele1Symbol = Allele2Symbol;
            Allele2Symbol = cAllele;

            AlleleAxis axis = Allele1Axis;
            Allele1Axis = Allele2Axis;
            Allele2Axis = axis;
       
            Color color = callColors[(int)SNPCallDefinition.Allele11];
            callColors[(int)SNPCallDefinition.Allele11] = callColors[(int)SNPCallDefinition.Allele22];
            callColors[(int)SNPCallDefinition.Allele22] = color;

            // Labels and homozygous colours have changed, so every icon and labelled strip must be
            // redrawn.
            UpdateCallBitmaps();            
        }

        /// <summary>
        /// Redraws the icons for six calls; Blank gets none, which matches the getters returning
        /// null for it.
        /// </summary>
        public void UpdateCallBitmaps()
        {
            updateCallBitmap(SNPCallDefinition.Allele11);
            updateCallBitmap(SNPCallDefinition.Allele12);
            updateCallBitmap(SNPCallDefinition.Allele22);
            updateCallBitmap(SNPCallDefinition.NTC);
            updateCallBitmap(SNPCallDefinition.NoCall);
            updateCallBitmap(SNPCallDefinition.Invalid);
        }
     
        /// <summary>
        /// Both probe types must be non-empty and each must be one of the two names, compared
        /// case-insensitively via ToUpper; both may be the same name.
        /// </summary>
        public bool IsForSNPTypeAssays()
        {
            if (string.IsNullOrEmpty(allele1ProbeType) || string.IsNullOrEmpty(allele2ProbeType))
            {
                return false;
            }

            return (allele1ProbeType.ToUpper() == "SNPTYPE-FAM" || allele1ProbeType.ToUpper() == "SNPTYPE-HEX") &&
                   (allele2ProbeType.ToUpper() == "SNPTYPE-FAM" || allele2ProbeType.ToUpper() == "SNPTYPE-HEX");
        }

        /// <summary>
        /// Full equality of the serialized settings; returns false when either argument is null,
        /// even if both are.
        /// </summary>
        public static bool IsTheSame(GenoTypeLabelingSetup A, GenoTypeLabelingSetup B)
        {
            if (A == null || B == null)
                return false;

            if (A.allele1Symbol != B.allele1Symbol)
                return false;

            if (A.allele2Symbol != B.allele2Symbol)
                return false;

            // String.Compare with no options is case-sensitive, and two null strings count as
            // equal.
            if (String.Compare(A.allele1ProbeType, B.allele1ProbeType) != 0)
                return false;

            if (String.Compare(A.allele2ProbeType, B.allele2ProbeType) != 0)
                return false;

            if (A.allele1Axis != B.allele1Axis || A.allele2Axis != B.allele2Axis)
                return false;

            // Compares only the first CallNum colours, the ones the rest of the class uses.
            for (int i = 0; i < (int)SNPCallDefinition.CallNum; i++)
            {
                if (A.callColors[i] != B.callColors[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Looser than IsTheSame: symbols and colours are ignored, and only probe types and axis
        /// assignment must agree.
        /// </summary>
        public static bool HasTheSameAxisAndProbeType(GenoTypeLabelingSetup A, GenoTypeLabelingSetup B)
        {
            if (A == null || B == null)
                return false;
  
            if (String.Compare(A.allele1ProbeType, B.allele1ProbeType) != 0)
                return false;

            if (String.Compare(A.allele2ProbeType, B.allele2ProbeType) != 0)
                return false;

            if (A.allele1Axis != B.allele1Axis || A.allele2Axis != B.allele2Axis)
                return false;

            return true;
        }


        /// <summary>
        /// Draws the four shape icons and the two labelled strips for one call, allocating any slot
        /// still null. Transparency is applied last, after the strips have copied the opaque
        /// shapes.
        /// </summary>
        private  void updateCallBitmap(SNPCallDefinition callDef)
        {
          
            Color callColor = GetCallColor(callDef);

            if (autoBitmaps[(int)callDef] == null)
            {
                autoBitmaps[(int)callDef] = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            drawCircle(autoBitmaps[(int)callDef], callColor);

            if (autoBitmapWithCalls[(int)callDef] == null)
            {
                autoBitmapWithCalls[(int)callDef] = new Bitmap(60, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }

            // The circle is still opaque here, so its white background lands on the strip's white
            // background.
            drawBitmapWithCall(autoBitmaps[(int)callDef], GetCallLabel(callDef), ref autoBitmapWithCalls[(int)callDef]);

            if (manualBitmaps[(int)callDef] == null)
            {
                manualBitmaps[(int)callDef] = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            drawDiamond(manualBitmaps[(int)callDef], callColor);

            if (manualBitmapWithCalls[(int)callDef] == null)
            {
                manualBitmapWithCalls[(int)callDef] = new Bitmap(60, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            drawBitmapWithCall(manualBitmaps[(int)callDef], GetCallLabel(callDef), ref manualBitmapWithCalls[(int)callDef]);

            if (legendBitmaps[(int)callDef] == null)
            {
                legendBitmaps[(int)callDef] = new Bitmap(20, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            drawRectangle(legendBitmaps[(int)callDef], callColor);

            if (crossLegendBitmaps[(int)callDef] == null)
            {
                crossLegendBitmaps[(int)callDef] = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            drawCross(crossLegendBitmaps[(int)callDef], callColor);
            
            // Only the four shape icons get a white-transparent background; the two labelled
            // strips keep their white background.
            autoBitmaps[(int)callDef].MakeTransparent(Color.White);
            legendBitmaps[(int)callDef].MakeTransparent(Color.White);
            crossLegendBitmaps[(int)callDef].MakeTransparent(Color.White);
            manualBitmaps[(int)callDef].MakeTransparent(Color.White);
        }  

        /// <summary>
        /// Fills pixels whose centre lies within radius 6.5 of (7.5, 7.5), since 6.5 squared is
        /// 42.25. For example (7,2) gives 0.25+30.25=30.5 and is coloured, while (7,1) gives 42.5
        /// and stays white.
        /// </summary>
        private void drawCircle(Bitmap bitmap, Color callColor)
        {
            for (int row = 0; row < 16; row++)
            {
                for (int col = 0; col < 16; col++)
                {
                
                    // Make sure the circle fits in the square
                   if ((col - 7.5) * (col - 7.5) + (row - 7.5) * (row - 7.5) <= 42.25)
                        bitmap.SetPixel(col, row, callColor);
                    else
                        bitmap.SetPixel(col, row, Color.White);
                }
            }

        }
        /// <summary>
        /// Colours rows 2..12 and columns 2..17 of the 20x16 bitmap, an 11x16 block with a white
        /// margin.
        /// </summary>
        private void drawRectangle(Bitmap bitmap, Color callColor)
        {
            for (int row = 0; row < 16; row++)
            {
                for (int col = 0; col < 20; col++)
                {

                    if ((row >= 2 && row <= 12) && (col >= 2 && col <= 17))
                        bitmap.SetPixel(col, row, callColor);
                    else
                        bitmap.SetPixel(col, row, Color.White);
                }
            }

        }

        /// <summary>
        /// Clears to white, then draws a vertical line at x=7 and a horizontal line at y=7 with a
        /// 3-pixel pen.
        /// </summary>
        private void drawCross(Bitmap bitmap, Color callColor)
        {
            int thickness = 3;
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Pen aPen = new Pen(callColor, thickness))
            {
                g.FillRectangle(Brushes.White, new Rectangle(0, 0, 16, 16));
                g.DrawLine(aPen, new Point(7, 0), new Point(7, 15));
                g.DrawLine(aPen, new Point(0, 7), new Point(15, 7));
            }
        }

        /// <summary>
        /// Clears to white, then fills one quadrant and mirrors it into the other three. Row 1
        /// colours column 7 only, and row 7 colours columns 1..7, so the diamond spans rows and
        /// columns 1..14.
        /// </summary>
        private void drawDiamond(Bitmap bitmap, Color callColor)
        {
            for (int row = 0; row < 16; row++)
            {
                for (int col = 0; col < 16; col++)
                {
                    bitmap.SetPixel(col, row, Color.White);
                }
            }

            for (int row = 1; row < 8; row++)
            {
                for (int col = 8 - row; col < 8; col++)
                {
                    bitmap.SetPixel(col, row, callColor);
                    bitmap.SetPixel(15 - col, row, callColor);
                    bitmap.SetPixel(col, 15 - row, callColor);
                    bitmap.SetPixel(15 - col, 15 - row, callColor);
                }
            }
        }

        /// <summary>
        /// The strip is cleared to white, the icon is copied two columns in, and the label is drawn
        /// just right of it at x = icon width + 3 (19 for a 16-pixel icon).
        /// </summary>
        private void drawBitmapWithCall(Bitmap callBitmap, string callLabel, ref Bitmap bitmapWithCall)
        {
            for (int row = 0; row < bitmapWithCall.Height; row++)
            {
                for (int col = 0; col < bitmapWithCall.Width; col++)
                {
                    bitmapWithCall.SetPixel(col, row, Color.White);
                }
            }

            for (int row = 0; row < callBitmap.Height; row++)
            {
                for (int col = 0; col < callBitmap.Width; col++)
                {
                    if (callBitmap.GetPixel(col, row) != Color.Transparent)
                        bitmapWithCall.SetPixel(col + 2, row, callBitmap.GetPixel(col, row));
                }
            }

            using (Graphics g = Graphics.FromImage(bitmapWithCall))
            using (Font font = new Font("Veranda", 8))
                TextRenderer.DrawText(g, callLabel, font, new Point(callBitmap.Width + 3, 1), Color.Black, Color.White);
            // Tag carries the label text so users of the bitmap can read which call it shows.
            bitmapWithCall.Tag = callLabel;
        }

        #region de/serialization

        /// <summary>
        /// Deserialization runs neither constructors nor field initializers, so the NonSerialized
        /// arrays would be null; they are rebuilt here and the icons redrawn from the restored
        /// colours and symbols.
        /// </summary>
        [OnDeserialized]
        void InitNonSerializedArrays(StreamingContext sc)
        {
            editables = new bool[(int)SNPCallDefinition.CallNum];
            autoBitmaps = new Bitmap[(int)SNPCallDefinition.CallNum];
            manualBitmaps = new Bitmap[(int)SNPCallDefinition.CallNum];
            autoBitmapWithCalls = new Bitmap[(int)SNPCallDefinition.CallNum];
            manualBitmapWithCalls = new Bitmap[(int)SNPCallDefinition.CallNum];
            legendBitmaps = new Bitmap[(int)SNPCallDefinition.CallNum];
            crossLegendBitmaps = new Bitmap[(int)SNPCallDefinition.CallNum];
            UpdateCallBitmaps();
        }

        /// <summary>
        /// Returns true on success; on any exception a message box is shown and false returned.
        /// </summary>
        public static bool SaveAs(GenoTypeLabelingSetup objLabelSetup, string strFileName)
        {
            Stream fs = null;
            bool bRet = true;

            try
            {
                MemoryStream ms = new MemoryStream();
                SoapFormatter formatter = new SoapFormatter();

                // Serializing into memory first means a serialization failure throws before the
                // target file is created, so an existing file is not truncated in that case.
                formatter.Serialize(ms, objLabelSetup);
                // FileMode.Create replaces any existing file of this name.
                fs = new FileStream(strFileName, FileMode.Create);
                ms.WriteTo(fs);

            }
            catch (Exception e)
            {
                string sz = "Error to serialize " + strFileName + " " + "\nException: " + e.Message;
                MessageBox.Show(sz);
                bRet = false;
            }
            finally
            {
                if (fs != null)
                    fs.Close();

               
            }


            return bRet;
        }

        /// <summary>
        /// Creates the default directory on demand and writes the fixed file name that GetDefault
        /// reads back.
        /// </summary>
        public static bool SaveAsDefault(GenoTypeLabelingSetup objLabelSetup)
        {
            if (!Directory.Exists(DATA_FILE_PATH.DefaultGenoTypeLabelDirectory))
            {
                Directory.CreateDirectory(DATA_FILE_PATH.DefaultGenoTypeLabelDirectory);
            }

            string strFileName = System.IO.Path.Combine(DATA_FILE_PATH.DefaultGenoTypeLabelDirectory, "DefaultLabelSetup.dft");
            return SaveAs(objLabelSetup, strFileName);
        }

        /// <summary>
        /// Returns null when the default file is missing or cannot be read.
        /// </summary>
        public static GenoTypeLabelingSetup GetDefault()
        {
            return GenoTypeLabelingSetup.Open(System.IO.Path.Combine(DATA_FILE_PATH.DefaultGenoTypeLabelDirectory, "DefaultLabelSetup.dft"));
        }

        /// <summary>
        /// Returns null on any failure (file missing, unreadable, bad content, or an object of
        /// another type through the as cast); no error is shown to the user.
        /// </summary>
        public static GenoTypeLabelingSetup Open(string strFileName)
        {
            Stream fs = null;
            GenoTypeLabelingSetup objLabelSetup = null;


               
            try
            {
                fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);

                if (fs != null)
                {
                    SoapFormatter formatter = new SoapFormatter();
                    // The binder maps the type names stored in the file to the types to build
                    // while reading.
                    formatter.Binder = new ChipRunSerializationBinder();
                    objLabelSetup = formatter.Deserialize(fs) as GenoTypeLabelingSetup;
                }
            }
            catch (SerializationException e)
            {
                string sz = "Error to deserialize " + strFileName + " " + "\nException: " + e.Message;
            }
            catch (Exception e)
            {
                string sz = "Error to to open " + strFileName + " " + "\nException: " + e.Message;
            }
            finally
            {
                if (fs != null)
                    fs.Close();

            }

            return objLabelSetup;
        }



        #endregion
    }
}
