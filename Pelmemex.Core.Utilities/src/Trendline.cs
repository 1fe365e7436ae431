/*
 * The least-squares straight line through values taken at the given unit ids, as
 * HealthStatistics.CalculateTrendLine returns it: value = Slope * unitId + Intercept. With fewer
 * than two distinct ids the line is flat at the mean value (zero when there are no values).
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelmemex.Core.Utilities
{
    public class Trendline
    {
        public Trendline(IList<double> values, IList<int> unitIds)
        {
            int n = values.Count;
            if (n == 0)
                return;

            double meanX = unitIds.Average();
            double meanY = values.Average();
            double sxy = 0, sxx = 0;
            for (int i = 0; i < n; i++)
            {
                sxy += (unitIds[i] - meanX) * (values[i] - meanY);
                sxx += (unitIds[i] - meanX) * (unitIds[i] - meanX);
            }

            Slope = sxx == 0 ? 0 : sxy / sxx;
            Intercept = meanY - Slope * meanX;
        }

        public double Slope { get; private set; }

        public double Intercept { get; private set; }
    }
}
