// Stand-in for the shared NationalInstruments.PrecisionTimeSpan type: a span of time held in seconds.
namespace NationalInstruments
{
    /// <summary>
    /// A span of time, as the TClock library reads it: in seconds.
    /// </summary>
    public struct PrecisionTimeSpan
    {
        private double _totalSeconds;

        private PrecisionTimeSpan(double totalSeconds)
        {
            _totalSeconds = totalSeconds;
        }

        /// <summary>
        /// Makes a span of the given number of seconds.
        /// </summary>
        public static PrecisionTimeSpan FromSeconds(double seconds)
        {
            return new PrecisionTimeSpan(seconds);
        }

        /// <summary>
        /// Gets the span in seconds.
        /// </summary>
        public double TotalSeconds
        {
            get { return _totalSeconds; }
        }
    }
}
