/*
 * Stores an optional custom order for heat-map rows and columns. Each setter copies a List<int>
 * into an untyped ArrayList field, and each getter copies it back into a new list. A null argument
 * leaves the stored order unchanged, a getter returns null until an order has been set, and
 * because each call copies, later changes to a caller's list never affect the stored order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()] 
    public class CustomHeatMapLayout
    {
        private ArrayList columnOrder = null;
        private ArrayList rowOrder = null;

        public void SetRowOrder(List<int> list)
        {
            if (list == null)
            {
                return;
            }

            rowOrder = new ArrayList();
            for (int ndx = 0; ndx < list.Count; ndx++)
            {
                rowOrder.Add(list[ndx]);
            }
        }

        public void SetColumnOrder(List<int> list)
        {
            if (list == null)
            {
                return;
            }

            columnOrder = new ArrayList();
            for(int ndx=0; ndx<list.Count; ndx++)
            {
                columnOrder.Add(list[ndx]);
            }
        }

        public List<int> GetRowOrder()
        {
            if (rowOrder == null)
            {
                return null;
            }
            List<int> list = new List<int>();
            for (int ndx = 0; ndx < rowOrder.Count; ndx++)
            {
                // The unboxing cast relies on every stored item being an int, which SetRowOrder
                // ensures.
                list.Add((int) rowOrder[ndx]);
            }
            return list;
        }

        public List<int> GetColumnOrder()
        {
            if (columnOrder == null)
            {
                return null;
            }
            List<int> list = new List<int>();
            for (int ndx = 0; ndx < columnOrder.Count; ndx++)
            {
                list.Add((int) columnOrder[ndx]);
            }
            return list;
        }
    }
}
