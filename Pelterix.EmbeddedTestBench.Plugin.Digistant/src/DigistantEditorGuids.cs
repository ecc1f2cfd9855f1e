/*
 * Declares three constant GUID strings in braced form, named for the baud rate, measurement and
 * transmission editors.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant
{
    public static class DigistantEditorGuids
    {
        public const string BaudrateEditor = "{33BC91CE-5270-4A9F-8408-3881AFD8326E}";
        public const string MeasurementEditor = "{A3572413-2982-45E2-A20F-347BD6A7F906}";
        public const string TransmissionEditor = "{AD47F064-E945-4D6C-808E-25C843751004}";
    }
}
