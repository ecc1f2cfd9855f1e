using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Enums.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums;

/// <summary>
/// Milliseconds is 0 and the default; values follow declaration order, so inserting a member
/// renumbers later ones.
/// </summary>
public enum TimeUnit
{
    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TimeUnits_Milliseconds))]
    Milliseconds,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TimeUnits_Seconds))]
    Seconds,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TimeUnits_Minutes))]
    Minutes,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TimeUnits_Hours))]
    Hours,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TimeUnits_Days))]
    Days,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TimeUnits_Years))]
    Years,
}
