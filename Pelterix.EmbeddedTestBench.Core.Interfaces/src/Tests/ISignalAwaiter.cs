/*
 * Offers a single asynchronous wait that can be cancelled through the token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

public interface ISignalAwaiter
{
    Task Wait(CancellationToken cancellationToken);
}
