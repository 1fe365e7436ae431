// A stand-in for the outside native image wrapper FreeImageAPIs, with only the members the data
// model calls. It reads and writes 8- and 16-bit grayscale TIFF files through LibTiff.NET and reads
// the two named marks (EP1, median filter) as custom ASCII TIFF tags. JPEG 2000 is not handled:
// every call on a .j2k file fails (returns false).
using System;
using System.IO;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;

namespace Pelmemex.VelnoRia.Wrappers
{
    /// <summary>
    /// Registers a LibTiff tag extender once, in the static constructor; that extender adds the two
    /// custom ASCII tags and then calls any extender set before it, so every Tiff opened
    /// afterwards, whether read or written, knows both marks.
    /// </summary>
    public static unsafe class FreeImageAPIs
    {
        public static readonly string TagEP1 = "EP1";
        public static readonly string TagMedianFilter = "MedianFilter";

        private const TiffTag TIFFTAG_EP1 = (TiffTag)65000;
        private const TiffTag TIFFTAG_MEDIANFILTER = (TiffTag)65001;

        private static readonly Tiff.TiffExtendProc parentExtender;

        static FreeImageAPIs()
        {
            parentExtender = Tiff.SetTagExtender(TagExtender);
        }

        private static void TagExtender(Tiff tif)
        {
            TiffFieldInfo[] info =
            {
                new TiffFieldInfo(TIFFTAG_EP1, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, TagEP1),
                new TiffFieldInfo(TIFFTAG_MEDIANFILTER, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, TagMedianFilter),
            };
            tif.MergeFieldInfo(info, info.Length);
            if (parentExtender != null)
                parentExtender(tif);
        }

        private static bool IsTiff(string fileName)
        {
            return !string.Equals(Path.GetExtension(fileName), ".j2k", StringComparison.OrdinalIgnoreCase);
        }

        private static Tiff OpenRead(string fileName)
        {
            if (!IsTiff(fileName) || !File.Exists(fileName))
                return null;
            return Tiff.Open(fileName, "r");
        }

        /// <summary>Writes width*height pixels of bpp (8 or 16) bits as a grayscale TIFF.</summary>
        public static bool SaveToImageFile(sbyte* pData, int width, int height, int bpp, string fileName)
        {
            if (pData == null || width <= 0 || height <= 0 || (bpp != 8 && bpp != 16) || !IsTiff(fileName))
                return false;
            int rowBytes = width * bpp / 8;
            using (Tiff tif = Tiff.Open(fileName, "w"))
            {
                if (tif == null)
                    return false;
                tif.SetField(TiffTag.IMAGEWIDTH, width);
                tif.SetField(TiffTag.IMAGELENGTH, height);
                tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tif.SetField(TiffTag.BITSPERSAMPLE, bpp);
                tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tif.SetField(TiffTag.COMPRESSION, Compression.NONE);
                tif.SetField(TiffTag.ROWSPERSTRIP, height);
                byte[] row = new byte[rowBytes];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy((IntPtr)((byte*)pData + (long)y * rowBytes), row, 0, rowBytes);
                    if (!tif.WriteScanline(row, y))
                        return false;
                }
                return tif.WriteDirectory();
            }
        }

        /// <summary>Width, height and bits per pixel of a one-sample 8- or 16-bit TIFF.</summary>
        public static bool GetImageFileDimensions(ref int width, ref int height, ref int bpp, string fileName)
        {
            using (Tiff tif = OpenRead(fileName))
                return tif != null && ReadDimensions(tif, ref width, ref height, ref bpp);
        }

        private static bool ReadDimensions(Tiff tif, ref int width, ref int height, ref int bpp)
        {
            FieldValue[] w = tif.GetField(TiffTag.IMAGEWIDTH);
            FieldValue[] h = tif.GetField(TiffTag.IMAGELENGTH);
            FieldValue[] b = tif.GetField(TiffTag.BITSPERSAMPLE);
            FieldValue[] s = tif.GetField(TiffTag.SAMPLESPERPIXEL);
            int bits = b == null ? 1 : b[0].ToInt();
            int samples = s == null ? 1 : s[0].ToInt();
            if (w == null || h == null || samples != 1 || (bits != 8 && bits != 16))
                return false;
            width = w[0].ToInt();
            height = h[0].ToInt();
            bpp = bits;
            return true;
        }

        /// <summary>Reads the pixels of a one-sample 8- or 16-bit TIFF into pData (width*height*bpp/8 bytes).</summary>
        public static bool LoadImageFile(sbyte* pData, ref int width, ref int height, ref int bpp, string fileName)
        {
            using (Tiff tif = OpenRead(fileName))
            {
                if (pData == null || tif == null || !ReadDimensions(tif, ref width, ref height, ref bpp))
                    return false;
                int rowBytes = width * bpp / 8;
                byte[] row = new byte[Math.Max(rowBytes, tif.ScanlineSize())];
                for (int y = 0; y < height; y++)
                {
                    if (!tif.ReadScanline(row, y))
                        return false;
                    Marshal.Copy(row, 0, (IntPtr)((byte*)pData + (long)y * rowBytes), rowBytes);
                }
                return true;
            }
        }

        /// <summary>True when the file carries the named mark (TagEP1 or TagMedianFilter).</summary>
        public static bool ImageFileTagExist(string fileName, string tagName)
        {
            TiffTag tag;
            if (tagName == TagEP1)
                tag = TIFFTAG_EP1;
            else if (tagName == TagMedianFilter)
                tag = TIFFTAG_MEDIANFILTER;
            else
                return false;
            using (Tiff tif = OpenRead(fileName))
                return tif != null && tif.GetField(tag) != null;
        }
    }
}
