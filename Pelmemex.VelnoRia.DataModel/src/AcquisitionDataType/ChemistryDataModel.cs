/*
 * Keeps process-wide static tables of dyes, quenchers, probe types and related chemistry records,
 * and offers case-insensitive name lookups over them. Each lookup scans its array linearly and
 * returns the first match, or null when the array is null or nothing matches. AddProbeType appends
 * a probe type and then passes its reporter dye and quencher through the add-if-missing helpers,
 * so the probe points at the instances held in the shared tables. Every addition allocates a new
 * array one element longer, copies the old entries and swaps it in.
 */
using System.Xml.Serialization;

using Pelmemex.VelnoRia.ErrorHandle;
using System.Windows.Forms;


namespace Pelmemex.VelnoRia.DataModel.AcquisitionDataType 
{
  // find probe type in the arrays;
  // dyes, quenchers can be shared by multiple probes;
  // they are not supposed to be editable after creation;
  public class ChemistryData
  {
    public static Dye[] DyeArray;
    public static Quencher [] QuencherArray;
    public static ProbeType [] ProbeTypeArray;
    public static Detector [] DetectorArray;
    public static ActiveProbeType [] ActiveProbeTypeArray;
        
    public static Dye[] Appending_DyeArray;
    public static Quencher[] Appending_QuencherArray;
    public static ProbeType[] Appending_ProbeTypeArray;
        
    public static ProbeType FindProbeType( string strProbeTypeName )
    {
      if( ProbeTypeArray == null ) return null;

      for ( int k = 0; k < ProbeTypeArray.Length; k++ )
      {
        // The comparison ignores case, so "abc" and "ABC" match, and the earliest entry in array
        // order wins.
        if ( string.Compare ( strProbeTypeName, ProbeTypeArray[k].Name, true) == 0 ) 
          return ProbeTypeArray[k];
      }

      return null;
      
    } // end of FindProbeType 
    
    /// <summary>
    /// Returns an entry with default_pt's name, ignoring case, but a different
    /// dTargetInitialDesiredIntensity; returns null if every same-named entry has the same
    /// intensity or there is none.
    /// </summary>
    public static ProbeType FindProbeTypeWithDifferentTargetIntensity( ProbeType default_pt )
    {
        if (ProbeTypeArray == null) return null;
                
        for (int k = 0; k < ProbeTypeArray.Length; k++)
        {
            if ((string.Compare(default_pt.Name, ProbeTypeArray[k].Name, true) == 0) && ( default_pt.dTargetInitialDesiredIntensity != ProbeTypeArray[k].dTargetInitialDesiredIntensity))
                return ProbeTypeArray[k];
        }

        return null;
      
    } // end of FindProbeTypeWithDifferentTargetIntensity 

    
    public static Quencher FindQuencher( string strQuencherName ) 
    {
      if( QuencherArray == null ) return null;

      for ( int k = 0; k < QuencherArray.Length; k++ ) 
      {
        if ( string.Compare ( strQuencherName, QuencherArray[k].Name, true ) == 0 ) 
          return QuencherArray [k];
      }

      return null;

    } // end of FindQuencher 

    /// <summary>
    /// ProbeTypeArray, DyeArray and QuencherArray must already be non-null, because their Length is
    /// read without a check.
    /// </summary>
    public static void AddProbeType( ProbeType pt)
    {
      ProbeType [] pt_temp = new ProbeType [ ProbeTypeArray.Length + 1 ];

      for ( int k = 0; k < ProbeTypeArray.Length; k++ ) 
        pt_temp[k] = ProbeTypeArray[k];

      pt_temp [ ProbeTypeArray.Length ] = pt;

      ProbeTypeArray = pt_temp;

      // Reassigning makes the probe refer to the dye and quencher objects already in the tables
      // when equivalent ones exist, so no duplicate is stored.
      pt.ReporterDye = AddDyeIfNotExist( pt.ReporterDye );
      pt.quencher = AddQuencherIfNotExist( pt.quencher );

    }

    public static Dye AddDyeIfNotExist( Dye dy )
    {
        for (int i = 0; i < DyeArray.Length; i++)
        {
            // Reuse is decided by Dye.HasSameSetup, not by name, so a dye with a matching name but
            // a different setup falls through and is added under a new name.
            if (Dye.HasSameSetup( DyeArray[i], dy))
            {
                return DyeArray[i];
            }
        }
            
      Dye[] dy_temp = new Dye [ DyeArray.Length + 1 ];

      for ( int i = 0; i < DyeArray.Length; i++ ) 
        dy_temp[i] = DyeArray[i];
      
      // Appends "-1", "-2" and so on to the original name until no existing dye name matches it,
      // ignoring case. For example, with "X" and "X-1" present, "X" conflicts, then "X-1"
      // conflicts, and "X-2" is chosen.
      bool bConflict = true;
      string strName = string.Copy (dy.Name);
      int iAppendedNumber = 1;
      while (bConflict)
      {
          bConflict = false;
          for (int i = 0; i < DyeArray.Length; i++)
          {
              if (string.Compare(DyeArray[i].Name, strName, true) == 0)
                  bConflict = true;
          }

          if (bConflict)
              strName = dy.Name + "-" + iAppendedNumber.ToString();

          iAppendedNumber++;
      }

      // The passed-in dye object is renamed in place and stored itself, so the caller's instance
      // becomes the table entry.
      dy.Name = strName;

      dy_temp [ DyeArray.Length ] = dy;
      DyeArray = dy_temp;

      return dy;
    }

    public static Quencher AddQuencherIfNotExist( Quencher qu )
    {
        for (int i = 0; i < QuencherArray.Length; i++)
        {
            // Unlike dyes, quenchers are matched by name alone and are never renamed.
            if (string.Compare(QuencherArray[i].Name, qu.Name, true) == 0)
            {
                return QuencherArray[i];
            }
        }
            
      Quencher[] qu_temp = new Quencher [ QuencherArray.Length + 1 ];

      for ( int i = 0; i < QuencherArray.Length; i++ ) qu_temp[i] = QuencherArray[i];
      
      qu_temp [ QuencherArray.Length ] = qu;
      QuencherArray = qu_temp ;

      return qu;
    }

    public static Dye FindDye( string strDyeName )
    {
      if( DyeArray == null ) return null;

      for ( int k = 0; k < DyeArray.Length; k++ ) 
      {
        if ( string.Compare ( strDyeName, DyeArray[k].Name, true ) == 0 ) 
          return DyeArray[k];
      }

      return null;

    } // end of FindDye

    /// <summary>
    /// Matches on name, ignoring case, with a differing d60To20ExposureRatio, in the same way as
    /// the probe-type intensity check.
    /// </summary>
    public static Dye FindDyeWithDifferentExpoRatio(Dye dy)
    {
        if (DyeArray == null) return null;

        for (int k = 0; k < DyeArray.Length; k++)
        {
            if ((string.Compare(dy.Name, DyeArray[k].Name, true) == 0) && (dy.d60To20ExposureRatio != DyeArray[k].d60To20ExposureRatio))
                return DyeArray[k];
        }

        return null;
    }
  
    
  }


  public class ActiveProbeType
	{		
		public ProbeType probeType;
		public double dExposureTimeInSec;
	}
}
