using System;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

/// <summary>
/// An item together with the file it is loaded from and saved to; the file stays open until
/// disposal.
/// </summary>
public interface IOpenedItemReference<out T> : IDisposable
{
    string FilePath { get; }

    bool CanBeUpgraded { get; }

    T LoadedItem { get; }

    void SetNewFilePath(string newFilePath);

    T Load();

    void Save(bool useLatestVersion, bool saveBackupOnUpgrade);
}
