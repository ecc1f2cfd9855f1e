using System;

namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums
{
    [Flags]
    public enum AttributeSaveOptions
    {
        None = 0,
        TestSpecification = 1,
        TestPlan = 2,
        TestResult = 4,
        /// <summary>
        /// Combined values: 3 is TestSpecification | TestPlan (1|2), and 7 sets all three bits.
        /// </summary>
        TestSpecificationAndPlan = 3,
        All = 7
    }
}
