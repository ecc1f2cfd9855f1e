/*
 * Sends CONF:TEMP:TCO with the thermocouple type as its parameter. The letters come from an
 * explicit switch rather than the enum member name, so renaming a member does not change the bytes
 * sent. Each handled member maps to a space plus one or two letters, for example TcTypeK gives "
 * K" and TcTypeG2 gives " G2".
 */
using System;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;

internal sealed class SwitchThermocoupleModelCommand : Command
{
    private readonly ThermocoupleModel thermocoupleModel;

    public SwitchThermocoupleModelCommand(ThermocoupleModel thermocoupleModel) : base("CONF:TEMP:TCO")
    {
        this.thermocoupleModel = thermocoupleModel;
    }

    protected override byte[] ParameterBytes()
    {
        switch (this.thermocoupleModel)
        {
            case ThermocoupleModel.TcTypeR:
                return ToAsciiBytes(" R");
            case ThermocoupleModel.TcTypeS:
                return ToAsciiBytes(" S");
            case ThermocoupleModel.TcTypeB:
                return ToAsciiBytes(" B");
            case ThermocoupleModel.TcTypeJ:
                return ToAsciiBytes(" J");
            case ThermocoupleModel.TcTypeT:
                return ToAsciiBytes(" T");
            case ThermocoupleModel.TcTypeE:
                return ToAsciiBytes(" E");
            case ThermocoupleModel.TcTypeK:
                return ToAsciiBytes(" K");
            case ThermocoupleModel.TcTypeU:
                return ToAsciiBytes(" U");
            case ThermocoupleModel.TcTypeL:
                return ToAsciiBytes(" L");
            case ThermocoupleModel.TcTypeN:
                return ToAsciiBytes(" N");
            case ThermocoupleModel.TcTypeM:
                return ToAsciiBytes(" M");
            case ThermocoupleModel.TcTypeC:
                return ToAsciiBytes(" C");
            case ThermocoupleModel.TcTypeD:
                return ToAsciiBytes(" D");
            case ThermocoupleModel.TcTypeG2:
                return ToAsciiBytes(" G2");
        }

        // Reached for any value that has no case, such as an integer cast to ThermocoupleModel.
        // The exception surfaces when the frame is built, not when the command is constructed.
        throw new NotImplementedException();
    }
}
