using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Xunit;

namespace Pelterix.EmbeddedTestBench.Tests.PluginUi;

/// <summary>
/// The UI plugins (parts 004, 006, 008, 010) where the solution build puts them: Plugins/&lt;Name&gt;/ of the editor and
/// the test runner. WPF cannot run here, so the UI assembly is not loaded; its load context (as UiPluginLoader makes
/// one per DLL) must find the model plugin beside it through the UI plugin's deps.json, on the program's own core.
/// </summary>
public sealed class PluginUiFolderTests
{
    [Fact]
    public void UiPluginFolders_OfBothWpfPrograms_ResolveTheModelPluginOnTheProgramsCore()
    {
        var testBin = new DirectoryInfo(AppContext.BaseDirectory); // tests/<project>/bin/<Configuration>/net10.0/
        var root = testBin.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;

        foreach (var program in new[] { "Pelterix.EmbeddedTestBench.Client", "Pelterix.EmbeddedTestBench.TestRunner" })
        foreach (var name in new[] { "Digistant", "KeySight", "Python", "SamplePlugin" })
        {
            var folder = Path.Combine(root, program, "bin", testBin.Parent.Name, "net10.0-windows", "Plugins", name);
            var context = new PluginLoadContext(Path.Combine(folder, $"Pelterix.EmbeddedTestBench.Plugin.{name}.UI.dll"));

            var model = context.LoadFromAssemblyName(new AssemblyName($"Pelterix.EmbeddedTestBench.Plugin.{name}"));

            Assert.Equal(folder, Path.GetDirectoryName(model.Location));
            // A copy of the core in the folder would give the model plugin its own IPlugin, which the program's loader
            // does not know.
            Assert.Empty(Directory.GetFiles(folder, "Pelterix.EmbeddedTestBench.Core*.dll").Concat(Directory.GetFiles(folder, "FastReport.dll")));
            Assert.Single(model.GetExportedTypes(), type => typeof(IPlugin).IsAssignableFrom(type) && !type.IsAbstract);
        }
    }
}
