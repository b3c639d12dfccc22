/*
 * Runs a two-device TClock session from start to finish and prints the period and start trigger
 * master chosen for each device. InstrumentSession turns an integer session number into the
 * HandleRef that TClock reads through ITClockSynchronizableDevice. Main then configures shared
 * triggers, synchronizes, initiates and waits, in that order, because Initiate throws if
 * Synchronize has not run.
 */
using System;
using System.Runtime.InteropServices;
using NationalInstruments;
using NationalInstruments.ModularInstruments.SystemServices.TimingServices;

namespace TClockExample
{
    /// <summary>
    /// An instrument session, as a caller's driver session would hand it to TClock.
    /// </summary>
    internal sealed class InstrumentSession : ITClockSynchronizableDevice
    {
        private HandleRef _handle;

        public InstrumentSession(int session)
        {
            // The IntPtr holds only the session number. ToString prints it, for example "session
            // 1".
            _handle = new HandleRef(this, new IntPtr(session));
        }

        public HandleRef Handle
        {
            get { return _handle; }
        }

        public override string ToString()
        {
            return "session " + _handle.Handle;
        }
    }

    internal static class Program
    {
        private static void Main()
        {
            TClock tClock = new TClock(new InstrumentSession(1), new InstrumentSession(2));
            tClock.ConfigureForHomogeneousTriggers();
            tClock.Synchronize(PrecisionTimeSpan.FromSeconds(1e-6));
            tClock.Initiate();
            tClock.WaitUntilDone(PrecisionTimeSpan.FromSeconds(1));

            Console.WriteLine("IsDone: {0}", tClock.IsDone);
            for (int i = 0; i < tClock.DevicesToSynchronize.Count; i++)
            {
                DeviceToSynchronize device = tClock.DevicesToSynchronize[i];
                // device.Device is the InstrumentSession that was passed in, so its ToString
                // supplies the "session N" label.
                Console.WriteLine("{0}: TClockActualPeriod {1} s, StartTriggerMaster {2}", device.Device, device.TClockActualPeriod, device.StartTriggerMaster);
            }
        }
    }
}
