/*
 * Queries STAT:OPER? and decodes the reply with EnquiryResponseOperationStatusRegisterParser into
 * an EnquiryOperationStatusRegister.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

internal sealed class ReadOperationStatusRegister : EnquiryCommandBase<EnquiryOperationStatusRegister>
{
    public ReadOperationStatusRegister() : base("STAT:OPER?", new EnquiryResponseOperationStatusRegisterParser())
    {
    }
}
