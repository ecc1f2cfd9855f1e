/*
 * Holds a global compile-time flag that marks test-run-only mode, currently switched off.
 */
namespace Pelterix.EmbeddedTestBench.Core
{
	public static class Constants
	{
		public const bool IsTestRunOnly = false;
	}
}
