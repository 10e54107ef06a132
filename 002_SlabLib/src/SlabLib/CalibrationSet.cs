using System.Collections.Generic;
using ServiceContracts;

namespace SlabLib
{
    /// <summary>
    /// Calibrations by name.
    /// </summary>
    public class CalibrationSet : Dictionary<string, Calibration>
    {
    }

    /// <summary>
    /// Reports progress: a message, the number of steps and the steps done.
    /// </summary>
    public delegate void ShowStatus(string message, int maxValue, int currentValue);
}
