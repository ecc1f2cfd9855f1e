/*
 * Describes one hardware-type property: its name, the Guid of its editor, and whether its value is
 * deferred.
 */
using System;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;

public interface IHardwarePropertyMetadata : IDeepCopyable<IHardwarePropertyMetadata>, ILocalizableDisplayNameAndDescription
{
    Guid EditorGuid { get; }
    string Name { get; }

    bool HasDeferredValue { get; }
}
