/*
 * Holds one raw image's pixel buffer and stage position, and reads and writes it through the
 * FreeImageAPIs wrapper. Width, height, bit depth and amplifier layout come from the ImageInfo
 * base and are overwritten on each successful load. Save and load infer the format from the
 * extension, run the real work up to three times with a garbage collection between attempts, and
 * report failure as false; the last load error text is kept in one static string. A load may
 * switch to a sibling .j2k file, median-filter EP1 16-bit TIFFs, and crop to the rectangle given
 * in a crop.txt beside the file.
 */
using System;
using System.Drawing;
using System.Windows.Forms ;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.Wrappers;

namespace Pelmemex.VelnoRia.DataModel.Images
{
	// Summary:
	//		Image base class (raw images)
	//		This class does not perform any processing such as der drift correction
	//		decompression and etc.
	[Serializable()] 
	public class ImageBase : ImageInfo, IDisposable
	{
        /// <summary>
        /// Used by Save and Load, and its extension decides the file format.
        /// </summary>
        protected string m_FileName = "";

		[Serializable()]
        public enum eImageType {BlackLevel ,   // 0
								DarkNoise  ,   // 1
								Ambient    ,
								Data       ,
								Focus      ,
								Exposure}      // 5
		///////////////////////////////////////////
		protected object m_PixelData;
		///////////////////////////////////////////

		[Serializable()] 
		public struct _Position
		{
            // Constructor
            public _Position(double dX, double dY, double dZ)
			{ X=dX; Y=dY; Z=dZ; } 

			// Declare members
			public double X;
			public double Y;
			public double Z;
		};
		ImageBase._Position m_Position;
		public ImageBase._Position Position { get {return m_Position;}  set { m_Position = value;}  }

		private bool m_bIsGainBiasCorrected = false;			// to support sharing amplifier board 

		private eImageType m_ImageType;
		public eImageType ImageType { get {return m_ImageType;}  set { m_ImageType = value;}  }
		/////////////////////////////////////////
		[NonSerialized]
		private bool m_isEP1 = false;

		public bool IsEP1 { get {return m_isEP1;}  set { m_isEP1 = value;}  }

		/// <summary>
		/// The EP1 flag is not serialized and is set only while loading a 16-bit TIFF, so a
		/// deserialized image reports false until it is loaded again.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void InitNonSerializedData(System.Runtime.Serialization.StreamingContext sc)
		{
			m_isEP1 = false;
		}

        ///////////////////////////////////////////
        public string FileName { get { return m_FileName; } set { m_FileName = value; } }
        /// <summary>
        /// Row-major buffer indexed as row * width + column; loading stores ushort[] for the 16-bit
        /// formats and byte[] for 8-bit TIFF, and the gain/bias and crop code cast it to ushort[].
        /// </summary>
        public object PixelData { get { return m_PixelData; } set { m_PixelData = value; } }

        /// <summary>
        /// Removes per-amplifier gain and offset in place by splitting the image into an X-by-Y
        /// grid of equal regions; 8-bit images return false unchanged. Region sizes use integer
        /// division, so with width 1001 and two X amplifiers each region is 500 wide and column
        /// 1000 is left as is.
        /// </summary>
        protected bool PerformGainBiasCorrection()
		{
			if (m_BitsPerColorPlane == 8)
				return false ;

			int iWidthRegionValue      = m_size.Width/m_NumberOfXAmplifier;
			int iHeightRegionValue = m_size.Height/m_NumberOfYAmplifier;

			for(int i = 0; i < m_NumberOfXAmplifier; i++)
			{
				for(int j = 0; j < m_NumberOfYAmplifier; j++)
				{
					double dCurrentGain = 1.0;
					double dCurrentBias = 0;
					int x;

					// Finds the entry for region (i, j); if none matches, gain 1 and bias 0 leave
					// the region unchanged.
					for(x=0; x<m_NumberOfXAmplifier * m_NumberOfYAmplifier ; ++x)
					{
						if(m_AmplifierParamsArray[x].iAmplifierXIndex == i && 
							m_AmplifierParamsArray[x].iAmplifierYIndex == j)
						{
							dCurrentGain = m_AmplifierParamsArray[x].dGain;
							dCurrentBias = m_AmplifierParamsArray[x].dOffset;
							break;
						}
					}

					int iStartHeight = j*iHeightRegionValue;
					int iStartWidth = i*iWidthRegionValue;
		
					ushort[] ushortImageData = (ushort[])m_PixelData ;
					for(int h=iStartHeight ; h<iStartHeight+iHeightRegionValue ; ++h)
					{
						for(int w=iStartWidth ; w<iStartWidth+iWidthRegionValue ; ++w)
						{
							// Adding 0.5 before the cast rounds to nearest, after clamping to
							// 0..65535; e.g. 1101 with bias 100 and gain 2 gives 500.5 + 0.5 =
							// 501.
							ushortImageData[h * m_size.Width + w] = (ushort) Math.Min(ushort.MaxValue, Math.Max(0.0, (ushortImageData[h * m_size.Width + w] - dCurrentBias) / dCurrentGain + .5));
						}
					}
				}
			}

			return true;
		}
		/// <summary>
		/// Static, so shared by all instances and cleared at the start of every load attempt; read
		/// it through GetLastLoadFileError right after a failed load.
		/// </summary>
		[NonSerialized]
		static string szLoadFileError="" ;

