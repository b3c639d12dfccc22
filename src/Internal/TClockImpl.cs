/*
 * Runs timing and synchronization operations in the native library for the devices held by a
 * TClock owner, and reads and sets per-session attributes. Each group operation first turns the
 * owner's DevicesToSynchronize list into an array of 32-bit session handles through GetSessions,
 * then passes the array's length and contents to the native function. Attribute methods instead
 * narrow a single HandleRef to a 32-bit value. Every native status code goes through
 * CheckForError, which throws on a negative status and raises a warning on a positive one. In both
 * cases it fetches the extended message from the native library.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices.Internal
{
    internal class TClockImpl
    {
        /// <summary>
        /// The TClock whose DevicesToSynchronize list supplies the sessions for every group call,
        /// and which is also passed along with each warning.
        /// </summary>
        private TClock _tClock;
        #region Constructor
        internal TClockImpl(TClock tClock)
        {
            _tClock = tClock;
        }
        #endregion
        #region Private Methods
        private TClock Owner
        {
            get
            {
                return _tClock;
            }
        }

        #endregion

        /// <summary>
        /// IntPtr.ToInt32 throws OverflowException in a 64-bit process if the pointer does not fit
        /// in 32 bits. In the default unchecked context the cast to uint keeps the bit pattern, so
        /// a handle of -1 becomes 4294967295.
        /// </summary>
        internal static uint GetHandleValue(HandleRef handle)
        {
            return ((uint)handle.Handle.ToInt32());
        }

        internal void ConfigureForHomogeneousTriggers()
        {
            // The session array is rebuilt on each call, so changes to the owner's device list
            // take effect on the next operation. An empty list sends a count of 0 and an empty
            // array.
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.ConfigureForHomogeneousTriggers((uint)sessions.Length, sessions));
        }

        internal void Synchronize(double minTime)
        {
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.Synchronize((uint)sessions.Length, sessions, minTime));
        }

        internal void SynchronizeWithOptions(double minTime, SynchronizationOption options)
        {
            uint[] sessions = GetSessions();
            // The flags are passed as their raw bits, so None goes down as 0 and AllowTClockDrift
            // as 1.
            CheckForError(NativeMethods.SynchronizeWithOptions((uint)sessions.Length, sessions, minTime, (uint)options));
        }

        internal void Initiate()
        {
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.Initiate((uint)sessions.Length, sessions));
        }

        internal void WaitUntilDone(double timeout)
        {
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.WaitUntilDone((uint)sessions.Length, sessions, timeout));
        }

        internal bool IsDone()
        {
            uint[] sessions = GetSessions();
            ushort isDone = 0;
            CheckForError(NativeMethods.IsDone((uint)sessions.Length, sessions, out isDone));
            // The native result is a 16-bit flag, and any nonzero value counts as done, not only
            // 1.
            if (isDone != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal void FinishSyncPulseSenderSynchronize(double minTime)
        {
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.FinishSyncPulseSenderSynchronize((uint)sessions.Length, sessions, minTime));
        }

        internal void SetupForSyncPulseSenderSynchronize(double minTime)
        {
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.SetupForSyncPulseSenderSynchronize((uint)sessions.Length, sessions, minTime));
        }

        internal void SynchronizeToSyncPulseSender(double minTime)
        {
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.SynchronizeToSyncPulseSender((uint)sessions.Length, sessions, minTime));
        }

        internal void SetSessionAttribute(HandleRef session, string channelName, int attribute, HandleRef attributeValue)
        {
            // The attribute value is itself a handle and is narrowed to 32 bits the same way as
            // the session.
            CheckForError(NativeMethods.SetAttributeViSession(GetHandleValue(session), channelName, attribute, GetHandleValue(attributeValue)));
        }

        internal void SetStringAttribute(HandleRef session, string channelName, int attribute, string attributeValue)
        {
            CheckForError(NativeMethods.SetAttributeViString(GetHandleValue(session), channelName, attribute, attributeValue));
        }

        internal void SetDoubleAttribute(HandleRef session, string channelName, int attribute, double attributeValue)
        {
            CheckForError(NativeMethods.SetAttributeViReal64(GetHandleValue(session), channelName, attribute, attributeValue));
        }

        internal IntPtr GetSessionAttribute(HandleRef session, string channelName, int attribute)
        {
            uint attributeValue;
            CheckForError(NativeMethods.GetAttributeViSession(GetHandleValue(session), channelName, attribute, out attributeValue));
            // The uint is widened through the long constructor without sign extension, so
            // 4294967295 stays 4294967295 rather than becoming -1.
            return new IntPtr(attributeValue);
        }

        internal string GetStringAttribute(HandleRef session, string channelName, int attribute)
        {
            // Two-pass read: a null buffer with size zero makes the native call return the
            // required length; only a negative result is an error and goes to CheckForError, so
            // the length is not reported as a warning.
            int bufferSize = NativeMethods.GetAttributeViString(GetHandleValue(session), channelName, attribute, 0, null);
            if (bufferSize < 0)
            {
                CheckForError(bufferSize);
            }
            // The builder's capacity is the length from the first pass, and the same size goes to
            // the second call; a first result of 12 gives a 12-character buffer.
            StringBuilder attributeValue = new StringBuilder(bufferSize);
            CheckForError(NativeMethods.GetAttributeViString(GetHandleValue(session), channelName, attribute, bufferSize, attributeValue));
            return attributeValue.ToString();
        }

        internal double GetDoubleAttribute(HandleRef session, string channelName, int attribute)
        {
            double attributeValue = 0;
            CheckForError(NativeMethods.GetAttributeViReal64(GetHandleValue(session), channelName, attribute, out attributeValue));
            return attributeValue;
        }

        internal double GetTClkMeasurementForExternalSyncPulse(HandleRef session)
        {
            double measurement;
            CheckForError(NativeMethods.GetTClkMeasurementForExternalSyncPulse(GetHandleValue(session), out measurement));
            return measurement;
        }

        internal void AdjustSyncPulseSenderTClockTimebase(double tClockAdjustment)
        {
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.AdjustSyncPulseSenderTClkTimebase((uint)sessions.Length, sessions, tClockAdjustment));
        }

        internal void AdjustSyncPulseSenderTClockDivisors(double tClockAdjustment)
        {
            uint[] sessions = GetSessions();
            CheckForError(NativeMethods.AdjustSyncPulseSenderTClkDivisors((uint)sessions.Length, sessions, tClockAdjustment));
        }

        internal double GetTClockAdjustmentForDistributedTClock(double tClockPeriod, double[] measurementsForSender, double[] measurementsForReceiver)
        {
            // A null measurement array is sent with a count of 0 rather than being rejected here.
            int numberOfSenderMeasurements = measurementsForSender != null ? measurementsForSender.Length : 0;
            int numberOfReceiverMeasurements = measurementsForReceiver != null ? measurementsForReceiver.Length : 0;
            double newTClockPeriod;
            CheckForError(NativeMethods.GetTClkAdjustmentForDistributedTClk(tClockPeriod, (uint)numberOfSenderMeasurements, measurementsForSender, (uint)numberOfReceiverMeasurements, measurementsForReceiver, out newTClockPeriod));
            return newTClockPeriod;
        }

        internal void FinishSyncPulseSenderSynchronizeWithAdjustmentType(double minTime, AdjustmentType adjustmentType)
        {
            uint[] sessions = GetSessions();
            // The adjustment type is sent as its numeric value, from Auto as 0 through None as 3.
            CheckForError(NativeMethods.FinishSyncPulseSenderSynchronizeWithAdjustmentType((uint)sessions.Length, sessions, minTime, (uint)adjustmentType));
        }

        internal double GetTClockDriftInPPM(double minTime)
        {
            uint[] sessions = GetSessions();
            double drift;
            CheckForError(NativeMethods.GetTClkDriftInPPM((uint)sessions.Length, sessions, minTime, out drift));
            return drift;
        }

        #region private helpers
        private uint[] GetSessions()
        {
            DeviceToSynchronize currentDeviceToSynchronize = null;
            // Handles are copied in list order, so index i of the array is the session of the i-th
            // device. Each Device.Handle is read at call time.
            uint[] sessions = new uint[Owner.DevicesToSynchronize.Count];
            for (int idx = 0; idx < Owner.DevicesToSynchronize.Count; idx++)
            {
                currentDeviceToSynchronize = Owner.DevicesToSynchronize[idx];
                sessions[idx] = GetHandleValue(currentDeviceToSynchronize.Device.Handle);
            }
            return sessions;
        }

        private void CheckForError(int status)
        {
            // Zero is success and returns silently. A negative status throws, while a positive
            // status only reports a warning and lets the caller continue.
            if (status < 0)
            {
                // A null buffer of size 0 gives the needed length, and the message is then read
                // into a buffer of that size.
                int bufferSize = NativeMethods.GetExtendedErrorInfo(null, 0);
                StringBuilder extendedInfo = new StringBuilder(bufferSize);
                NativeMethods.GetExtendedErrorInfo(extendedInfo, bufferSize);
                throw ExceptionBuilder.ThrowModularInstrumentsException(extendedInfo.ToString(), status);
            }
            else if (status > 0)
            {
                int bufferSize = NativeMethods.GetExtendedErrorInfo(null, 0);
                StringBuilder warningMessage = new StringBuilder(bufferSize);
                NativeMethods.GetExtendedErrorInfo(warningMessage, bufferSize);
                // The owner TClock is passed along with the status code and the message.
                NationalInstruments.Restricted.WarningHelper.Warn(status, warningMessage.ToString(), Owner);
            }
        }
        #endregion
    }
}
