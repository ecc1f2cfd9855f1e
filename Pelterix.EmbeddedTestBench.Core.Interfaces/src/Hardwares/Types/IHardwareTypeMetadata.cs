/*
 * Factory and description for one kind of hardware type. It lists the property metadata of that
 * type and creates IHardwareType instances bound to a given IHardware.
 * CreatesEquivalentHardwareTypes checks whether an existing type object matches what this metadata
 * would create.
 */
using System;
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;

public interface IHardwareTypeMetadata : IDeepCopyable<IHardwareTypeMetadata>, IUniqueIdentifier, ILocalizableDisplayNameAndDescription, IEquatable<IHardwareTypeMetadata>
{
    string ReferenceName { get; }

    IEnumerable<IHardwarePropertyMetadata> HardwareProperties { get; }

    IHardwareType CreateHardwareType(IHardware hardware);

    bool CreatesEquivalentHardwareTypes(IHardwareType hardwareType);
}
