/*
 * Builds exception objects whose messages all carry a fixed component-name prefix, and holds the
 * message texts for argument and collection checks. Both factory overloads send the message
 * through GetCompleteErrorDescription, so each exception they create reads "component: message".
 * The two overloads differ only in whether an error code is passed on.
 */
using System;
using System.Globalization;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices.Internal
{
    internal abstract class ExceptionBuilder : NationalInstruments.Restricted.ExceptionBuilderBase
    {
        // Internal const Strings
        internal const string DevicesCollectionNull = "There must be atleast one device to synchronize";
        internal const string ValidDeviceNotPassed = "Valid TClockSynchronizable Device has to be passed";
        internal const string MasterTriggerNotPresent = "The master device is not present in the list of devices to be synchronized";
        internal const string DeviceDoesNotBelongToTClock = "This device is not part of a TClock Object";
        internal const string NullNotValidValue = "Null is not a valid value";
        internal const string ArgumentNotValid = "Argument is not valid";

        internal const string DeviceAddedTwice = "The Device has already been added to the collection";
        /// <summary>
        /// Starts with a space, so it reads correctly only when some text, such as a device name,
        /// is put in front of it.
        /// </summary>
        internal const string DeviceNotPresent = " device is not present in the list of devices to be synchronized";
        /// <summary>
        /// Ends with "index :" so that the failing position can be appended.
        /// </summary>
        internal const string InvalidDeviceToSynchronizeWithinCollection = "The DeviceToSynchronize Object in the collection is null, index :";
        internal const string InvalidITClockSynchronizableWithinCollection = "The ITClockSynchronizable Device in the collection is null, index :";

        // Component Name
        private const string ComponentName = "ModularInstruments.NITClock";

        // Driver Exceptions
        internal static ModularInstrumentsException ThrowModularInstrumentsException(string message)
        {
            // Returns the exception rather than throwing it, so call sites must throw the result
            // themselves.
            return new ModularInstrumentsException(GetCompleteErrorDescription(message));
        }
        internal static ModularInstrumentsException ThrowModularInstrumentsException(string message, int errorCode)
        {
            return new ModularInstrumentsException(GetCompleteErrorDescription(message), errorCode);
        }

        // Helper Functions
        internal static string GetCompleteErrorDescription(string errorDescription)
        {
            // Invariant culture keeps the text the same whatever the thread culture is. For
            // example, "Argument is not valid" becomes "ModularInstruments.NITClock: Argument is
            // not valid".
            return string.Format(CultureInfo.InvariantCulture,
                "{0}: {1}", ComponentName, errorDescription);
        }
    }
}
