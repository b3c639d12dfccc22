using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

// The driver keeps its last message for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices.Tests
{
    /// <summary>
    /// A device over a session number; each new device gets a session no other test uses.
    /// </summary>
    internal sealed class TestDevice : ITClockSynchronizableDevice
    {
        private static int _nextSession = 1000;
        private HandleRef _handle;

        public TestDevice()
            : this(Interlocked.Increment(ref _nextSession))
        {
        }

        public TestDevice(int session)
        {
            _handle = new HandleRef(this, new IntPtr(session));
        }

        public HandleRef Handle
        {
            get { return _handle; }
        }
    }
}
