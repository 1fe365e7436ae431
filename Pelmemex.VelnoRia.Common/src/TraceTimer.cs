/*
 * Accumulates elapsed milliseconds per call, tracking last, lowest, highest, total and running
 * average under a name.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
 public class TraceTimer
 {
  /// <summary>
  /// These extremes let the first sample set both bounds.
  /// </summary>
  public long lowest = long.MaxValue;
  public long highest = long.MinValue;
  
  public string TrackName = "";
  
  public long totalTime;
  public long totalCount;
  public long last;
  
  public float average;
  
  public void AddTime(DateTime start, DateTime end)
  {
   this.totalCount ++;
   // Ticks are 100 ns; dividing by 10000 truncates to milliseconds, e.g. 25000 ticks gives 2.
   this.last = (end.Ticks - start.Ticks) / 10000;
   this.totalTime += this.last;
   
   if (this.last < this.lowest) this.lowest = this.last;
   if (this.last > this.highest) this.highest = this.last;
   
   this.average = (float)this.totalTime / this.totalCount;
  }
  
  public override string ToString()
  {
   return String.Format("{0} ({1}) - {2} - AHLT({3},{4},{5},{6}) ", TrackName, totalCount, this.last, this.average, this.highest, this.lowest, this.totalTime);
  }
 }
}
