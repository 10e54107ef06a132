using System.Collections.Generic;
using System.Linq;
using ServiceContracts;

namespace SlabLib
{
    /// <summary>
    /// The calibrations a database holds, by name.
    /// </summary>
    public class CalibrationSet : Dictionary<string, Calibration>
    {
        public CalibrationSet(SlabsmithDBDataContext database)
        {
            foreach (Calibration calibration in database.Calibrations.ToList())
                this[calibration.Name ?? ""] = calibration;
        }
    }

    /// <summary>
    /// Reports progress: a message, the number of steps and the steps done.
    /// </summary>
    public delegate void ShowStatus(string message, int maxValue, int currentValue);
}
