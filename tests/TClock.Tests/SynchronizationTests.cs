/*
 * Runs the synchronization steps of TClock on TestDevice instances and checks the values each step
 * leaves on the devices. The tests cover the order the calls must follow: Synchronize before
 * Initiate or WaitUntilDone, and the three-step sync pulse sender sequence. They also cover
 * property and trigger master round trips and the numbers derived from periods and delays. Finally
 * they check how driver results reach the caller, with errors as ModularInstrumentsException and
 * warnings as text on System.Diagnostics.Trace.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices.Tests
{
    public class SynchronizationTests
    {
        /// <summary>
        /// Absolute tolerance for xUnit's double comparison, used for derived values such as 0.5e-6
        /// and 1.3e-6, which need not equal the literal exactly after floating point arithmetic.
        /// </summary>
        private const double Tolerance = 1e-15;

        private static PrecisionTimeSpan Seconds(double seconds)
        {
            return PrecisionTimeSpan.FromSeconds(seconds);
        }

        [Fact]
        public void ConfigureForHomogeneousTriggersMakesTheFirstDeviceEveryMaster()
        {
            TestDevice first = new TestDevice();
            TClock tClock = new TClock(first, new TestDevice());

            tClock.ConfigureForHomogeneousTriggers();

            // The first device becomes the start, reference and pause trigger master for both
            // devices, itself included.
            for (int i = 0; i < 2; i++)
            {
                Assert.Same(first, tClock.DevicesToSynchronize[i].StartTriggerMaster);
                Assert.Same(first, tClock.DevicesToSynchronize[i].ReferenceTriggerMaster);
                Assert.Same(first, tClock.DevicesToSynchronize[i].PauseTriggerMaster);
            }
        }

        [Fact]
        public void SynchronizeSetsTheActualPeriodFromTheMinimumTime()
        {
            TClock tClock = new TClock(new TestDevice(), new TestDevice());

            // The parameterless overload must still give a positive period, the same on both
            // devices. Its exact value is not fixed by the test.
            tClock.Synchronize();
            double defaultPeriod = tClock.DevicesToSynchronize[0].TClockActualPeriod;
            Assert.True(defaultPeriod > 0);
            Assert.Equal(defaultPeriod, tClock.DevicesToSynchronize[1].TClockActualPeriod);

            // An explicit minimum of 2.5e-3 is read back exactly, with no tolerance. A negative
            // minimum throws ModularInstrumentsException.
            tClock.Synchronize(Seconds(2.5e-3));
            Assert.Equal(2.5e-3, tClock.DevicesToSynchronize[0].TClockActualPeriod);
            Assert.Equal(2.5e-3, tClock.DevicesToSynchronize[1].TClockActualPeriod);
            Assert.Throws<ModularInstrumentsException>(() => tClock.Synchronize(Seconds(-1)));
        }

        [Fact]
        public void InitiateMakesTheTClockDone()
        {
            TClock tClock = new TClock(new TestDevice(), new TestDevice());

            // Initiate throws if Synchronize has not run yet.
            Assert.Throws<ModularInstrumentsException>(() => tClock.Initiate());
            tClock.Synchronize();
            Assert.False(tClock.IsDone);
            // Before Initiate the TClock is not done, so a 0.01 s wait ends in an exception
            // instead of returning.
            Assert.Throws<ModularInstrumentsException>(() => tClock.WaitUntilDone(Seconds(0.01)));

            tClock.Initiate();

            Assert.True(tClock.IsDone);
            // Once the TClock is done, the same wait returns without throwing.
            tClock.WaitUntilDone(Seconds(0.01));
        }

        [Fact]
        public void PropertiesAreSetAndReadBack()
        {
            TClock tClock = new TClock(new TestDevice(), new TestDevice());
            DeviceToSynchronize device = tClock.DevicesToSynchronize[1];

            // Each string property reads back what was written to it.
            device.SampleClockDelay = 4e-9;
            device.ExportedSyncPulseOutputTerminal = "PXI_Trig0";
            device.SyncPulseClockSource = "PXI_Clk10";
            device.SyncPulseSource = "PFI0";
            device.ExportedTClockOutputTerminal = "PXI_Trig1";
            device.SyncPulseSenderSyncPulseSource = "PFI1";

            Assert.Equal(4e-9, device.SampleClockDelay);
            Assert.Equal("PXI_Trig0", device.ExportedSyncPulseOutputTerminal);
            Assert.Equal("PXI_Clk10", device.SyncPulseClockSource);
            Assert.Equal("PFI0", device.SyncPulseSource);
            Assert.Equal("PXI_Trig1", device.ExportedTClockOutputTerminal);
            Assert.Equal("PFI1", device.SyncPulseSenderSyncPulseSource);
            // The other device still reads an empty SyncPulseSource, which shows settings are kept
            // per device. Assigning null is refused rather than stored as empty.
            Assert.Equal(string.Empty, tClock.DevicesToSynchronize[0].SyncPulseSource);
            Assert.Throws<ArgumentNullException>(() => device.SyncPulseSource = null);
        }

        [Fact]
        public void TriggerMastersAreSetAndReadBackFromTheCollection()
        {
            TestDevice first = new TestDevice();
            TestDevice second = new TestDevice();
            TClock tClock = new TClock(first, second);
            DeviceToSynchronize device = tClock.DevicesToSynchronize[0];

            // A master must be a device in the same TClock: a device from outside is refused, an
            // unset master reads null and null cannot be assigned. Script trigger masters are kept
            // per trigger name, so the two names hold different masters.
            device.StartTriggerMaster = second;
            device.ReferenceTriggerMaster = second;
            device.PauseTriggerMaster = first;
            device.SequencerFlagMaster = second;
            device.SetScriptTriggerMaster("ScriptTrigger0", second);
            device.SetScriptTriggerMaster("ScriptTrigger1", first);

            Assert.Same(second, device.StartTriggerMaster);
            Assert.Same(second, device.ReferenceTriggerMaster);
            Assert.Same(first, device.PauseTriggerMaster);
            Assert.Same(second, device.SequencerFlagMaster);
            Assert.Same(second, device.GetScriptTriggerMaster("ScriptTrigger0"));
            Assert.Same(first, device.GetScriptTriggerMaster("ScriptTrigger1"));
            Assert.Null(tClock.DevicesToSynchronize[1].StartTriggerMaster);
            Assert.Throws<ModularInstrumentsException>(() => device.StartTriggerMaster = new TestDevice());
            Assert.Throws<ModularInstrumentsException>(() => device.SetScriptTriggerMaster("ScriptTrigger0", new TestDevice()));
            Assert.Throws<ArgumentNullException>(() => device.PauseTriggerMaster = null);
        }

        [Fact]
        public void ExternalSyncPulseMeasurementNeedsASynchronizedDevice()
        {
            TClock tClock = new TClock(new TestDevice());
            DeviceToSynchronize device = tClock.DevicesToSynchronize[0];
            // The expected 0.5e-6 equals the 2.5e-6 delay minus two whole 1e-6 periods. Before
            // Synchronize the measurement call throws.
            device.SampleClockDelay = 2.5e-6;

            Assert.Throws<ModularInstrumentsException>(() => device.GetTClockMeasurementForExternalSyncPulse());
            tClock.Synchronize(Seconds(1e-6));

            Assert.Equal(0.5e-6, device.GetTClockMeasurementForExternalSyncPulse(), Tolerance);
        }

        [Fact]
        public void SyncPulseSenderSequenceRunsInOrder()
        {
            TClock tClock = new TClock(new TestDevice(), new TestDevice());

            // The sync pulse sender steps must run in the order Setup,
            // SynchronizeToSyncPulseSender, Finish. Calling a step out of order throws.
            Assert.Throws<ModularInstrumentsException>(() => tClock.Advanced.SynchronizeToSyncPulseSender(Seconds(0)));
            tClock.Advanced.SetupForSyncPulseSenderSynchronize(Seconds(0));
            Assert.Throws<ModularInstrumentsException>(() => tClock.Advanced.FinishSyncPulseSenderSynchronize(Seconds(1e-6)));
            tClock.Advanced.SynchronizeToSyncPulseSender(Seconds(0));
            tClock.Advanced.FinishSyncPulseSenderSynchronize(Seconds(1e-6));
            Assert.Equal(1e-6, tClock.DevicesToSynchronize[1].TClockActualPeriod);

            // A second round works once the first has finished. The cast value 7 is refused as an
            // AdjustmentType, while TClockDivisor sets the 2e-6 period.
            tClock.Advanced.SetupForSyncPulseSenderSynchronize(Seconds(0));
            tClock.Advanced.SynchronizeToSyncPulseSender(Seconds(0));
            Assert.Throws<ModularInstrumentsException>(() => tClock.Advanced.FinishSyncPulseSenderSynchronize(Seconds(2e-6), (AdjustmentType)7));
            tClock.Advanced.FinishSyncPulseSenderSynchronize(Seconds(2e-6), AdjustmentType.TClockDivisor);
            Assert.Equal(2e-6, tClock.DevicesToSynchronize[0].TClockActualPeriod);
        }

        [Fact]
        public void DistributedTClockAdjustmentIsAppliedThroughBothAdjustMethods()
        {
            TClock tClock = new TClock(new TestDevice(), new TestDevice());
            // Adjusting the timebase before Synchronize throws.
            Assert.Throws<ModularInstrumentsException>(() => tClock.Advanced.AdjustSyncPulseSenderTClockTimebase(1e-9));
            tClock.Synchronize(Seconds(1e-6));

            // With a 1e-6 period and these two measurement arrays, the helper must return 0.3e-6.
            double adjustment = tClock.Advanced.GetTClockAdjustmentForDistributedTClock(1e-6, new double[] { 1e-7, 3e-7 }, new double[] { 1.4e-6, 1.6e-6 });
            Assert.Equal(0.3e-6, adjustment, Tolerance);

            // Adding 0.3e-6 to the 1e-6 period gives 1.3e-6 on the first device. Applying the
            // negated value through the divisor call brings the second device back to 1e-6.
            tClock.Advanced.AdjustSyncPulseSenderTClockTimebase(adjustment);
            Assert.Equal(1.3e-6, tClock.DevicesToSynchronize[0].TClockActualPeriod, Tolerance);
            tClock.Advanced.AdjustSyncPulseSenderTClockDivisors(-adjustment);
            Assert.Equal(1e-6, tClock.DevicesToSynchronize[1].TClockActualPeriod, Tolerance);
            // An empty array paired with a one-element array is refused, and so is a zero period
            // with a null array.
            Assert.Throws<ModularInstrumentsException>(() => tClock.Advanced.GetTClockAdjustmentForDistributedTClock(1e-6, new double[0], new double[] { 1e-7 }));
            Assert.Throws<ModularInstrumentsException>(() => tClock.Advanced.GetTClockAdjustmentForDistributedTClock(0, new double[] { 1e-7 }, null));
        }

        [Fact]
        public void SynchronizeWithOptionsAllowsDriftMeasuredInPartsPerMillion()
        {
            TestDevice first = new TestDevice();
            // A separate TClock first synchronizes the shared device at 1e-6, so the next TClock
            // starts with that device already running at that period.
            new TClock(first).Synchronize(Seconds(1e-6));
            TClock tClock = new TClock(first, new TestDevice());

            // With AllowTClockDrift the period stays at 1e-6 although 1.000002e-6 was requested.
            // The drift is (1.000002e-6 - 1e-6) / 1e-6 × 1e6 = 2 ppm, checked to six decimal
            // places.
            tClock.Advanced.SynchronizeWithOptions(Seconds(1.000002e-6), SynchronizationOption.AllowTClockDrift);
            Assert.Equal(1e-6, tClock.DevicesToSynchronize[0].TClockActualPeriod);
            Assert.Equal(2, tClock.Advanced.GetTClockDriftInPPM(Seconds(0)), 6);

            // Without the option the drift reads 0, and the option value 2 is refused.
            tClock.Advanced.SynchronizeWithOptions(Seconds(1.000002e-6), SynchronizationOption.None);
            Assert.Equal(0, tClock.Advanced.GetTClockDriftInPPM(Seconds(0)));
            Assert.Throws<ModularInstrumentsException>(() => tClock.Advanced.SynchronizeWithOptions(Seconds(0), (SynchronizationOption)2));
        }

        [Fact]
        public void DriverErrorReachesTheCallerWithItsMessageAndCode()
        {
            // A TestDevice built with session 0 makes the driver call fail. The exception carries
            // the driver's message text and a negative error code.
            TClock tClock = new TClock(new TestDevice(0));

            ModularInstrumentsException error = Assert.Throws<ModularInstrumentsException>(() => tClock.DevicesToSynchronize[0].SampleClockDelay = 1);

            Assert.Equal("ModularInstruments.NITClock: Session 0 is not a valid session.", error.Message);
            Assert.True(error.ErrorCode < 0);
        }

        [Fact]
        public void DriverWarningReachesWarningHelper()
        {
            // Warnings are written to Trace, so a listener over a StringWriter captures them. The
            // listener is removed in finally so it does not stay attached for later tests.
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            TClock tClock = new TClock(new TestDevice());
            string warnings;
            try
            {
                // A 1e-9 minimum is coerced, which gives a warning but no exception. The captured
                // text is saved before the string property calls so that later output can be
                // compared with it.
                tClock.Synchronize(Seconds(1e-9));
                listener.Flush();
                warnings = output.ToString();
                tClock.DevicesToSynchronize[0].SyncPulseSource = "PXI_Trig0";
                Assert.Equal("PXI_Trig0", tClock.DevicesToSynchronize[0].SyncPulseSource);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // A string read reports no warning of its own.
            listener.Flush();
            Assert.Contains("coerced", warnings);
            // Output after the string write equals the earlier capture, so the write added no
            // warning either. The coerced period is above the requested 1e-9.
            Assert.Equal(warnings, output.ToString());
            Assert.True(tClock.DevicesToSynchronize[0].TClockActualPeriod > 1e-9);
        }
    }
}
