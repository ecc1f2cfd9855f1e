using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Enums.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums
{
    /// <summary>
    /// Labels are StringLUT entries named through nameof, so renaming a resource property breaks
    /// the build.
    /// </summary>
    public enum StepPropertyDirection
    {
        [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_StepPropertyDirections_Input))]
        Input,

        [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_StepPropertyDirections_Output))]
        Output
    }
}
