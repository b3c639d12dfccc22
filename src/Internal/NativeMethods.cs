/*
 * Declares platform-invoke bindings to the TClk native library and sends each call to the 32-bit
 * or 64-bit build of it. Each native function is declared twice with the same EntryPoint, once
 * against each DLL name. An internal wrapper reads the process bitness and calls the matching
 * private extern. The wrappers add no logic: arguments pass through unchanged, and the Int32
 * status from native code comes back unchanged. Session handles are UInt32 values and UInt32
 * arrays in both builds.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices.Internal
{
    /// <summary>
    /// Removes the runtime's unmanaged-code permission demand from calls into the extern methods
    /// declared below. The class is internal, so only this assembly can reach them.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        /// <summary>
        /// Status value meaning success. No wrapper here compares against it, because each one
        /// hands the native status straight back.
        /// </summary>
        internal const int Success = 0;

        // Module
        private const string NITClkModule32 = "niTClk.dll";
        /// <summary>
        /// The two builds have different file names, so each function needs one declaration per
        /// DLL. Platform invoke resolves a DLL on the first call to an extern method, so a process
        /// needs only the file that matches its own bitness.
        /// </summary>
        private const string NITClkModule64 = "niTClk_64.dll";

        // Private Entry Point Declarations
        [DllImport(NITClkModule32, EntryPoint = "niTClk_ConfigureForHomogeneousTriggers", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 ConfigureForHomogeneousTriggers32(UInt32 sessionCount, UInt32[] sessions);
        /// <summary>
        /// Paired declarations differ only in DLL name, so a signature change must be copied to the
        /// twin; otherwise 32-bit and 64-bit processes marshal differently. sessionCount is not
        /// taken from the array's length and must not exceed sessions.Length.
        /// </summary>
        [DllImport(NITClkModule64, EntryPoint = "niTClk_ConfigureForHomogeneousTriggers", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 ConfigureForHomogeneousTriggers64(UInt32 sessionCount, UInt32[] sessions);

        /// <summary>
        /// The blittable UInt32 array is pinned for the call rather than copied, and minTime is
        /// passed by value as a Double.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_Synchronize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 Synchronize32(UInt32 sessionCount, UInt32[] sessions, Double minTime);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_Synchronize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 Synchronize64(UInt32 sessionCount, UInt32[] sessions, Double minTime);

        /// <summary>
        /// Same shape as ConfigureForHomogeneousTriggers: a count and a handle array, with no other
        /// inputs and no out values.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_Initiate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 Initiate32(UInt32 sessionCount, UInt32[] sessions);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_Initiate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 Initiate64(UInt32 sessionCount, UInt32[] sessions);

        /// <summary>
        /// timeout is the only extra argument. The calling thread stays inside the native call
        /// until it returns, because nothing in this class sets its own time limit.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_WaitUntilDone", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 WaitUntilDone32(UInt32 sessionCount, UInt32[] sessions, Double timeout);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_WaitUntilDone", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 WaitUntilDone64(UInt32 sessionCount, UInt32[] sessions, Double timeout);

        /// <summary>
        /// Takes no session. The StringBuilder is marshaled as an ANSI buffer whose size comes from
        /// its Capacity, while errorStringSize tells native code how much it may write. So
        /// errorStringSize should not be larger than that Capacity.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_GetExtendedErrorInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetExtendedErrorInfo32([MarshalAs(UnmanagedType.LPStr)]StringBuilder errorString, Int32 errorStringSize);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_GetExtendedErrorInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetExtendedErrorInfo64([MarshalAs(UnmanagedType.LPStr)]StringBuilder errorString, Int32 errorStringSize);

        /// <summary>
        /// done comes back as a raw 16-bit integer, not a marshaled bool, so reading it as true or
        /// false is left to whoever calls the wrapper.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_IsDone", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 IsDone32(UInt32 sessionCount, UInt32[] sessions, out UInt16 done);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_IsDone", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 IsDone64(UInt32 sessionCount, UInt32[] sessions, out UInt16 done);

        /// <summary>
        /// Same argument list as Synchronize: a count, a handle array and minTime.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_FinishSyncPulseSenderSynchronize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 FinishSyncPulseSenderSynchronize32(UInt32 sessionCount, UInt32[] sessions, Double minTime);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_FinishSyncPulseSenderSynchronize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 FinishSyncPulseSenderSynchronize64(UInt32 sessionCount, UInt32[] sessions, Double minTime);

        /// <summary>
        /// This pair and the SynchronizeToSyncPulseSender pair set no CharSet or character-mapping
        /// options. Their arguments are only integers, an array and a Double, so those defaults
        /// affect no string marshaling.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_SetupForSyncPulseSenderSynchronize", CallingConvention = CallingConvention.StdCall)]
        private extern static Int32 SetupForSyncPulseSenderSynchronize32(UInt32 sessionCount, UInt32[] sessions, Double minTime);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_SetupForSyncPulseSenderSynchronize", CallingConvention = CallingConvention.StdCall)]
        private extern static Int32 SetupForSyncPulseSenderSynchronize64(UInt32 sessionCount, UInt32[] sessions, Double minTime);

        /// <summary>
        /// Same signature as SetupForSyncPulseSenderSynchronize, so the method name alone decides
        /// which native routine runs.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_SynchronizeToSyncPulseSender", CallingConvention = CallingConvention.StdCall)]
        private extern static Int32 SynchronizeToSyncPulseSender32(UInt32 sessionCount, UInt32[] sessions, Double minTime);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_SynchronizeToSyncPulseSender", CallingConvention = CallingConvention.StdCall)]
        private extern static Int32 SynchronizeToSyncPulseSender64(UInt32 sessionCount, UInt32[] sessions, Double minTime);

        /// <summary>
        /// The attribute accessors work on one session, not an array. channelName is marshaled as
        /// an ANSI string. With BestFitMapping off and ThrowOnUnmappableChar on, a character that
        /// has no ANSI equivalent raises an exception instead of being replaced.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_GetAttributeViReal64", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetAttributeViReal6432(UInt32 session, String channelName, Int32 attributeId, out Double value);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_GetAttributeViReal64", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetAttributeViReal6464(UInt32 session, String channelName, Int32 attributeId, out Double value);

        /// <summary>
        /// The value is a UInt32, the same width this class uses for every session handle.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_GetAttributeViSession", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetAttributeViSession32(UInt32 session, String channelName, Int32 attributeId, out UInt32 value);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_GetAttributeViSession", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetAttributeViSession64(UInt32 session, String channelName, Int32 attributeId, out UInt32 value);

        /// <summary>
        /// bufSize comes before the buffer here, the opposite order from GetExtendedErrorInfo. It
        /// should match the StringBuilder's Capacity, because that Capacity sets the size of the
        /// buffer native code receives.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_GetAttributeViString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetAttributeViString32(UInt32 session, String channelName, Int32 attributeId, Int32 bufSize, [MarshalAs(UnmanagedType.LPStr)] StringBuilder value);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_GetAttributeViString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetAttributeViString64(UInt32 session, String channelName, Int32 attributeId, Int32 bufSize, [MarshalAs(UnmanagedType.LPStr)] StringBuilder value);

        /// <summary>
        /// The setters take the value by value and return only the status code.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_SetAttributeViReal64", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 SetAttributeViReal6432(UInt32 session, String channelName, Int32 attributeId, Double value);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_SetAttributeViReal64", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 SetAttributeViReal6464(UInt32 session, String channelName, Int32 attributeId, Double value);

        /// <summary>
        /// Sets a UInt32 value, the same width as the session handle passed in the first argument.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_SetAttributeViSession", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 SetAttributeViSession32(UInt32 session, String channelName, Int32 attributeId, UInt32 value);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_SetAttributeViSession", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 SetAttributeViSession64(UInt32 session, String channelName, Int32 attributeId, UInt32 value);

        /// <summary>
        /// value is a String, not a StringBuilder, so it is marshaled in only. Native code gets a
        /// temporary ANSI copy, and managed code sees no change made to it.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_SetAttributeViString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 SetAttributeViString32(UInt32 session, String channelName, Int32 attributeId, [MarshalAs(UnmanagedType.LPStr)] String value);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_SetAttributeViString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 SetAttributeViString64(UInt32 session, String channelName, Int32 attributeId, [MarshalAs(UnmanagedType.LPStr)] String value);

        /// <summary>
        /// Takes one session and no channel name; the measurement comes back through the out
        /// Double.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_GetTClkMeasurementForExternalSyncPulse", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetTClkMeasurementForExternalSyncPulse32(UInt32 session, out Double measurement);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_GetTClkMeasurementForExternalSyncPulse", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetTClkMeasurementForExternalSyncPulse64(UInt32 session, out Double measurement);

        /// <summary>
        /// AdjustSyncPulseSenderTClkTimebase and AdjustSyncPulseSenderTClkDivisors have the same
        /// signature. The compiler cannot catch a call to the wrong one, so the name used at the
        /// call site decides which native routine runs.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_AdjustSyncPulseSenderTClkTimebase", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 AdjustSyncPulseSenderTClkTimebase32(UInt32 sessionCount, UInt32[] sessions, Double tclkAdjustment);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_AdjustSyncPulseSenderTClkTimebase", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 AdjustSyncPulseSenderTClkTimebase64(UInt32 sessionCount, UInt32[] sessions, Double tclkAdjustment);

        [DllImport(NITClkModule32, EntryPoint = "niTClk_AdjustSyncPulseSenderTClkDivisors", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 AdjustSyncPulseSenderTClkDivisors32(UInt32 sessionCount, UInt32[] sessions, Double tclkAdjustment);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_AdjustSyncPulseSenderTClkDivisors", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 AdjustSyncPulseSenderTClkDivisors64(UInt32 sessionCount, UInt32[] sessions, Double tclkAdjustment);

        /// <summary>
        /// This is the only entry point with two arrays and no sessions. Each size belongs to the
        /// array after it and must not exceed that array's Length, because only a pointer to the
        /// first element reaches native code.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_GetTClkAdjustmentForDistributedTClk", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetTClkAdjustmentForDistributedTClk32(Double tclkPeriod, UInt32 measurementsForSenderSize, Double[] measurementsForSender, UInt32 measurementsForReceiverSize, Double[] measurementsForReceiver, out Double tclkAdjustment);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_GetTClkAdjustmentForDistributedTClk", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetTClkAdjustmentForDistributedTClk64(Double tclkPeriod, UInt32 measurementsForSenderSize, Double[] measurementsForSender, UInt32 measurementsForReceiverSize, Double[] measurementsForReceiver, out Double tclkAdjustment);

        /// <summary>
        /// Adds a UInt32 adjustmentType to the FinishSyncPulseSenderSynchronize argument list. It
        /// is passed as given, and nothing here checks its range.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_FinishSyncPulseSenderSynchronizeWithAdjustmentType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 FinishSyncPulseSenderSynchronizeWithAdjustmentType32(UInt32 sessionCount, UInt32[] sessions, Double minTime, UInt32 adjustmentType);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_FinishSyncPulseSenderSynchronizeWithAdjustmentType", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 FinishSyncPulseSenderSynchronizeWithAdjustmentType64(UInt32 sessionCount, UInt32[] sessions, Double minTime, UInt32 adjustmentType);

        /// <summary>
        /// options is passed through unchecked. The Synchronize declaration without it is a
        /// separate native entry point.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_SynchronizeWithOptions", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 SynchronizeWithOptions32(UInt32 sessionCount, UInt32[] sessions, Double minTime, UInt32 options);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_SynchronizeWithOptions", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 SynchronizeWithOptions64(UInt32 sessionCount, UInt32[] sessions, Double minTime, UInt32 options);

        /// <summary>
        /// Returns its result through maxTClkDriftInPPM, while the return value stays the status
        /// code.
        /// </summary>
        [DllImport(NITClkModule32, EntryPoint = "niTClk_GetTClkDriftInPPM", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetTClkDriftInPPM32(UInt32 sessionCount, UInt32[] sessions, Double minTime, out Double maxTClkDriftInPPM);
        [DllImport(NITClkModule64, EntryPoint = "niTClk_GetTClkDriftInPPM", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 GetTClkDriftInPPM64(UInt32 sessionCount, UInt32[] sessions, Double minTime, out Double maxTClkDriftInPPM);

        // Helper Property
        private static bool IsSixtyFourBitProcess
        {
            // Read on every call rather than cached. A process's bitness is fixed once it starts,
            // so every call in one run takes the same branch.
            get
            {
                return Environment.Is64BitProcess;
            }
        }

        // Exposed 32/64 bit agnostic native entry points
        // These call the corresponding 32 or 64 bit entry point based on the bitness of the process
        internal static Int32 ConfigureForHomogeneousTriggers(UInt32 sessionCount, UInt32[] sessions)
        {
            // In a 64-bit process only the 64-bit externs are reached, so only niTClk_64.dll is
            // loaded. For example, ConfigureForHomogeneousTriggers(2, new uint[] { a, b }) binds
            // to niTClk_ConfigureForHomogeneousTriggers in niTClk_64.dll.
            if (IsSixtyFourBitProcess)
            {
                return ConfigureForHomogeneousTriggers64(sessionCount, sessions);
            }
            else
            {
                // The else branch covers every process that is not 64-bit, so there is no third
                // case.
                return ConfigureForHomogeneousTriggers32(sessionCount, sessions);
            }
        }
        /// <summary>
        /// Like every wrapper below, it passes its arguments through unchanged and returns the
        /// native status without comparing it to Success.
        /// </summary>
        internal static Int32 Synchronize(UInt32 sessionCount, UInt32[] sessions, Double minTime)
        {
            if (IsSixtyFourBitProcess)
            {
                return Synchronize64(sessionCount, sessions, minTime);
            }
            else
            {
                return Synchronize32(sessionCount, sessions, minTime);
            }
        }
        /// <summary>
        /// Both branches get the same array instance, so the count given must match its length on
        /// either bitness.
        /// </summary>
        internal static Int32 Initiate(UInt32 sessionCount, UInt32[] sessions)
        {
            if (IsSixtyFourBitProcess)
            {
                return Initiate64(sessionCount, sessions);
            }
            else
            {
                return Initiate32(sessionCount, sessions);
            }
        }
        /// <summary>
        /// Returns only after the native call returns; the timeout value is forwarded without any
        /// check.
        /// </summary>
        internal static Int32 WaitUntilDone(UInt32 sessionCount, UInt32[] sessions, Double timeout)
        {
            if (IsSixtyFourBitProcess)
            {
                return WaitUntilDone64(sessionCount, sessions, timeout);
            }
            else
            {
                return WaitUntilDone32(sessionCount, sessions, timeout);
            }
        }
        /// <summary>
        /// The caller owns the StringBuilder. Text written into it by native code is visible after
        /// the call, because a StringBuilder is marshaled both in and out.
        /// </summary>
        internal static Int32 GetExtendedErrorInfo(StringBuilder errorString, Int32 errorStringSize)
        {
            if (IsSixtyFourBitProcess)
            {
                return GetExtendedErrorInfo64(errorString, errorStringSize);
            }
            else
            {
                return GetExtendedErrorInfo32(errorString, errorStringSize);
            }
        }
        /// <summary>
        /// Each branch assigns the out parameter through its extern call, which satisfies C#'s
        /// definite-assignment rule without a default value here.
        /// </summary>
        internal static Int32 IsDone(UInt32 sessionCount, UInt32[] sessions, out UInt16 done)
        {
            if (IsSixtyFourBitProcess)
            {
                return IsDone64(sessionCount, sessions, out done);
            }
            else
            {
                return IsDone32(sessionCount, sessions, out done);
            }
        }
        /// <summary>
        /// Forwards the same three arguments as Synchronize to the matching DLL.
        /// </summary>
        internal static Int32 FinishSyncPulseSenderSynchronize(UInt32 sessionCount, UInt32[] sessions, Double minTime)
        {
            if (IsSixtyFourBitProcess)
            {
                return FinishSyncPulseSenderSynchronize64(sessionCount, sessions, minTime);
            }
            else
            {
                return FinishSyncPulseSenderSynchronize32(sessionCount, sessions, minTime);
            }
        }
        /// <summary>
        /// Forwards to the pair declared without CharSet options, which makes no difference because
        /// no strings are involved.
        /// </summary>
        internal static Int32 SetupForSyncPulseSenderSynchronize(UInt32 sessionCount, UInt32[] sessions, Double minTime)
        {
            if (IsSixtyFourBitProcess)
            {
                return SetupForSyncPulseSenderSynchronize64(sessionCount, sessions, minTime);
            }
            else
            {
                return SetupForSyncPulseSenderSynchronize32(sessionCount, sessions, minTime);
            }
        }
        /// <summary>
        /// Same forwarding as SetupForSyncPulseSenderSynchronize; only the native entry point
        /// differs.
        /// </summary>
        internal static Int32 SynchronizeToSyncPulseSender(UInt32 sessionCount, UInt32[] sessions, Double minTime)
        {
            if (IsSixtyFourBitProcess)
            {
                return SynchronizeToSyncPulseSender64(sessionCount, sessions, minTime);
            }
            else
            {
                return SynchronizeToSyncPulseSender32(sessionCount, sessions, minTime);
            }
        }
        /// <summary>
        /// Same out-through-both-branches pattern as IsDone; the channel name reaches native code
        /// as ANSI text.
        /// </summary>
        internal static Int32 GetAttributeViReal64(UInt32 session, String channelName, Int32 attributeId, out Double value)
        {
            if (IsSixtyFourBitProcess)
            {
                return GetAttributeViReal6464(session, channelName, attributeId, out value);
            }
            else
            {
                return GetAttributeViReal6432(session, channelName, attributeId, out value);
            }
        }
        /// <summary>
        /// The handle read back is a UInt32, so it fits directly into the UInt32 arrays the other
        /// wrappers take.
        /// </summary>
        internal static Int32 GetAttributeViSession(UInt32 session, String channelName, Int32 attributeId, out UInt32 value)
        {
            if (IsSixtyFourBitProcess)
            {
                return GetAttributeViSession64(session, channelName, attributeId, out value);
            }
            else
            {
                return GetAttributeViSession32(session, channelName, attributeId, out value);
            }
        }
        /// <summary>
        /// MarshalAs on this wrapper's parameter has no effect, because the method is not extern.
        /// Marshaling is set by the private declarations it calls.
        /// </summary>
        internal static Int32 GetAttributeViString(UInt32 session, String channelName, Int32 attributeId, Int32 bufSize, [MarshalAs(UnmanagedType.LPStr)] StringBuilder value)
        {
            if (IsSixtyFourBitProcess)
            {
                return GetAttributeViString64(session, channelName, attributeId, bufSize, value);
            }
            else
            {
                return GetAttributeViString32(session, channelName, attributeId, bufSize, value);
            }
        }
        /// <summary>
        /// Passes the Double through unchanged on both branches.
        /// </summary>
        internal static Int32 SetAttributeViReal64(UInt32 session, String channelName, Int32 attributeId, Double value)
        {
            if (IsSixtyFourBitProcess)
            {
                return SetAttributeViReal6464(session, channelName, attributeId, value);
            }
            else
            {
                return SetAttributeViReal6432(session, channelName, attributeId, value);
            }
        }
        /// <summary>
        /// The value is forwarded as a plain UInt32, with no check that it refers to an open
        /// session.
        /// </summary>
        internal static Int32 SetAttributeViSession(UInt32 session, String channelName, Int32 attributeId, UInt32 value)
        {
            if (IsSixtyFourBitProcess)
            {
                return SetAttributeViSession64(session, channelName, attributeId, value);
            }
            else
            {
                return SetAttributeViSession32(session, channelName, attributeId, value);
            }
        }
        /// <summary>
        /// As in GetAttributeViString, the MarshalAs here does nothing; the extern declarations
        /// decide how value is converted to ANSI.
        /// </summary>
        internal static Int32 SetAttributeViString(UInt32 session, String channelName, Int32 attributeId, [MarshalAs(UnmanagedType.LPStr)] String value)
        {
            if (IsSixtyFourBitProcess)
            {
                return SetAttributeViString64(session, channelName, attributeId, value);
            }
            else
            {
                return SetAttributeViString32(session, channelName, attributeId, value);
            }
        }
        /// <summary>
        /// The measurement is assigned by native code on whichever branch runs.
        /// </summary>
        internal static Int32 GetTClkMeasurementForExternalSyncPulse(UInt32 session, out Double measurement)
        {
            if (IsSixtyFourBitProcess)
            {
                return GetTClkMeasurementForExternalSyncPulse64(session, out measurement);
            }
            else
            {
                return GetTClkMeasurementForExternalSyncPulse32(session, out measurement);
            }
        }
        /// <summary>
        /// tclkAdjustment goes to native code unchanged; nothing here scales or rounds it.
        /// </summary>
        internal static Int32 AdjustSyncPulseSenderTClkTimebase(UInt32 sessionCount, UInt32[] sessions, Double tclkAdjustment)
        {
            if (IsSixtyFourBitProcess)
            {
                return AdjustSyncPulseSenderTClkTimebase64(sessionCount, sessions, tclkAdjustment);
            }
            else
            {
                return AdjustSyncPulseSenderTClkTimebase32(sessionCount, sessions, tclkAdjustment);
            }
        }
        /// <summary>
        /// Takes the same arguments as AdjustSyncPulseSenderTClkTimebase but calls a different
        /// native routine.
        /// </summary>
        internal static Int32 AdjustSyncPulseSenderTClkDivisors(UInt32 sessionCount, UInt32[] sessions, Double tclkAdjustment)
        {
            if (IsSixtyFourBitProcess)
            {
                return AdjustSyncPulseSenderTClkDivisors64(sessionCount, sessions, tclkAdjustment);
            }
            else
            {
                return AdjustSyncPulseSenderTClkDivisors32(sessionCount, sessions, tclkAdjustment);
            }
        }
        /// <summary>
        /// For example, with 3 sender and 2 receiver measurements, call it as (period, 3,
        /// senderArray, 2, receiverArray, out adjustment). Native code then assigns tclkAdjustment
        /// on either branch.
        /// </summary>
        internal static Int32 GetTClkAdjustmentForDistributedTClk(Double tclkPeriod, UInt32 measurementsForSenderSize, Double[] measurementsForSender, UInt32 measurementsForReceiverSize, Double[] measurementsForReceiver, out Double tclkAdjustment)
        {
            if (IsSixtyFourBitProcess)
            {
                return GetTClkAdjustmentForDistributedTClk64(tclkPeriod, measurementsForSenderSize, measurementsForSender, measurementsForReceiverSize, measurementsForReceiver, out tclkAdjustment);
            }
            else
            {
                return GetTClkAdjustmentForDistributedTClk32(tclkPeriod, measurementsForSenderSize, measurementsForSender, measurementsForReceiverSize, measurementsForReceiver, out tclkAdjustment);
            }
        }
        /// <summary>
        /// adjustmentType is forwarded unchanged to the DLL that matches the process bitness.
        /// </summary>
        internal static Int32 FinishSyncPulseSenderSynchronizeWithAdjustmentType(UInt32 sessionCount, UInt32[] sessions, Double minTime, UInt32 adjustmentType)
        {
            if (IsSixtyFourBitProcess)
            {
                return FinishSyncPulseSenderSynchronizeWithAdjustmentType64(sessionCount, sessions, minTime, adjustmentType);
            }
            else
            {
                return FinishSyncPulseSenderSynchronizeWithAdjustmentType32(sessionCount, sessions, minTime, adjustmentType);
            }
        }
        /// <summary>
        /// options is forwarded unchanged. Choosing between this and plain Synchronize is left to
        /// the call site.
        /// </summary>
        internal static Int32 SynchronizeWithOptions(UInt32 sessionCount, UInt32[] sessions, Double minTime, UInt32 options)
        {
            if (IsSixtyFourBitProcess)
            {
                return SynchronizeWithOptions64(sessionCount, sessions, minTime, options);
            }
            else
            {
                return SynchronizeWithOptions32(sessionCount, sessions, minTime, options);
            }
        }
        /// <summary>
        /// maxTClkDriftInPPM is filled by native code, and the returned status is the only sign
        /// that the value is valid.
        /// </summary>
        internal static Int32 GetTClkDriftInPPM(UInt32 sessionCount, UInt32[] sessions, Double minTime, out Double maxTClkDriftInPPM)
        {
            if (IsSixtyFourBitProcess)
            {
                return GetTClkDriftInPPM64(sessionCount, sessions, minTime, out maxTClkDriftInPPM);
            }
            else
            {
                return GetTClkDriftInPPM32(sessionCount, sessions, minTime, out maxTClkDriftInPPM);
            }
        }
    }
}
