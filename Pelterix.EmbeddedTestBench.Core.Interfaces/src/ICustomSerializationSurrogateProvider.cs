/*
 * Surrogate provider that also says whether a type is a surrogate or needs one.
 */
using System;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface ICustomSerializationSurrogateProvider : ISerializationSurrogateProvider
{
    bool IsSerializationSurrogate(Type typeToDeserialize);
    bool NeedsSerializationSurrogate(Type typeToSerialize);
}
