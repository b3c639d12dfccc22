/*
 * Wraps one ITClockSynchronizableDevice and exposes its TClock settings as properties that read
 * and write attributes through the owning TClock's implementation object, addressed by the
 * device's Handle. Every attribute accessor first calls CheckForOwner, so a wrapper works only
 * once Owner has been assigned, and TClockImpl is reached through that owner. The master-device
 * members translate between raw session handles and device objects by searching the owner's
 * DevicesToSynchronize collection. A master must therefore be in that same collection both to be
 * set and to be returned as an object. String and device setters reject null before calling the
 * implementation.
 */
using System;
using NationalInstruments.ModularInstruments.SystemServices.TimingServices.Internal;
using System.ComponentModel;
using System.Security;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices
{
    /// <summary>
    /// Holds TClock Properties for a particular Device
    /// </summary>
    public sealed class DeviceToSynchronize
    {
        #region fields
        /// <summary>
        /// The wrapped device. The one-argument constructor and the Device setter only ever store a
        /// non-null value. The parameterless constructor leaves it null.
        /// </summary>
        private ITClockSynchronizableDevice _device;
        /// <summary>
        /// The TClock this wrapper belongs to. CheckForOwner throws while it is null, and
        /// MapHandleToObject reads the owner's DevicesToSynchronize collection through it.
        /// </summary>
        private TClock _owner;
        #endregion

        #region Constructor
        /// <summary>
        /// Just a constructor to be used by the helper methods.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SecurityCritical]
        public DeviceToSynchronize()
        {
            // Both fields start null, so Device and Owner must be assigned before any attribute
            // accessor is used.
            _device = null;
            _owner = null;
        }

        /// <summary>
        /// Constructor that initializes the device instance.
        /// </summary>
        /// <param name="device">Device instance</param>
        public DeviceToSynchronize(ITClockSynchronizableDevice device)
        {
            // A null device is rejected here with an argument-null exception. The Device setter
            // reports the same case as an invalid operation instead.
            if (device == null)
            {
                throw Restricted.ExceptionBuilderBase.ArgumentNull(ExceptionBuilder.GetCompleteErrorDescription(ExceptionBuilder.ValidDeviceNotPassed));
            }
            _device = device;
            // The wrapper starts detached, so every attribute accessor throws until Owner is
            // assigned.
            _owner = null;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/sets the device to be sychronized.
        /// </summary>
        public ITClockSynchronizableDevice Device
        {
            get
            {
                return _device;
            }
            set
            {
                if (value == null)
                {
                    throw Restricted.ExceptionBuilderBase.InvalidOperation(ExceptionBuilder.GetCompleteErrorDescription(ExceptionBuilder.ValidDeviceNotPassed));
                }
                _device = value;
            }
        }

        /// <summary>
        /// Gets/sets the Sample Clock Delay.
        /// </summary>
        public double SampleClockDelay
        {
            get
            {
                // The owner check comes first because the TClockImpl property dereferences Owner.
                // Without it, a detached wrapper would fail with a NullReferenceException instead
                // of the DeviceDoesNotBelongToTClock error.
                CheckForOwner();
                // The property accessors all pass string.Empty as the channel argument. Only
                // GetScriptTriggerMaster and SetScriptTriggerMaster pass a caller-supplied name.
                return TClockImpl.GetDoubleAttribute(Device.Handle, string.Empty, AttributeIds.SampleClockDelay);
            }
            set
            {
                CheckForOwner();
                TClockImpl.SetDoubleAttribute(Device.Handle, string.Empty, AttributeIds.SampleClockDelay, value);
            }
        }

        /// <summary>
        /// Gets/sets the exported sync pulse output terminal.
        /// </summary>
        public string ExportedSyncPulseOutputTerminal
        {
            get
            {
                CheckForOwner();
                return TClockImpl.GetStringAttribute(Device.Handle, string.Empty, AttributeIds.ExportedSyncPulseOutputTerminal);
            }
            set
            {
                CheckForOwner();
                // A null terminal name throws an argument-null exception named "Value" before the
                // implementation is called.
                CheckForNull(value);
                TClockImpl.SetStringAttribute(Device.Handle, string.Empty, AttributeIds.ExportedSyncPulseOutputTerminal, value);
            }
        }

        /// <summary>
        /// Gets/sets the sync pulse clockSource.
        /// </summary>
        public string SyncPulseClockSource
        {
            get
            {
                CheckForOwner();
                return TClockImpl.GetStringAttribute(Device.Handle, string.Empty, AttributeIds.SyncPulseClockSource);
            }
            set
            {
                CheckForOwner();
                CheckForNull(value);
                TClockImpl.SetStringAttribute(Device.Handle, string.Empty, AttributeIds.SyncPulseClockSource, value);
            }
        }

        /// <summary>
        /// Gets/Sets the sync pulse source.
        /// </summary>
        public string SyncPulseSource
        {
            get
            {
                CheckForOwner();
                return TClockImpl.GetStringAttribute(Device.Handle, string.Empty, AttributeIds.SyncPulseSource);
            }
            set
            {
                CheckForOwner();
                CheckForNull(value);
                TClockImpl.SetStringAttribute(Device.Handle, string.Empty, AttributeIds.SyncPulseSource, value);
            }
        }

        /// <summary>
        /// Gets/Sets the start trigger master.
        /// </summary>
        public ITClockSynchronizableDevice StartTriggerMaster
        {
            get
            {
                CheckForOwner();
                // The stored attribute is a raw session handle, which is mapped back to the
                // matching device in the owner's collection. The result is null if no device in
                // the collection has that handle.
                return MapHandleToObject(TClockImpl.GetSessionAttribute(Device.Handle, string.Empty, AttributeIds.StartTriggerMaster));
            }
            set
            {
                CheckForOwner();
                CheckForNull(value);
                // value.Handle.Handle is the raw IntPtr that MapHandleToObject compares. For
                // example, if the collection holds devices A and B, setting this to B passes,
                // while setting it to an unlisted device C throws MasterTriggerNotPresent. The
                // master must therefore be added to the same TClock first.
                if (MapHandleToObject(value.Handle.Handle) == null)
                {
                    throw ExceptionBuilder.ThrowModularInstrumentsException(ExceptionBuilder.MasterTriggerNotPresent);
                }
                // The setter passes the device's Handle object, while the membership check above
                // used the inner raw handle.
                TClockImpl.SetSessionAttribute(Device.Handle, string.Empty, AttributeIds.StartTriggerMaster, value.Handle);
            }
        }

        /// <summary>
        /// Gets/Sets the pause trigger master.
        /// </summary>
        public ITClockSynchronizableDevice PauseTriggerMaster
        {
            get
            {
                CheckForOwner();
                // Works like StartTriggerMaster's getter, reading the PauseTriggerMaster attribute
                // instead.
                return MapHandleToObject(TClockImpl.GetSessionAttribute(Device.Handle, string.Empty, AttributeIds.PauseTriggerMaster));
            }
            set
            {
                CheckForOwner();
                CheckForNull(value);
                // Applies the same membership rule as StartTriggerMaster: the pause master must
                // already be in the owner's collection.
                if (MapHandleToObject(value.Handle.Handle) == null)
                {
                    throw ExceptionBuilder.ThrowModularInstrumentsException(ExceptionBuilder.MasterTriggerNotPresent);
                }
                TClockImpl.SetSessionAttribute(Device.Handle, string.Empty, AttributeIds.PauseTriggerMaster, value.Handle);
            }
        }

        /// <summary>
        /// Gets/Sets the reference trigger master.
        /// </summary>
        public ITClockSynchronizableDevice ReferenceTriggerMaster
        {
            get
            {
                CheckForOwner();
                // Returns null if the stored handle matches no device in the owner's collection.
                return MapHandleToObject(TClockImpl.GetSessionAttribute(Device.Handle, string.Empty, AttributeIds.ReferenceTriggerMaster));
            }
            set
            {
                CheckForOwner();
                CheckForNull(value);
                if (MapHandleToObject(value.Handle.Handle) == null)
                {
                    throw ExceptionBuilder.ThrowModularInstrumentsException(ExceptionBuilder.MasterTriggerNotPresent);
                }
                TClockImpl.SetSessionAttribute(Device.Handle, string.Empty, AttributeIds.ReferenceTriggerMaster, value.Handle);
            }
        }

        /// <summary>
        /// Gets/Sets the sequencer flag master.
        /// </summary>
        public ITClockSynchronizableDevice SequencerFlagMaster
        {
            get
            {
                CheckForOwner();
                // Maps the sequencer flag master's handle back to a device object, in the same way
                // as the other master getters.
                return MapHandleToObject(TClockImpl.GetSessionAttribute(Device.Handle, string.Empty, AttributeIds.SequencerFlagMaster));
            }
            set
            {
                CheckForOwner();
                CheckForNull(value);
                if (MapHandleToObject(value.Handle.Handle) == null)
                {
                    throw ExceptionBuilder.ThrowModularInstrumentsException(ExceptionBuilder.MasterTriggerNotPresent);
                }
                TClockImpl.SetSessionAttribute(Device.Handle, string.Empty, AttributeIds.SequencerFlagMaster, value.Handle);
            }
        }

        /// <summary>
        /// Gets the actual Period of the TClock.
        /// </summary>
        [Obsolete("Use TClockActualPeriod property instead.")]
        [Browsable(false)][EditorBrowsable(EditorBrowsableState.Never)]
        public double GetTClkActualPeriod
        {
            get
            {
                // This obsolete alias simply forwards, so the owner check happens inside
                // TClockActualPeriod.
                return TClockActualPeriod;
            }
        }

        /// <summary>
        /// Gets the actual Period of the TClock.
        /// </summary>
        public double TClockActualPeriod
        {
            get
            {
                CheckForOwner();
                // The property is read-only; the period is only queried from the implementation
                // and has no setter here.
                return TClockImpl.GetDoubleAttribute(Device.Handle, string.Empty, AttributeIds.TClkActualPeriod);
            }
        }

        /// <summary>
        /// Gets/Sets the exported TClock output terminal.
        /// </summary>
        [Browsable(false)][EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use ExportedTClockOutputTerminal property instead.")]
        public string ExportedTClkOutputTerminal
        {
            get
            {
                return ExportedTClockOutputTerminal;
            }
            set
            {
                // Assigning forwards to the current property, so its owner check and null check
                // both still apply.
                ExportedTClockOutputTerminal = value;
            }
        }

        /// <summary>
        /// Gets/Sets the exported TClock output terminal.
        /// </summary>
        public string ExportedTClockOutputTerminal
        {
            get
            {
                CheckForOwner();
                return TClockImpl.GetStringAttribute(Device.Handle, string.Empty, AttributeIds.ExportedTClkOutputTerminal);
            }
            set
            {
                CheckForOwner();
                CheckForNull(value);
                TClockImpl.SetStringAttribute(Device.Handle, string.Empty, AttributeIds.ExportedTClkOutputTerminal, value);
            }
        }

        /// <summary>
        /// Gets/Sets the Sync Pulse Sender Sync Pulse Source.
        /// </summary>
        public string SyncPulseSenderSyncPulseSource
        {
            get
            {
                CheckForOwner();
                return TClockImpl.GetStringAttribute(Device.Handle, string.Empty, AttributeIds.SyncPulseSenderSyncPulseSource);
            }
            set
            {
                CheckForOwner();
                CheckForNull(value);
                TClockImpl.SetStringAttribute(Device.Handle, string.Empty, AttributeIds.SyncPulseSenderSyncPulseSource, value);
            }
        }

        /// <summary>
        /// Gets/sets the owner object.
        /// </summary>
        internal TClock Owner
        {
            get { return _owner; }
            // The setter performs no validation. Assigning null detaches the wrapper, and all
            // accessors throw again.
            set { _owner = value; }
        }

        /// <summary>
        /// Gets the Corresponding Impl reference
        /// </summary>
        private TClockImpl TClockImpl
        {
            // Owner is dereferenced without a check, which is why callers run CheckForOwner before
            // touching this property.
            get { return Owner.TClockImpl; }
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Gets the Script Trigger for the specified Name.
        /// </summary>
        /// <param name="channelName">The name of the script trigger.</param>
        /// <returns>The Script Trigger Master.</returns>
        public ITClockSynchronizableDevice GetScriptTriggerMaster(string channelName)
        {
            CheckForOwner();
            // channelName is passed through unchecked and selects which script trigger is read.
            // The result is null when the stored handle belongs to no device in the collection.
            return MapHandleToObject(TClockImpl.GetSessionAttribute(Device.Handle, channelName, AttributeIds.ScriptTriggerMaster));
        }

        /// <summary>
        /// Sets the Script Trigger for the specified Name.
        /// </summary>
        /// <param name="channelName">The name of the script trigger.</param>
        /// <param name="scriptTriggerMaster">The master device of the script trigger.</param>
        public void SetScriptTriggerMaster(string channelName, ITClockSynchronizableDevice scriptTriggerMaster)
        {
            CheckForOwner();
            CheckForNull(scriptTriggerMaster);
            // The same membership rule as the trigger master properties applies: the script
            // trigger master must already be in the owner's collection.
            if (MapHandleToObject(scriptTriggerMaster.Handle.Handle) == null)
            {
                throw ExceptionBuilder.ThrowModularInstrumentsException(ExceptionBuilder.MasterTriggerNotPresent);
            }
            TClockImpl.SetSessionAttribute(Device.Handle, channelName, AttributeIds.ScriptTriggerMaster, scriptTriggerMaster.Handle);
        }

        /// <summary>
        /// Gets the TClk measurement for External SyncPulse.
        /// </summary>
        /// <returns>The TClk measurement for External SyncPulse.</returns>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public double GetTClockMeasurementForExternalSyncPulse()
        {
            CheckForOwner();
            // This uses a dedicated implementation call rather than an attribute read. It still
            // requires an owner and the device's handle.
            return TClockImpl.GetTClkMeasurementForExternalSyncPulse(Device.Handle);
        }
        #endregion Public Methods

        #region helpers
        /// <summary>
        /// This is shared by every setter that takes a string or device. Null always produces an
        /// argument-null exception carrying the name "Value".
        /// </summary>
        private static void CheckForNull(object value)
        {
            if (value == null)
            {
                throw Restricted.ExceptionBuilderBase.ArgumentNull("Value", ExceptionBuilder.GetCompleteErrorDescription(ExceptionBuilder.NullNotValidValue));
            }
        }
        /// <summary>
        /// This performs a linear scan of the owner's collection, comparing raw IntPtr handles with
        /// Equals. It returns the first match, so an earlier entry wins if two wrappers share a
        /// handle, and it returns null when nothing matches. It reads _owner directly, so it relies
        /// on a prior CheckForOwner call.
        /// </summary>
        private ITClockSynchronizableDevice MapHandleToObject(IntPtr handle)
        {
            DeviceToSynchronize currentDevice;
            for (int i = 0; i < this._owner.DevicesToSynchronize.Count; i++)
            {
                currentDevice = this._owner.DevicesToSynchronize[i];
                if (currentDevice.Device.Handle.Handle.Equals(handle))
                {
                    return currentDevice.Device;
                }
            }
            return null;
        }
        /// <summary>
        /// Every attribute-backed member calls this first. Being a member of a TClock, not merely
        /// holding a device, is what allows the wrapper to reach the implementation.
        /// </summary>
        private void CheckForOwner()
        {
            if (_owner == null)
            {
                throw Restricted.ExceptionBuilderBase.InvalidOperation(ExceptionBuilder.GetCompleteErrorDescription(ExceptionBuilder.DeviceDoesNotBelongToTClock));
            }
        }
        #endregion


    }
}
