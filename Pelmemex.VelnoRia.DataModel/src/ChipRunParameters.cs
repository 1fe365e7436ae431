/*
 * Copies the component-quantity list and the Dye and ProbeType child parameters from a chip run's
 * reagent container into the run's own parameter store. Both the run and its container must
 * implement IParameterStore, and the container must have Params; otherwise nothing changes.
 * ComponentQuantity is created on the run when missing. Dye and ProbeType are only merged into
 * parameters the run already has.
 */
using System;
using System.Collections.Generic;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    public static class ChipRunParameters
    {
        /// <summary>
        /// Returns without writing anything when the run, its container, either store or the
        /// container's Params is null.
        /// </summary>
        public static void CopyParametersFromReagentPlateContainer(this ChipRun chipRun)
        {
            if (chipRun == null || chipRun.reagentContainer == null)
            {
                return;
            }

            // The "as" casts give null when the run or container type does not implement
            // IParameterStore, which the next check turns into an early return.
            IParameterStore storeToCopyTo = chipRun as IParameterStore;
            IParameterStore storeToHarvestFrom = chipRun.reagentContainer as IParameterStore;
            if ((storeToCopyTo == null) || (storeToHarvestFrom == null))
            {
                return;
            }

            if (storeToHarvestFrom == null || storeToHarvestFrom.Params == null)
            {
                return;
            }

            //ComponentQuantity
            Parameter donorParam = storeToHarvestFrom.Params[BaseParameters.ComponentQuantity];
            // The run's list is replaced, not merged: a donor list {2, 4} leaves the run with
            // exactly {2, 4}, whatever it held before.
            if (donorParam != null && donorParam.SelectionValues != null)
            {
                int nElems = donorParam.SelectionValues.Count;
                if (storeToCopyTo.Params == null)
                    storeToCopyTo.Params = new ParameterCollection();
                Parameter param = storeToCopyTo.Params[BaseParameters.ComponentQuantity];
                if (param == null)
                {
                    BaseParameters paramType = BaseParameters.ComponentQuantity;
                    param = new Parameter(paramType.ToString());
                    storeToCopyTo.Params.Add(param); //add a ComponentQuantity parameter to parameter collection
                }
                param.SelectionValues = new System.Collections.ArrayList();

                for (int i = 0; i < nElems; i++)
                {
                    // Each value is unboxed as int, so the donor list must hold boxed ints; any
                    // other type throws InvalidCastException partway through filling the new list.
                    int val = (int)donorParam.SelectionValues[i];
                    param.SelectionValues.Add(val);
                }
            }

            // Params can still be null here only when the donor had no usable ComponentQuantity
            // and the run had no collection, leaving nothing to merge Dye or ProbeType into.
            if (storeToCopyTo.Params == null)
            {
                return;
            }

            Parameter sourceParam = storeToHarvestFrom.Params[BaseParameters.Dye];
            Parameter destParam = storeToCopyTo.Params[BaseParameters.Dye];
            // Dye children are merged only when both sides already have a Dye parameter; none is
            // created on the run.
            if (sourceParam != null && destParam != null)
            {
                foreach (Parameter param in sourceParam)
                {
                    // A child with the same name is removed before the copy is added, so each name
                    // appears once after the merge.
                    Parameter tmpParam = destParam[param.Name];
                    if (tmpParam != null)
                        destParam.Remove(tmpParam);

                    Parameter param1 = new Parameter(param);
                    // The copy takes the run's Dye value range, not the source child's.
                    param1.ValueRange = new Range(destParam.ValueRange);
                    destParam.Add(param1);
                }
            }

            // Same merge as for Dye, applied to ProbeType children.
            sourceParam = storeToHarvestFrom.Params[BaseParameters.ProbeType];
            destParam = storeToCopyTo.Params[BaseParameters.ProbeType];
            if (sourceParam != null && destParam != null)
            {
                foreach (Parameter param in sourceParam)
                {
                    Parameter tmpParam = destParam[param.Name];
                    if (tmpParam != null)
                        destParam.Remove(tmpParam);

                    Parameter param1 = new Parameter(param);
                    param1.ValueRange = new Range(destParam.ValueRange);
                    destParam.Add(param1);
                }
            }
        }        
    }
}