		/// <summary>
		/// GetImageType yields only the 16-bit TIFF or J2K types, so the 8-bit path is never chosen
		/// from here.
		/// </summary>
		public bool Save()
		{
			eImageProcessType ImageSaveType = GetImageType(m_FileName);
			return SaveAs(m_FileName, ImageSaveType);
		}

		public bool SaveAs(string strFileName)
		{
			eImageProcessType ImageSaveType = GetImageType(strFileName);
			return SaveAs(strFileName, ImageSaveType);
		}		 

        /// <summary>
        /// Both an exception and a false result count as a failed attempt; every retry first forces
        /// a garbage collection, and false comes back only after three failures.
        /// </summary>
        private bool SaveAs(string strFileName, eImageProcessType ImageSaveType)
        {
			bool bReturn = false;
			for (int i=0 ; i < 3 && !bReturn ; ++i ) {
				try {
					if (i>0) {
						GC.Collect (); }
					bReturn = m_SaveAs(strFileName , ImageSaveType);
				}
				catch {
				}
			}
			return bReturn;
		}

        /// <summary>
        /// Empty name or null pixels throw, which the retry wrapper turns into false. fixed pins
        /// the array so the native writer gets a stable pointer. When the buffer's runtime type
        /// does not match the format, nothing is written and true is still returned.
        /// </summary>
        private unsafe bool m_SaveAs(string strFileName, eImageProcessType ImageSaveType)
        {
	        if (strFileName.Length==0)
		    {
			    throw new System.InvalidOperationException("FileName is empty.");
		    }
		
            if (PixelData == null)
		    {
			    throw new System.InvalidOperationException("PixelData is empty.");
		    }

		    switch(ImageSaveType)
		    {
		        case eImageProcessType.Tiff16BitGrayscale :	
		        case eImageProcessType.J2K16BitGrayscale :	
                    if (PixelData is ushort[])
                    {
                        fixed(ushort* pData = (ushort[])PixelData)
				        {
					        if (!FreeImageAPIs.SaveToImageFile((sbyte*) pData, size.Width, size.Height, BitsPerColorPlane, strFileName))
					        {
						        throw new System.IO.IOException("Failed to save "+strFileName+" as format->"+ImageSaveType.ToString());
					        }
				        }
                    }
				    break;
		        case eImageProcessType.Tiff8BitGrayscale :
                    if (PixelData is sbyte[])
                    {
                        fixed(sbyte* pData = (sbyte[])PixelData)
				        {
					        if (!FreeImageAPIs.SaveToImageFile(pData , size.Width, size.Height, BitsPerColorPlane, strFileName))
					        {
						        throw new System.IO.IOException("Failed to save "+strFileName+" as format->"+ImageSaveType.ToString());
					        }
				        }
                    }
				    break;
		    }

	        return( true );
        }

		public bool Load()
		{
			return LoadFromFile(m_FileName);
		}

		public bool LoadFromFile(string strFileName)
		{
			eImageProcessType ImageLoadType = GetImageType(strFileName);
			return LoadFromFile(strFileName, ImageLoadType);
		}

		public static string GetLastLoadFileError()
		{
			return szLoadFileError;
		}
	
		/// <summary>
		/// A false result also triggers a retry, so a missing file is checked three times before
		/// false is returned.
		/// </summary>
		public bool LoadFromFile(string strFileName, eImageProcessType ImageLoadType)
		{
			bool bReturn = false;
			for (int i=0 ; i < 3 && !bReturn ; ++i ) {
				try {
					if (i>0) {
						GC.Collect (); }
					bReturn = m_LoadFromFile(strFileName , ImageLoadType);
				}
				catch (Exception ) {
				}
			}
			return bReturn;
		}

