using System.Runtime.InteropServices;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices
{
    /// <summary>
    /// An instrument session that TClock can synchronize; the caller's session implements it.
    /// </summary>
    public interface ITClockSynchronizableDevice
    {
        /// <summary>
        /// Gets the native session handle of the device.
        /// </summary>
        HandleRef Handle { get; }
    }
}
