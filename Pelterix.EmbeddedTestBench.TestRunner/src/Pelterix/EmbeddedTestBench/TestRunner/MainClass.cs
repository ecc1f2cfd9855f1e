      using System;
      using System.Globalization;
      using System.Threading;
      using System.Windows;
      using Pelterix.EmbeddedTestBench.Core;
      using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
      using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
      using Pelterix.EmbeddedTestBench.Core.UI.Plugin;
      using Pelterix.EmbeddedTestBench.Core.UI.Themes;
      using Pelterix.EmbeddedTestBench.Core.UI.TestRunner.ViewModels;
      using Pelterix.EmbeddedTestBench.Core.UI.TestRunner.Views;
      namespace Pelterix.EmbeddedTestBench.TestRunner;
      
      public static class MainClass
      {
      	/// <summary>
      	/// WPF requires an STA thread; building the Application or window otherwise throws.
      	/// </summary>
      	[STAThread]
      	public static int Main(string[] args)
      	{
      		string filename = null;
      
      		// Only the first argument is used; extras are ignored.
      		if (args is not null && args.Length > 0)
      		{
      			filename = args[0];
      		}
              
              // Set before any UI is built; affects only this thread.
              Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
              Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
      
              var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
      
      		UiPluginLoader pluginLoader = UiPluginLoaderProvider.GetUiPluginLoader();
      
      		var resourceDictionary = new PelterixResourceDictionary();
      		app.Resources.MergedDictionaries.Add(resourceDictionary);
      
      		ITestStepTypeProvider testStepTypeProvider = pluginLoader.GetTestStepTypeProvider();
      		IHardwareTypeProvider hardwareTypeProvider = pluginLoader.GetHardwareTypeProvider();
      		
      		ServiceLocator.Set(testStepTypeProvider);
      		ServiceLocator.Set(hardwareTypeProvider);
      
      		using (var testRunnerSpecificationViewModel = new TestRunnerSpecificationViewModel(pluginLoader.GetMenuProvider(),
      			pluginLoader, true))
      		{
      
      			if (filename is not null)
      			{
                      // Only ArgumentException is shown, and the window then opens without a plan;
                      // other exceptions end Main before any window opens.
                      try
                      {
                          testRunnerSpecificationViewModel.LoadNewTestPlan(filename);
                      }
                      catch (ArgumentException e)
                      {
                          MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                      }
      			}
      
      			using (var window = new TestRunnerSpecificationWindow(testRunnerSpecificationViewModel, null))
      			{
      				// Returns when this window closes, per ShutdownMode; the value becomes the
      				// process exit code.
      				return app.Run(window);
      			}
      		}
      	}
      }
