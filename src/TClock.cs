using NationalInstruments.ModularInstruments.SystemServices.TimingServices.Internal;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices
{
    /// <summary>
    /// TClock
    /// </summary>
    public class TClock
    {
        private TClockSynchronizableDevicesCollection _devicesToSynchronize;
        private TClockImpl _impl;
        private TClockAdvanced _advanced;

        #region Constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        public TClock()
        {
            this._devicesToSynchronize = new TClockSynchronizableDevicesCollection();
            this._devicesToSynchronize.Owner = this;
            this._impl = new TClockImpl(this);
            this._advanced = new TClockAdvanced(this);
        }

        /// <summary>
        /// Constructor to push  a set of devices to TClk
        /// </summary>
        public TClock(params ITClockSynchronizableDevice[] devices)
            : this()
        {
            // Only a null array is rejected; an empty array gives a TClock with no devices, which
            // IsDone later refuses.
            if (devices == null)
            {
                throw Restricted.ExceptionBuilderBase.ArgumentNull("devices", ExceptionBuilder.GetCompleteErrorDescription(ExceptionBuilder.DevicesCollectionNull));
            }

            // Each device is wrapped separately; a null entry throws from the DeviceToSynchronize
            // constructor, so an array containing null aborts construction part way.
            foreach (ITClockSynchronizableDevice device in devices)
            {
                DeviceToSynchronize deviceToSync = new DeviceToSynchronize(device);
                this._devicesToSynchronize.Add(deviceToSync);
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Gives access to a collection of devices to synchronize
        /// </summary>
        public TClockSynchronizableDevicesCollection DevicesToSynchronize
        {
            get { return this._devicesToSynchronize; }
        }

        /// <summary>
        /// Gives access to advanced properties
        /// </summary>
        public TClockAdvanced Advanced
        {
            get { return this._advanced; }
        }

        /// <summary>
        /// A read-only property used to determine whether or not the tclock module has completed sending all synchronization pulses.
        /// </summary>
        public bool IsDone
        {
            get
            {
                // Querying completion with no sessions has no meaning, so an empty collection is
                // an invalid operation rather than a false result.
                if (this.DevicesToSynchronize.Count == 0)
                {
                    throw Restricted.ExceptionBuilderBase.InvalidOperation(ExceptionBuilder.GetCompleteErrorDescription("No Devices in the collection"));
                }

                return TClockImpl.IsDone();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the corresponding TClockImpl reference for the instance
        /// </summary>
        internal TClockImpl TClockImpl
        {
            get { return _impl; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method performs all advanced TClock configurations so that the property setters accept valid synchronizations.
        /// </summary>
        public void ConfigureForHomogeneousTriggers()
        {
            TClockImpl.ConfigureForHomogeneousTriggers();
        }

        /// <summary>
        /// Synchronizes the Trigger Operations for the device in the TClock.
        /// </summary>
        public void Synchronize()
        {
            // A minimum time of zero seconds is passed when none is given.
            TClockImpl.Synchronize(0);
        }

        /// <summary>
        ///  Synchronizes the Trigger Operations for the device in the TClock.
        /// </summary>
        /// <param name="minTime">Proposed minimum time.</param>
        public void Synchronize(PrecisionTimeSpan minTime)
        {
            // The span is converted to seconds for the driver; for example a span of 2.5 ms is
            // passed as 0.0025.
            TClockImpl.Synchronize(minTime.TotalSeconds);
        }

        /// <summary>
        /// Initiates pulse generation.
        /// </summary>
        public void Initiate()
        {
            TClockImpl.Initiate();
        }

        /// <summary>
        /// Synchronously waits until TClock has completed or until the timeout expires
        /// </summary>
        /// <param name="timeout">the amount of PrecisionTimeSpan to wait until the TClock to be done</param>
        public void WaitUntilDone(PrecisionTimeSpan timeout)
        {
            // The timeout is likewise passed in seconds.
            TClockImpl.WaitUntilDone(timeout.TotalSeconds);
        }
        #endregion Public Methods
    }
}