		private unsafe bool m_LoadFromFile(string strFileName, eImageProcessType ImageLoadType)
		{
			szLoadFileError = "";
            
			if (strFileName.Length==0)
			{
                szLoadFileError = "FileName is empty.";
				return( false );
			}

			// A missing file without a .j2k extension is replaced by the same base name with .j2k
			// in the same folder, e.g. scan01.tif becomes scan01.j2k, and the format switches to
			// J2K.
			if (!File.Exists (strFileName)) {
				if (GetImageType (strFileName) == eImageProcessType.Tiff16BitGrayscale)
				{
					// if j2k exists , load it instead
					string dir = Path.GetDirectoryName (strFileName);
					string name = Path.GetFileNameWithoutExtension (strFileName)+ ".j2k";
					string j2kFile = Path.Combine (dir, name);
					if (File.Exists (j2kFile)) {
						strFileName = j2kFile;
						ImageLoadType = eImageProcessType.J2K16BitGrayscale;
					}
					else {
						szLoadFileError = "Neither "+strFileName + " nor compressed "+j2kFile+" exists.";
						return (false);
					}
				}
			}

			int image_width=0, image_height=0, bpp=0;

			// Probing first lets the buffer be sized at width * height elements before the pixels
			// are decoded into it.
			if (!FreeImageAPIs.GetImageFileDimensions(ref image_width, ref image_height, ref bpp, strFileName))
			{
				szLoadFileError ="Failed to load "+strFileName+" as format->"+ImageLoadType.ToString();
				return false;
			}

            switch(ImageLoadType)
		    {
                case eImageProcessType.Tiff8BitGrayscale:
                    byte[] sbImage = new byte[image_width * image_height];
                    fixed (byte* pbyData = sbImage)
                    {
                        if (!FreeImageAPIs.LoadImageFile((sbyte*)pbyData, ref image_width, ref image_height, ref bpp, strFileName))
                        {
                            szLoadFileError =  "Failed to load "+strFileName+" as format->"+ImageLoadType.ToString();
		                    return false;
                        }
					}
					m_size.Width = image_width;
					m_size.Height = image_height;
					m_BitsPerColorPlane = bpp;
					
					PixelData = sbImage;
				    break;
                case eImageProcessType.J2K16BitGrayscale:
				    ushort[] usImage = new ushort[image_width * image_height];
				    fixed (ushort* pData = usImage)
				    {
                        if (!FreeImageAPIs.LoadImageFile((sbyte*)pData, ref image_width, ref image_height, ref bpp, strFileName))
				        {
                            szLoadFileError = "Failed to load "+strFileName+" as format->"+ImageLoadType.ToString();
		                    return false;
				        }
                    }
					m_size.Width = image_width;
					m_size.Height = image_height;
					m_BitsPerColorPlane = bpp;
					
					PixelData = usImage;
				    break;
                case eImageProcessType.Tiff16BitGrayscale :
					usImage = new ushort[image_width * image_height];
					fixed(ushort* pData = usImage)
					{
                        if (!FreeImageAPIs.LoadImageFile((sbyte*) pData, ref image_width, ref image_height, ref bpp, strFileName)) {
                            szLoadFileError =  "Failed to load "+strFileName+" as format->"+ImageLoadType.ToString ();
                            return false;
					}
					}
					m_size.Width = image_width;
					m_size.Height = image_height;
					m_BitsPerColorPlane = bpp;
					
					PixelData = usImage;

                    ////////////////////
                    // EP1 image is often exposed too long to accumulated more noise. Thus every time a file is loaded
                    // we check whether it is EP1 image by looking for specified TAG. if it is an EP1 image ,then process it.
                    
                    
                    IsEP1 = FreeImageAPIs.ImageFileTagExist(strFileName, FreeImageAPIs.TagEP1)
                          || image_width < 2000;

                    // Counts as EP1 when the file has the EP1 tag or is narrower than 2000 pixels;
                    // such images get a three-pixel horizontal median unless the file carries the
                    // median-filter tag. Results go to a separate buffer so every median uses
                    // unfiltered neighbours.
                    if ( IsEP1 
                        && !FreeImageAPIs.ImageFileTagExist(strFileName, FreeImageAPIs.TagMedianFilter)) {
                        ushort[] temp = new ushort[image_width * image_height];
                        for (int x=0 ; x < image_height ; ++x ) {
                            for (int y=0 ;y < image_width ; ++y ) {
                                // Edge columns have one neighbour only and are copied unchanged.
                                if (y== 0 || y== image_width-1 ) {
                                    temp[y+ x* image_width] = usImage[y+x*image_width];
                                    continue;
                                }
                                int v0 = usImage[y-1+x*image_width];
                                int v1 = usImage[y  +x*image_width];
                                int v2 = usImage[y+1+x*image_width];
                                // Takes the median of left, centre and right: the centre if it
                                // lies between the others, else the left if it does, else the
                                // right; e.g. 10, 50, 20 gives 20.
                                if (v0 <= v1 && v1<= v2 || v0>= v1 && v1>= v2) {
                                    // no change
                                    temp[y+x*image_width] = (ushort) v1;
                                    continue;
                                }
                                if (v1 <= v0 && v0<= v2 || v1>= v0 && v0>= v2) {
                                    // replace v0
                                    temp[y+x*image_width] = (ushort) v0;
                                    continue;
                                }
                                // replace v2
                                temp[y+x*image_width] = (ushort) v2;
                            }
                        }
                        // save back to img
                        for (int x=0 ; x < image_height ; ++x ) {
                            for (int y=0 ;y < image_width ; ++y ) {
                                usImage[y+x*image_width] = temp[y+x*image_width] ;
                            }
                        }
                    }
				    break;
            }

			// crop image according to a pre-determined area in crop.txt
			// under data folder
			int x0 =0, y0=0, cropWidth=0, cropHeight=0;
			if (GetCropImageArea(strFileName, ref x0, ref y0, ref cropWidth, ref cropHeight))
			{
				CropImage(x0, y0, cropWidth, cropHeight);
			}
			return( true );
		}

