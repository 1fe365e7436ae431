/*
 * Holds per-application real-time data and, for the CNV variant, a labeling setup that gives each
 * call a color and draws small marker bitmaps for it. Each call gets four bitmaps: a 16×16 circle
 * in the auto set, a 16×16 diamond in the manual set, and 60×16 versions of both with the call
 * label drawn to the right. Calls 0–7 use slots 0–7, and special calls above Resolve use the slots
 * from 8 on, counted down from Invalid. The eight call colors and all bitmaps are not serialized;
 * they are built in the constructor and rebuilt after deserialization.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    [global::System.Serializable()]
    public class RealTimeAppData
    {
        public CompositeChipRunData CompositeChipRun;

        /// <summary>
        /// The base type has no labeling setup: the getter returns null and the setter discards its
        /// value. CNVRealTimeAppData overrides both to store one.
        /// </summary>
        public virtual CNVRealTimeLabelingSetup LabelSetup
        {
            get { return null; }
            set { }
        }
    }

    [Serializable()]
    public class CNVRealTimeAppData : RealTimeAppData
    {
        CNVRealTimeLabelingSetup labelSetup;

        public override CNVRealTimeLabelingSetup LabelSetup
        {
            get { return labelSetup; }
            set { labelSetup = value; }
        }
    }

    [global::System.Serializable()]
    public class CNVRealTimeLabelingSetup
    {
        private const int MAXIMUM_NUMBER_OF_COPY_NUMBER_CALLS = 8;
        private const int NUMBER_OF_SPECIAL_CALLS = 2;
        private const int BITMAP_SIZE = 16;
        private const int BITMAP_WITH_CALL_STRING_SIZE = 60;
        //Normal call color order: Fuchsia, Blue, Green, Red, Cyan, Gold, Coral, Dark Magenta
        [NonSerialized()]
        private Color[] callColors = new Color[] { Color.Fuchsia, Color.Blue, Color.Green, Color.Red, Color.Cyan, Color.Gold, Color.Coral, Color.DarkMagenta };
        /// <summary>
        /// The Invalid and NoCall colors are serialized, but the eight call colors return to their
        /// defaults after deserialization. As a result, SetCallColor changes do not survive a save
        /// and reload.
        /// </summary>
        private Color invalidCallColor = Color.Orange;
        private Color noCallCallColor = Color.Gray;
        /// <summary>
        /// Eight copy-number calls plus two special calls give 10 slots per bitmap set.
        /// </summary>
        private const int TOTAL_NUMBER_OF_BITMAPS = MAXIMUM_NUMBER_OF_COPY_NUMBER_CALLS + NUMBER_OF_SPECIAL_CALLS;
        //Bitmap order: Call 0-Call 7, Invalid, None
        [NonSerialized()]
        private Bitmap[] autoBitmaps = new Bitmap[TOTAL_NUMBER_OF_BITMAPS];
        [NonSerialized()]
        private Bitmap[] manualBitmaps = new Bitmap[TOTAL_NUMBER_OF_BITMAPS];
        [NonSerialized()]
        private Bitmap[] autoBitmapWithCalls = new Bitmap[TOTAL_NUMBER_OF_BITMAPS];
        [NonSerialized()]
        private Bitmap[] manualBitmapWithCalls = new Bitmap[TOTAL_NUMBER_OF_BITMAPS];

        public CNVRealTimeLabelingSetup()
        {
            // The palette is set before drawing, because UpdateCallBitmaps reads its colors.
            SetCallColors();
            UpdateCallBitmaps();
        }

        /// <summary>
        /// Calls 0–7 read the palette, and NoCall and Invalid have their own colors. Any other
        /// value, Resolve included, gives Color.Empty.
        /// </summary>
        public Color GetCallColor(int call)
        {
            if (call >= 0 && call < MAXIMUM_NUMBER_OF_COPY_NUMBER_CALLS)
            {
                return callColors[call];
            }
            else if (call == (int)CNVCallDefinition.NoCall)
            {
                return noCallCallColor;
            }
            else if (call == (int)CNVCallDefinition.Invalid)
            {
                return invalidCallColor;
            }
            return Color.Empty;
        }

        /// <summary>
        /// Values outside 0–7 are ignored. The bitmaps are not redrawn here, so UpdateCallBitmaps
        /// must be called afterwards for the new color to show.
        /// </summary>
        public void SetCallColor(int call, Color callColor)
        {
            if (call >= 0 && call < MAXIMUM_NUMBER_OF_COPY_NUMBER_CALLS)
            {
                callColors[call] = callColor;
            }
        }

        public Bitmap GetAutoBitmap(int call)
        {
            return GetBitmapFromBitmapArray(autoBitmaps, call);
        }

        public Bitmap GetAutoBitmapWithCall(int call)
        {
            return GetBitmapFromBitmapArray(autoBitmapWithCalls, call);
        }

        public Bitmap GetManualBitmap(int call)
        {
            return GetBitmapFromBitmapArray(manualBitmaps, call);
        }

        public Bitmap GetManualBitmapWithCall(int call)
        {
            return GetBitmapFromBitmapArray(manualBitmapWithCalls, call);
        }

        /// <summary>
        /// Returns null for a null array, for Resolve, for calls of 8 or more and for calls at or
        /// below Resolve. Calls 0–7 index the array directly, and negative calls above Resolve go
        /// through GetSpecialCallBitmapIndex.
        /// </summary>
        private Bitmap GetBitmapFromBitmapArray(Bitmap[] bitmapArray, int call)
        {
            Bitmap bitmap = null;
            if (bitmapArray == null) { return bitmap; }

            if (call == (int)CNVCallDefinition.Resolve)
            {
                return bitmap;
            }
            if (call >= 0 && call < MAXIMUM_NUMBER_OF_COPY_NUMBER_CALLS)
            {
                bitmap = bitmapArray[call];
            }
            else if (call < 0 && call > (int)CNVCallDefinition.Resolve)
            {
                int specialCallBitmapIndex = GetSpecialCallBitmapIndex(call);
                return bitmapArray[specialCallBitmapIndex];
            }
            return bitmap;
        }

        /// <summary>
        /// A special call's slot is 8 plus its distance below Invalid. Example: Invalid itself
        /// gives 8, and a call one below Invalid gives 9.
        /// </summary>
        private int GetSpecialCallBitmapIndex(int call)
        {
            return MAXIMUM_NUMBER_OF_COPY_NUMBER_CALLS + ((int)CNVCallDefinition.Invalid - call);
        }

        /// <summary>
        /// Redraws every slot from the current colors: the eight numbered calls, then Invalid and
        /// NoCall. Existing bitmaps are reused and painted over.
        /// </summary>
        public void UpdateCallBitmaps()
        {
            for (int i = 0; i < MAXIMUM_NUMBER_OF_COPY_NUMBER_CALLS; i++)
            {
                UpdateCallBitmapByCall(i);
            }
            UpdateCallBitmapByCall((int)CNVCallDefinition.Invalid);
            UpdateCallBitmapByCall((int)CNVCallDefinition.NoCall);
        }

        private void UpdateCallBitmapByCall(int call)
        {
            // Calls at or below Resolve, or of 8 or more, have no slot and are skipped.
            if (call <= (int)CNVCallDefinition.Resolve || call >= MAXIMUM_NUMBER_OF_COPY_NUMBER_CALLS)
            {
                return;
            }
            string callLabel = GetCallLabel(call);
            Color callColor = GetCallColor(call);
            int callBitmapIndex = call;
            if (call < 0 && call > (int)CNVCallDefinition.Resolve)
            {
                callBitmapIndex = GetSpecialCallBitmapIndex(call);
            }
            DrawBitmaps(callBitmapIndex, callColor, callLabel);
        }

        /// <summary>
        /// Non-negative calls are labeled with their number, e.g. 3 gives "3". Negative calls use
        /// their CNVCallDefinition member name.
        /// </summary>
        private string GetCallLabel(int callIndex)
        {
            string callLabel = string.Empty;
            if (callIndex >= 0)
            {
                callLabel = callIndex.ToString();
            }
            else
            {
                callLabel = System.Enum.GetName(typeof(CNVCallDefinition), callIndex);
            }
            return callLabel;
        }

        /// <summary>
        /// Each bitmap is allocated once and repainted on later calls. The labeled versions are
        /// composed before MakeTransparent, so they copy the shape with its white background onto a
        /// white canvas. Only the plain 16×16 shapes have white turned transparent.
        /// </summary>
        private void DrawBitmaps(int bitmapIndex, Color callColor, string callLabel)
        {
            if (autoBitmaps[bitmapIndex] == null)
            {
                autoBitmaps[bitmapIndex] = new Bitmap(BITMAP_SIZE, BITMAP_SIZE, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            DrawCircle(autoBitmaps[bitmapIndex], callColor);

            if (manualBitmaps[bitmapIndex] == null)
            {
                manualBitmaps[bitmapIndex] = new Bitmap(BITMAP_SIZE, BITMAP_SIZE, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            DrawDiamond(manualBitmaps[bitmapIndex], callColor);

            if (autoBitmapWithCalls[bitmapIndex] == null)
            {
                autoBitmapWithCalls[bitmapIndex] = new Bitmap(BITMAP_WITH_CALL_STRING_SIZE, BITMAP_SIZE, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            DrawBitmapWithCall(autoBitmaps[bitmapIndex], callLabel, ref autoBitmapWithCalls[bitmapIndex]);

            if (manualBitmapWithCalls[bitmapIndex] == null)
            {
                manualBitmapWithCalls[bitmapIndex] = new Bitmap(BITMAP_WITH_CALL_STRING_SIZE, BITMAP_SIZE, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            DrawBitmapWithCall(manualBitmaps[bitmapIndex], callLabel, ref manualBitmapWithCalls[bitmapIndex]);

            autoBitmaps[bitmapIndex].MakeTransparent(Color.White);
            manualBitmaps[bitmapIndex].MakeTransparent(Color.White);
        }

        /// <summary>
        /// center = 16/2 − 0.5 = 7.5 and the squared radius is (7.5 − 1)² = 42.25. Example: pixel
        /// (7,2) gives 0.25 + 30.25 = 30.5, which is inside and colored. Pixel (7,1) gives 0.25 +
        /// 42.25 = 42.5, which is outside and stays white.
        /// </summary>
        private void DrawCircle(Bitmap bitmap, Color callColor)
        {
            // the circle is:
            // (x-7.5)^2+(y-7.5)^2 <= 6.5^2
            double center = (double)BITMAP_SIZE / 2 - 0.5;
            double CIRCLE_RADIUS_SQUARE = (center - 1) * (center - 1);
            for (int y = 0; y < BITMAP_SIZE; y++)
            {
                for (int x = 0; x < BITMAP_SIZE; x++)
                {
                    if (((x - center) * (x - center) + (y - center) * (y - center)) <= CIRCLE_RADIUS_SQUARE)
                    {
                        bitmap.SetPixel(x, y, callColor);
                    }
                    else
                    {
                        bitmap.SetPixel(x, y, Color.White);
                    }
                }
            }
        }

        private void DrawDiamond(Bitmap bitmap, Color callColor)
        {
            for (int y = 0; y < BITMAP_SIZE; y++)
            {
                for (int x = 0; x < BITMAP_SIZE; x++)
                {
                    bitmap.SetPixel(x, y, Color.White);
                }
            }

            // size is 8, and row y (1–7) of the top-left quarter fills columns 8−y to 7; that run
            // is mirrored into the other three quarters. So row 1 is 2 pixels wide (columns 7–8)
            // and row 7 is 14 wide (columns 1–14). Rows 0 and 15 and columns 0 and 15 stay white.
            int size = BITMAP_SIZE / 2;
            for (int y = 1; y < size; y++)
            {
                for (int x = size - y; x < size; x++)
                {
                    bitmap.SetPixel(x, y, callColor); // top-left of the diamond
                    bitmap.SetPixel(BITMAP_SIZE - 1 - x, y, callColor); // top-right of the diamond
                    bitmap.SetPixel(x, BITMAP_SIZE - 1 - y, callColor); // bottom-left of the diamond
                    bitmap.SetPixel(BITMAP_SIZE - 1 - x, BITMAP_SIZE - 1 - y, callColor); // bottom-right of the diamond
                }
            }
        }

        /// <summary>
        /// Paints the wide bitmap white and copies the shape in 2 pixels to the right, so a
        /// 16-pixel shape covers columns 2–17. The label is drawn in black from x = 16 + 3 = 19, y
        /// = 1, and is also stored in Tag.
        /// </summary>
        private void DrawBitmapWithCall(Bitmap callShapeBitmap, string callLabel, ref Bitmap bitmapWithCall)
        {
            for (int y = 0; y < bitmapWithCall.Height; y++)
            {
                for (int x = 0; x < bitmapWithCall.Width; x++)
                {
                    bitmapWithCall.SetPixel(x, y, Color.White);
                }
            }

            for (int y = 0; y < callShapeBitmap.Height; y++)
            {
                for (int x = 0; x < callShapeBitmap.Width; x++)
                {
                    if (callShapeBitmap.GetPixel(x, y) != Color.Transparent)
                    {
                        bitmapWithCall.SetPixel(x + 2, y, callShapeBitmap.GetPixel(x, y));
                    }
                }
            }

            using (Graphics nvG = Graphics.FromImage(bitmapWithCall))
            using (Font nvFont = new Font("Veranda", 8.0f))
            {
                System.Windows.Forms.TextRenderer.DrawText(nvG, callLabel, nvFont, new Point(callShapeBitmap.Width + 3, 1), Color.Black, Color.White);
            }

            bitmapWithCall.Tag = callLabel;
        }

        [OnDeserialized]
        private void InitNonSerializedArrays(StreamingContext sc)
        {
            SetCallColors();
            autoBitmaps = new Bitmap[TOTAL_NUMBER_OF_BITMAPS];
            manualBitmaps = new Bitmap[TOTAL_NUMBER_OF_BITMAPS];
            autoBitmapWithCalls = new Bitmap[TOTAL_NUMBER_OF_BITMAPS];
            manualBitmapWithCalls = new Bitmap[TOTAL_NUMBER_OF_BITMAPS];
            UpdateCallBitmaps();
        }

        /// <summary>
        /// The constructor and deserialization both start from this same eight-color default
        /// palette.
        /// </summary>
        private void SetCallColors()
        {
            callColors = new Color[] { Color.Fuchsia, Color.Blue, Color.Green, Color.Red, Color.Cyan, Color.Gold, Color.Coral, Color.DarkMagenta };
        }
    }
}
