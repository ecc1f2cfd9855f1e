using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.UI;
using Pelterix.EmbeddedTestBench.Core.UI.Helper;
using Pelterix.EmbeddedTestBench.Core.UI.Providers;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Metadata;
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Providers;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.Helper;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI
{
	/// <summary>
	/// Plugin entry point for the Digistant plugin
	/// </summary>
	public sealed class DigistantUiPlugin : UiPluginBase
	{
		/// <summary>
		/// Model assembly that holds DigistantPlugin. Hardware types are looked up in it as well as
		/// in this UI assembly.
		/// </summary>
		private static readonly Assembly digistantAssembly = typeof(DigistantPlugin).Assembly;
		/// <summary>
		/// Fixed value, so the plugin reports the same identifier on every load.
		/// </summary>
		private readonly Guid identifier = new Guid("{071e336b-a2b7-46e7-9d2d-86a8f41623c3}");
		private bool disposed;
		private readonly DigistantPlugin basePlugin;
		public override string DisplayName => basePlugin.DisplayName;
		public override string Vendor => basePlugin.Vendor;
		public override Version Version { get; }
		public override Bitmap Icon { get; }
		public override Guid Identifier => identifier;

		public DigistantUiPlugin()
		{
			basePlugin = new DigistantPlugin();

			// Version comes from this UI assembly. DisplayName and Vendor come from the model
			// plugin instead.
			Version = Assembly.GetExecutingAssembly().GetName().Version;
			Icon = ImageLUT.Digistant;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// The flag makes sure the icon and base plugin are released only once. base.Dispose
			// still runs on every call.
			if (!disposed)
			{
				if (disposing)
				{
					Icon.Dispose();
					basePlugin.Dispose();
				}

				disposed = true;
			}
		}

		public override IHardwareTypeProvider GetHardwareTypeProvider()
		{
			return new SingleAssemblyHardwareTypeProvider(digistantAssembly, Assembly.GetExecutingAssembly());
		}

		public override ITestStepTypeUiProvider GetTestStepTypeUiProvider()
		{
			return new DigistantTestStepTypeUiProvider();
		}

		public override IAdditionalDataContractTypeProvider GetAdditionalDataContractTypeProvider()
		{
			return new DigistantDataContractTypeProvider();
		}

		public override IMenuProvider GetMenuProvider()
		{
			return new SingleAssemblyMenuProvider(Assembly.GetExecutingAssembly());
		}

		public override IPropertyEditorProvider GetPropertyEditorProvider()
		{
			return new SingleAssemblyPropertyEditorProvider(Assembly.GetExecutingAssembly());
		}

		public override ICustomSerializationSurrogateProvider GetSerializationSurrogateProvider()
		{
			return basePlugin.GetSerializationSurrogateProvider();
		}

		public override void ChangeLanguage(CultureInfo culture)
		{
			// Each call appends a dictionary for the given culture. In WPF the last merged
			// dictionary wins on duplicate keys, so the newest language takes effect. This needs a
			// running WPF Application, since Application.Current is null otherwise.
			List<ResourceManagerDictionary> languageDict = new List<ResourceManagerDictionary>
			{
				new ResourceManagerDictionary(StringLUT.ResourceManager, culture)
			};

			languageDict.ForEach(resourcesToAdd => Application.Current.Resources.MergedDictionaries.Add(resourcesToAdd));
		}
	}
}
