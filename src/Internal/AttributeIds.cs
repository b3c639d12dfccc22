/*
 * Named integer attribute identifiers, held as compile-time constants. The class only groups them
 * under one type name.
 */
namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices.Internal
{
    internal class AttributeIds
    {
        internal const int SyncPulseSource = 1;
        internal const int ExportedSyncPulseOutputTerminal = 2;
        internal const int StartTriggerMaster = 3;
        internal const int ReferenceTriggerMaster = 4;
        internal const int ScriptTriggerMaster = 5;
        internal const int PauseTriggerMaster = 6;
        internal const int SyncPulseClockSource = 10;
        internal const int SampleClockDelay = 11;
        internal const int TClkActualPeriod = 8;
        internal const int ExportedTClkOutputTerminal = 9;
        internal const int SyncPulseSenderSyncPulseSource = 13;
        internal const int SequencerFlagMaster = 16;

        /// <summary>
        /// Private so that no instance can be made; the members are constants and are read through
        /// the type name.
        /// </summary>
        private AttributeIds()
        {
        }
    }
}
