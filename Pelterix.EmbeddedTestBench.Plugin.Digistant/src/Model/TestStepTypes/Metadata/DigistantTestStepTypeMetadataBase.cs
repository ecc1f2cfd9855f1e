/*
 * Gives derived metadata a fixed ID parsed from a braced GUID string, which throws FormatException
 * for any other format.
 */
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.Metadata;
public abstract class DigistantTestStepTypeMetadataBase : TestStepTypeMetadataBase
{
    /// <inheritdoc />
    public override Guid ID { get; }

    protected DigistantTestStepTypeMetadataBase(string testStepTypeId)
    {
        ID = Guid.ParseExact(testStepTypeId, "B");
    }
}
