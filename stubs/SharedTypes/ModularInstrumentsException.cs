// Stand-in for the shared ModularInstrumentsException: the error a driver reports, with its code.
using System;

namespace NationalInstruments.ModularInstruments
{
    /// <summary>
    /// An error reported by an instrument driver.
    /// </summary>
    public class ModularInstrumentsException : Exception
    {
        private int _errorCode;

        public ModularInstrumentsException(string message)
            : base(message)
        {
        }

        public ModularInstrumentsException(string message, int errorCode)
            : base(message)
        {
            _errorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the driver returned.
        /// </summary>
        public int ErrorCode
        {
            get { return _errorCode; }
        }
    }
}
