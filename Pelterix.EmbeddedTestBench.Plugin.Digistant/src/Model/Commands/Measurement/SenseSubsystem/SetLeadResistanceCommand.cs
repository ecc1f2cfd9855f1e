/*
 * Command with header SENS:CORR:OFFS that sends a whole-number lead resistance. The value is
 * checked once in the constructor, so every instance holds a value in range.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System;
using System.Globalization;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem
{
    internal sealed class SetLeadResistanceCommand : Command
    {
        #region Data

        private readonly int resistance;

        #endregion

        #region Constructor

        public SetLeadResistanceCommand(int resistance) : base("SENS:CORR:OFFS")
        {
            // The accepted range is 1 to 99 inclusive. For example, 0 or 100 throws
            // ArgumentOutOfRangeException before anything is stored.
            if (resistance is < 1 or > 99)
            {
                throw new ArgumentOutOfRangeException(nameof(resistance), resistance, ExceptionMessages.LeadResistanceIsOutOfRange);
            }

            this.resistance = resistance;
        }

        #endregion

        #region CommandBase implementation

        protected override byte[] ParameterBytes()
        {
            // Invariant culture keeps the digits unaffected by the user's locale. For example, 25
            // yields the ASCII text " 25".
            return ToAsciiBytes(" " + resistance.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
