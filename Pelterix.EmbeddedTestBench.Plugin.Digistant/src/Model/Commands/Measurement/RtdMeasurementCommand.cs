/*
 * Sends CONF:TEMP:FRTD followed by a space and the upper-cased RtdType member name. A value with
 * no named member makes Enum.GetName return null, so NotImplementedException is thrown when the
 * frame is built, not at construction.
 */
using System;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;

internal sealed class RtdMeasurementCommand : Command
{
    private readonly RtdType rtdType;

    public RtdMeasurementCommand(RtdType rtdType) : base("CONF:TEMP:FRTD")
    {
        this.rtdType = rtdType;
    }

    protected override byte[] ParameterBytes()
    {
        string rtdType = Enum.GetName(typeof(RtdType), this.rtdType) ?? throw new NotImplementedException();
        return ToAsciiBytes($" {rtdType.ToUpperInvariant()}");
    }
}
