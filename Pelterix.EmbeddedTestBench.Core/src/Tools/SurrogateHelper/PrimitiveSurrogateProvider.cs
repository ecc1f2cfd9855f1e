using System;

using Pelterix.EmbeddedTestBench.Core.Interfaces;

namespace Pelterix.EmbeddedTestBench.Core.Tools.SurrogateHelper;

/// <summary>
/// A provider that does not do anything.
/// </summary>
internal sealed class PrimitiveSurrogateProvider : ICustomSerializationSurrogateProvider
{
    /// <inheritdoc />
    public bool IsSerializationSurrogate(Type typeToDeserialize)
    {
        // This provider claims no type, so a chain never selects it; the methods below return
        // their input unchanged.
        return false;
    }

    /// <inheritdoc />
    public bool NeedsSerializationSurrogate(Type typeToSerialize)
    {
        return false;
    }

    /// <inheritdoc />
    public object GetDeserializedObject(object obj, Type targetType)
    {
        return obj;
    }

    /// <inheritdoc />
    public object GetObjectToSerialize(object obj, Type targetType)
    {
        return obj;
    }

    /// <inheritdoc />
    public Type GetSurrogateType(Type type)
    {
        return type;
    }
}
