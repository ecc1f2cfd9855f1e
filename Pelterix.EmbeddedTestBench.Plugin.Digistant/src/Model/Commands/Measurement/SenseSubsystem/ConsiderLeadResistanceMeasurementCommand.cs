/*
 * Passes the header SENS:CORR:OFFS:STAT to the base Command. Its parameter bytes are " ON" or "
 * OFF", leading space included, chosen by the flag fixed at construction.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem
{
    internal sealed class ConsiderLeadResistanceMeasurementCommand : Command
    {
        #region Data

        private readonly bool considerLeadResistance;

        #endregion

        #region Constructor

        public ConsiderLeadResistanceMeasurementCommand(bool considerLeadResistance) : base("SENS:CORR:OFFS:STAT")
        {
            this.considerLeadResistance = considerLeadResistance;
        }

        #endregion

        #region CommandBase implementation

        protected override byte[] ParameterBytes()
        {
            return considerLeadResistance ? ToAsciiBytes(" ON") : ToAsciiBytes(" OFF");
        }

        #endregion
    }
}
