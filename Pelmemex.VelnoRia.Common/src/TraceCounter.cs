/*
 * A named running count that callers raise and lower; nothing stops it going below zero.
 */
namespace Pelmemex.VelnoRia.Common
{
 public class TraceCounter
 {
  public string TrackName = "";
  
  public long totalCount;
  
  public void Increment()
  {
   this.totalCount ++;
  }
  
  public void Decrement()
  {
   this.totalCount --;
  }
  
  public override string ToString()
  {
   return this.TrackName + " (" + this.totalCount + ")";
  }
 }
}
