/*
 * Boots the WPF client: it reads an optional file path from the first argument, registers the
 * plugin loader's test step and hardware type providers with the service locator, then runs the
 * main window.
 */
using System;
using System.Windows;
using Pelterix.EmbeddedTestBench.Client.Ui;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.UI.Plugin;
using Pelterix.EmbeddedTestBench.Core.UI.Themes;

namespace Pelterix.EmbeddedTestBench.Client
{
	public static class MainClass
	{
		[STAThread]
		public static int Main(string[] args)
		{
			string fileName = null;
			if (args is {Length: > 0})
			{
				fileName = args[0];
			}

			var app = new Application
			{
				ShutdownMode = ShutdownMode.OnMainWindowClose
			};

			var uiPluginLoader = UiPluginLoaderProvider.GetUiPluginLoader();
			var defaultStyle = new PelterixResourceDictionary();
			app.Resources.MergedDictionaries.Add(defaultStyle);
			
			var testStepTypeProvider = uiPluginLoader.GetTestStepTypeProvider();
			var hardwareTypeProvider = uiPluginLoader.GetHardwareTypeProvider();

			// These are registered before MainWindow is built, so any lookup made while it is
			// constructed can already resolve them.
			ServiceLocator.Set<ITestStepTypeProvider>(testStepTypeProvider);
			ServiceLocator.Set<IHardwareTypeProvider>(hardwareTypeProvider);

			using (var mainWindow = new MainWindow(uiPluginLoader, fileName))
			{
				// Run blocks until the main window closes; the window is then disposed and 0 is
				// returned.
				app.Run(mainWindow);
				return 0;
			}
		}
	}
}
