/*
 * Describes the loader's internal view of plugins. It adds the core's own hardware and test step
 * type providers to the loaded-plugins and resolver contracts, and exposes separate read-only sets
 * of hardware, test step and additional data-contract type providers that came from plugins.
 */
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Providers.CoreProviders;

namespace Pelterix.EmbeddedTestBench.Core.Model.Plugin
{
  internal interface IInternalPluginLoader : ILoadedPluginsManager, IPluginResolver
  {
    CoreHardwareTypeProvider CoreHardwareTypeProvider { get; }

    CoreTestStepTypeProvider CoreTestStepTypeProvider { get; }

    /// <summary>
    /// These come from plugins only; the core's own providers are the two properties above.
    /// </summary>
    IReadOnlyCollection<IHardwareTypeProvider> HardwareTypeProvidersFromPlugin { get; }

    IReadOnlyCollection<ITestStepTypeProvider> TestStepTypeProvidersFromPlugin { get; }

    IReadOnlyCollection<IAdditionalDataContractTypeProvider> AdditionalTypeProvidersFromPlugin { get; }
  }
}
