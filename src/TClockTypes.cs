/*
 * Enumerations whose numeric values are cast to uint and passed directly to native timing calls,
 * so each member must keep its number. Both are hidden from designers and editor completion lists.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.ModularInstruments.SystemServices.TimingServices
{
    [SuppressMessage("SonarQube", "S4070", Justification = "The values of the enumerations in the native binaries must match with the enumerations in .NET.")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SynchronizationOption
    {
        None = 0,
        AllowTClockDrift = (1 << 0)
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum AdjustmentType
    {
        Auto = 0,
        TClockDivisor = 1,
        TClockTimebase = 2,
        None = 3
    }
}
