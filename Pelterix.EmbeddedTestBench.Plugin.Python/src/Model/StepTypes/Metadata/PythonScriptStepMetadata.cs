/*
 * Describes the Python script step type to the host: a fixed ID, a localized name and description,
 * and the step's properties with their directions and GUIDs. The host uses CreateTestStepType to
 * wrap an ITestStep in a PythonScriptStep, and IsCompatible to check an existing step type against
 * this metadata.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes.Metadata;

/// <summary>The metadata for the python script step type.</summary>
public sealed class PythonScriptStepMetadata : TestStepTypeMetadataBase
{
    /// <inheritdoc/>
    public override Guid ID => Guid.ParseExact("{6C9596B7-9429-4041-96CC-F7F926240322}", "B");

    /// <inheritdoc/>
    public override string DisplayName => Resources.StringLUT.STEP_PythonScriptStep_DisplayName;

    /// <inheritdoc/>
    public override string Description => Resources.StringLUT.STEP_PythonScriptStep_Description;

    /// <inheritdoc/>
    [SuppressMessage("Design", "GU0011:Do not use long property", Justification = "This is settings for discovery of sources and inputs")]
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // The getter is an iterator, so every enumeration builds new metadata objects and parses
        // the GUIDs again.
        get
        {
            // Four inputs are declared (the result view type, the executable parameters, the
            // script and the argument list), followed by one output. nameof ties each entry to a
            // PythonScriptStep member, so renaming that member changes the stored property name.
            yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input, typeof(DetailViewType), Guid.ParseExact("{ACA83FD9-1257-4EA1-B11C-DE7608911AA2}", "B"), nameof(PythonScriptStep.DetailResultViewType), false, Resources.StringLUT.STEP_PROP_PythonResultViewType_DisplayName, Resources.StringLUT.STEP_PROP_PythonResultViewType_DisplayName);
            yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input, typeof(string), Guid.ParseExact("{7745E0BE-5500-4CA4-B657-5C996914325B}", "B"), nameof(PythonScriptStep.PythonExecutableParameters), false, Resources.StringLUT.STEP_PROP_PythonExecutableParameters_DisplayName, Resources.StringLUT.STEP_PROP_PythonExecutableParameters_Description);
            yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input, typeof(string), Guid.ParseExact("{2BE02A0B-BB24-4783-9D35-D2019E644E3B}", "B"), nameof(PythonScriptStep.PythonScript), false, Resources.StringLUT.STEP_PROP_PythonScript_DisplayName, Resources.StringLUT.STEP_PROP_PythonScript_Description);
            yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input, typeof(ObservableArgumentList), Guid.ParseExact("{0F5A803E-5C74-4C69-9BC7-9311E4709F64}", "B"), nameof(PythonScriptStep.ArgumentList), false, Resources.StringLUT.STEP_PROP_Argument_DisplayName, Resources.StringLUT.STEP_PROP_Argument_Description);

            // The only output. Its type, PythonDetailResult, is one of the types that
            // PythonDetailDataContractTypeProvider maps to a GUID.
            yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Output, typeof(PythonDetailResult), Guid.ParseExact("{F44E57FA-218C-43DA-967C-7CC1804759D7}", "B"), nameof(PythonScriptStep.DetailResult), false, Resources.StringLUT.STEP_PROP_DataPoints_DisplayName, Resources.StringLUT.STEP_PROP_DataPoints_Description);
        }
    }

    /// <inheritdoc/>
    public override PythonScriptStepMetadata CreateDeepCopy()
    {
        // The class keeps no state, so a fresh instance serves as a deep copy.
        return new PythonScriptStepMetadata();
    }

    /// <inheritdoc/>
    public override PythonScriptStep CreateTestStepType(ITestStep testStep)
    {
        if (testStep == null)
        {
            throw new ArgumentNullException(nameof(testStep));
        }

        return new PythonScriptStep(testStep);
    }

    /// <inheritdoc/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        if (testStepType == null)
        {
            throw new ArgumentNullException(nameof(testStepType));
        }

        // Compares exact runtime types, so a type derived from PythonScriptStep would not count as
        // compatible.
        return testStepType.GetType() == typeof(PythonScriptStep);
    }
}
