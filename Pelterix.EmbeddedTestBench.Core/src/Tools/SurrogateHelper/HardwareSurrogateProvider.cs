using System;
using System.Linq;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

namespace Pelterix.EmbeddedTestBench.Core.Tools.SurrogateHelper;

/// <summary>
/// Creates a surrogate for <see cref="IHardwareType"/>.
/// </summary>
internal sealed class HardwareSurrogateProvider : ICustomSerializationSurrogateProvider
{
    /// <summary>
    /// The project for mapping the hardware.
    /// </summary>
    private readonly ITestProject project;

    /// <summary>
    /// Creates a new instance with the given <paramref name="project"/>.
    /// </summary>
    /// <param name="project">The project.</param>
    public HardwareSurrogateProvider(ITestProject project)
    {
        this.project = project;
    }

    /// <inheritdoc />
    public bool IsSerializationSurrogate(Type typeToDeserialize)
    {
        // HardwareTypeSurrogate also implements IHardwareType, so a surrogate read back from a
        // file is recognised here.
        return typeToDeserialize.IsAssignableTo(typeof(IHardwareType));
    }

    /// <inheritdoc />
    public bool NeedsSerializationSurrogate(Type typeToSerialize)
    {
        return typeToSerialize.IsAssignableTo(typeof(IHardwareType));
    }

    /// <inheritdoc />
    public object GetDeserializedObject(object obj, Type targetType)
    {
        //search for the same hardware and replace it with our version.
        var hardwareObj = (IHardwareType)obj;
        // Throws if two hardwares share the ID; yields null if none match. The project must not be
        // null.
        var result = project.Hardwares.Select(x => x.HardwareTypeObject).SingleOrDefault(x => x.ID.Equals(hardwareObj.ID));

        if (result is null)
        {
            // An unknown hardware fails the load; FileReaderBase rethrows this as
            // InvalidDataException.
            throw new InvalidOperationException("Hardware not found");
        }

        return result;
    }

    /// <inheritdoc />
    public object GetObjectToSerialize(object obj, Type targetType)
    {
        // Only the hardware's ID is written; its settings are not stored in this file.
        return new HardwareTypeSurrogate((IHardwareType)obj);
    }

    /// <inheritdoc />
    public Type GetSurrogateType(Type type)
    {
        // Returns the surrogate type for any input; the chain calls this only when
        // NeedsSerializationSurrogate is true.
        return typeof(HardwareTypeSurrogate);
    }
}
