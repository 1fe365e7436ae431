/*
 * Keeps a named list of weak references and reports how many targets are still alive beside the
 * list's total.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelmemex.VelnoRia.Common
{
 public class ReferenceTracker
 {
  public string TrackName = "";
  public System.Collections.Generic.List<WeakReference> arReferences = new List<WeakReference>(); 
  
  public override string ToString()
  {
   int n1 = 0;
   foreach (WeakReference r in this.arReferences.ToArray())
   {
    if (r.IsAlive)
    {
     n1++;
    } 
   }
   
   // Collected targets still count in Total.
   return "(" + n1 + ") " + this.TrackName + " Total = " + this.arReferences.Count;
  }
 };
}
