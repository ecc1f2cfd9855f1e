using Pelterix.EmbeddedTestBench.Core.Attributes.Common;

namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums;

/// <summary>
/// OnDemand is 0, so an unset field of this type reads as OnDemand.
/// </summary>
public enum RepeatMode
{
    OnDemand,
    WithoutDemand,
    NumberedRepetition,
}
