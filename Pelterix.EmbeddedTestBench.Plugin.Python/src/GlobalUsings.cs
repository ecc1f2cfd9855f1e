// Namespaces the plugin's files use without their own using directives.
global using System.ComponentModel;
global using System.Diagnostics;
global using System.Diagnostics.CodeAnalysis;
global using System.Drawing;
global using System.Globalization;
global using System.Reflection;
global using System.Runtime.Serialization;
global using System.Runtime.Versioning;
global using Microsoft.Win32;
global using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
global using Pelterix.EmbeddedTestBench.Core.Interfaces;
global using Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;
global using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
global using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
global using Pelterix.EmbeddedTestBench.Core.Model;
global using Pelterix.EmbeddedTestBench.Core.Model.Tests;
global using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
global using Pelterix.EmbeddedTestBench.Plugin.Python.Enums;
global using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces;

// OxyPlot has an IExporter of its own; the step exports through the core's.
global using IExporter = Pelterix.EmbeddedTestBench.Core.Interfaces.Export.IExporter;