		/// <summary>
		/// Moves the wd-by-ht rectangle at (x0, y0) to the front of the buffer and shrinks the
		/// size, keeping the array length. Copying rows from the top never overwrites a pixel
		/// before it is read, because each destination index x*wd+y is at most its source index;
		/// e.g. width 10, crop at (2, 3): element 0 takes element 32. Out-of-range rectangles
		/// return false with nothing changed.
		/// </summary>
		public bool CropImage(int x0, int y0, int wd, int ht)
		{
			if (x0<0 || y0 <0 || wd<0 || ht <0 ||
				x0+wd > m_size.Width || y0+ht>m_size.Height)
			{
				return false;
			}
			ushort[] pixelArray = (ushort[])m_PixelData;
			for (int x=0 ; x < ht ; ++x ) {
				for (int y=0;y<wd; ++y ) {
					pixelArray[x*wd+y] = pixelArray[(x+y0)*m_size.Width+y+x0];
				}
			}
			m_size.Width = wd;
			m_size.Height = ht;
			// no need to adjust memory, caller handles it.

			return true;
		}
	
		
		/// <summary>
		/// Reads only the first line as x0, y0, width, height split by the CSV delimiter. Returns
		/// false when the file is absent, fields are missing or not numbers (exceptions are
		/// caught), a value is negative, width or height is zero, or the rectangle exceeds the
		/// current image.
		/// </summary>
		private bool GetCropImageArea (string strFileName, ref int x0, ref int y0, ref int width, ref int height)
		{
			string dir = Path.GetDirectoryName(strFileName);
			string cropFile = Path.Combine (dir, @"crop.txt");
			if (!File.Exists(cropFile)) {
				// no crop file
				return false;
			}
			
			x0 = y0 = width= height = 0 ;
			try {
				// it is just four integer numbers separated by the CSV delimiter.
				string[] seperator = new string [] {Utilities.CSVDelimitor()};
				StreamReader sr = new StreamReader (cropFile);
				string strLine = sr.ReadLine();
				sr.Close ();
				string[] nums = strLine.Split (seperator, StringSplitOptions.None);
				x0 = Convert.ToInt32 (nums [0]);
				y0 = Convert.ToInt32 (nums [1]);
				width =  Convert.ToInt32 (nums [2]);
				height = Convert.ToInt32 (nums [3]);
				if (x0 < 0 || y0< 0 || width <=0 || height <=0) 
				{
					return false;
				}
				if (x0+width > m_size.Width)
				{
					return false;
				}
				if (y0+height > m_size.Height)
				{
					return false;
				}

			}
			catch 
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only an exact lowercase .j2k extension selects J2K; anything else, including .J2K or no
		/// extension, is treated as 16-bit TIFF.
		/// </summary>
		private eImageProcessType GetImageType(string filename)
		{
			eImageProcessType type = eImageProcessType.Tiff16BitGrayscale;
			if (Path.GetExtension(filename) == ".j2k")
			{
				type = eImageProcessType.J2K16BitGrayscale;
			}
			return type;
		}

        #region IDisposable Members


        /// <summary>
        /// Nothing to release here; virtual so derived images can free their own resources.
        /// </summary>
        public virtual void Dispose()
        {
        }
        #endregion
    }
}
