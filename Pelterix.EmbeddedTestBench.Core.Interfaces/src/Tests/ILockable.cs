/*
 * Lets an object be locked and unlocked, and reports whether it is currently locked.
 */
namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

public interface ILockable
{
    bool IsLocked { get; }

    void Lock();
    void Unlock();
}
