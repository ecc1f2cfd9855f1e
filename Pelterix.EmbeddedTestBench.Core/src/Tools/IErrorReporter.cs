/*
 * Defines a single channel for reporting an error as a message.
 */
namespace Pelterix.EmbeddedTestBench.Core.Tools
{
	public interface IErrorReporter
	{
		void ReportError(string message);
	}
}
