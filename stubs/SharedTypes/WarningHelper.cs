// Stand-in for the shared NationalInstruments.Restricted.WarningHelper: reports a driver warning
// through System.Diagnostics.Trace.
using System.Diagnostics;
using System.Globalization;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Makes a warning from a driver visible to the program.
    /// </summary>
    public static class WarningHelper
    {
        public static void Warn(int status, string message, object sender)
        {
            Trace.TraceWarning(string.Format(CultureInfo.InvariantCulture, "Warning {0} from {1}: {2}", status, sender, message));
        }
    }
}
