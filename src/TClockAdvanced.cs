namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices
{
    /// <summary>
    /// Advanced TClock operations, reached through TClock.Advanced.
    /// </summary>
    public class TClockAdvanced
    {
        private TClock _tClock;

        internal TClockAdvanced(TClock tClock)
        {
            _tClock = tClock;
        }

        /// <summary>
        /// Synchronizes the devices in the TClock with the given options.
        /// </summary>
        public void SynchronizeWithOptions(PrecisionTimeSpan minTime, SynchronizationOption options)
        {
            _tClock.TClockImpl.SynchronizeWithOptions(minTime.TotalSeconds, options);
        }

        /// <summary>
        /// First step of the sync pulse sender synchronization.
        /// </summary>
        public void SetupForSyncPulseSenderSynchronize(PrecisionTimeSpan minTime)
        {
            _tClock.TClockImpl.SetupForSyncPulseSenderSynchronize(minTime.TotalSeconds);
        }

        /// <summary>
        /// Second step of the sync pulse sender synchronization.
        /// </summary>
        public void SynchronizeToSyncPulseSender(PrecisionTimeSpan minTime)
        {
            _tClock.TClockImpl.SynchronizeToSyncPulseSender(minTime.TotalSeconds);
        }

        /// <summary>
        /// Last step of the sync pulse sender synchronization.
        /// </summary>
        public void FinishSyncPulseSenderSynchronize(PrecisionTimeSpan minTime)
        {
            _tClock.TClockImpl.FinishSyncPulseSenderSynchronize(minTime.TotalSeconds);
        }

        /// <summary>
        /// Last step of the sync pulse sender synchronization, with the given adjustment type.
        /// </summary>
        public void FinishSyncPulseSenderSynchronize(PrecisionTimeSpan minTime, AdjustmentType adjustmentType)
        {
            _tClock.TClockImpl.FinishSyncPulseSenderSynchronizeWithAdjustmentType(minTime.TotalSeconds, adjustmentType);
        }

        /// <summary>
        /// Applies a TClock adjustment to the sync pulse sender through its timebase.
        /// </summary>
        public void AdjustSyncPulseSenderTClockTimebase(double tClockAdjustment)
        {
            _tClock.TClockImpl.AdjustSyncPulseSenderTClockTimebase(tClockAdjustment);
        }

        /// <summary>
        /// Applies a TClock adjustment to the sync pulse sender through its divisors.
        /// </summary>
        public void AdjustSyncPulseSenderTClockDivisors(double tClockAdjustment)
        {
            _tClock.TClockImpl.AdjustSyncPulseSenderTClockDivisors(tClockAdjustment);
        }

        /// <summary>
        /// Computes the TClock adjustment for a distributed TClock from the sender and receiver measurements.
        /// </summary>
        public double GetTClockAdjustmentForDistributedTClock(double tClockPeriod, double[] measurementsForSender, double[] measurementsForReceiver)
        {
            return _tClock.TClockImpl.GetTClockAdjustmentForDistributedTClock(tClockPeriod, measurementsForSender, measurementsForReceiver);
        }

        /// <summary>
        /// Gets the largest TClock drift between the devices, in parts per million.
        /// </summary>
        public double GetTClockDriftInPPM(PrecisionTimeSpan minTime)
        {
            return _tClock.TClockImpl.GetTClockDriftInPPM(minTime.TotalSeconds);
        }
    }
}
