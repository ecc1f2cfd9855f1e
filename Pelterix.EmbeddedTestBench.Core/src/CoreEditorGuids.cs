/*
 * Maps each kind of value editor to a fixed identifier string, so editors can be matched by a
 * stable key instead of by type. Every value is a GUID written in braces. The first eleven use
 * upper-case hex digits and the last five use lower case, so code comparing these keys should not
 * assume one letter case.
 */
namespace Pelterix.EmbeddedTestBench.Core
{
	public static class CoreEditorGuids
	{
		public const string ArgumentsEditor = "{0F5A803E-5C74-4C69-9BC7-9311E4709F64}";

		public const string BoolEditor = "{561E3AF7-020D-47CC-B92F-9C099968375C}";

		public const string DecimalEditor = "{B6454D13-E602-45CB-956F-49AC65EA1302}";

		public const string EnumEditor = "{ACA83FD9-1257-4EA1-B11C-DE7608911AA2}";

		public const string HardwareEditor = "{6EC69E7A-0FBF-4BE8-BE83-FD76A7DA5BBF}";

		public const string HardwareSelectionEditor = "{229F24AC-D6EA-4F0C-ABBE-02C0508A9BD4}";

		public const string NumberEditor = "{2D022A70-B144-45D3-8227-941EDA4159FE}";

		public const string PortNameEditor = "{498C8342-8B7C-455A-A57A-BFEA7E0B029F}";

		public const string RequestableValuesListEditor = "{31B3E849-8FA8-4F35-85B6-B7F1258336CF}";

		public const string StringEditor = "{7745E0BE-5500-4CA4-B657-5C996914325B}";

		public const string RequestableValuesResultEditor = "{781C8F11-4580-4F2E-B763-29A39A4DECD2}";

		/// <summary>
		/// Unlike the entries above, this identifier and the ones after it are written in
		/// lower-case hex.
		/// </summary>
		public const string SelectableValueCheckboxListEditor = "{ebd418cb-dac7-4a61-8061-5013b6e0fbec}";

		public const string ImageSelectionEditor = "{ffb7326f-d4a0-4a6f-aedb-ad17c58b09ee}";

		public const string SelectableRadiobuttonEditor = "{95922c2f-f385-4791-b002-ca40d22859db}";

		public const string SelectableButtonEditor = "{629e9413-2df8-4b73-aec6-d59332fcf97d}";

		public const string FileSelectionEditor = "{56b0d972-e368-47d7-878d-d39bdd807b9b}";
	}
}
