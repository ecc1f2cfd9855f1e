using System;
using System.IO;

using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Resources;

using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Tools;

/// <summary>
/// A class for referencing a loadable item.
/// </summary>
/// <typeparam name="T">The type of the loadable item.</typeparam>
internal sealed class OpenedItemReference<T> : IOpenedItemReference<T>
    where T : class, ICanBeDirty
{
    /// <summary>
    /// A string that will get concatenated to the normal file extension.
    /// </summary>
    private const string BackupAdditionalExtension = ".bak";

    /// <summary>
    /// Specifies whether this instance is disposed.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// The file reader/writer.
    /// </summary>
    private readonly FileReaderWriter<T> fileReaderWriter;

    /// <summary>
    /// The file stream.
    /// </summary>
    private FileStream fileStream;

    /// <summary>
    /// The loaded item.
    /// </summary>
    private T item;

    /// <inheritdoc />
    public string FilePath { get; private set; }

    /// <inheritdoc />
    public bool CanBeUpgraded => fileReaderWriter.CanBeUpgraded;

    /// <inheritdoc />
    public T LoadedItem => item ?? throw new InvalidOperationException(ExceptionMessages.ItemReferenceNoItem);

    /// <summary>
    /// Creates a new reference instance with the given filePath which must exists, can be opened and must be rooted.
    /// Use the default file version.
    /// Will throw exceptions on invalid arguments.
    /// </summary>
    /// <param name="filePath">The filePath.</param>
    /// <param name="pluginLoader">The plugin loader.</param>
    public OpenedItemReference(string filePath, IInternalPluginLoader pluginLoader)
    {
        // Null is checked before the whitespace test so that a null path raises
        // ArgumentNullException instead of the generic ArgumentException.
        if (filePath == null)
            throw new ArgumentNullException(nameof(filePath));

        if (pluginLoader == null)
            throw new ArgumentNullException(nameof(pluginLoader));

        if (string.IsNullOrWhiteSpace(filePath))
            throw new ArgumentException(ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces, nameof(filePath));

        if (!Path.IsPathRooted(filePath))
            throw new ArgumentException(ExceptionMessages.FilePathNotRooted, nameof(filePath));

        // This constructor only opens existing files; the item constructor below creates the file
        // if it is missing.
        if (!File.Exists(filePath))
            throw new ArgumentException(ExceptionMessages.FileDoesNotExist, nameof(filePath));

        try
        {
            // The stream stays open until Dispose, so other processes can read the file but not
            // write to it while this instance exists.
            fileStream = CreateFileStream(filePath);
        }
        catch (IOException exception)
        {
            // Open failures are rethrown as ArgumentException, so callers handle every bad path
            // with one exception type.
            throw new ArgumentException(ExceptionMessages.FileCantBeOpened, exception);
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new ArgumentException(ExceptionMessages.FileAccessUnautorized, exception);
        }

        // The reader/writer is created only after the stream has opened, so a failed open creates
        // no reader/writer.
        fileReaderWriter = FileFormatSelectorFactory.CreateFileReaderWriterForVersion<T>(pluginLoader);
        FilePath = filePath;
    }

    /// <summary>
    /// Creates a new reference instance for the given item and file path.
    /// Will throw exceptions on invalid arguments.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <param name="filePath">The file path.</param>
    /// <param name="saveOptions">The file save opions.</param>
    /// <param name="pluginLoader">The plugin loader to use.</param>
    public OpenedItemReference(T item, string filePath, ProjectFileSaveOptions saveOptions, IInternalPluginLoader pluginLoader)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        if (pluginLoader == null)
            throw new ArgumentNullException(nameof(pluginLoader));

        // IsNullOrWhiteSpace also catches null, so a null path raises ArgumentException here, not
        // ArgumentNullException.
        if (string.IsNullOrWhiteSpace(filePath))
            throw new ArgumentException(ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces, nameof(filePath));

        if (!Path.IsPathRooted(filePath))
            throw new ArgumentException(ExceptionMessages.FilePathNotRooted, nameof(filePath));

        this.item = item;
        this.fileReaderWriter = FileFormatSelectorFactory.CreateDefaultFileReaderWriterWithSettings<T>(pluginLoader, saveOptions, null);
        // OpenOrCreate creates the file and its directory now, before anything has been saved.
        this.fileStream = CreateFileStream(filePath);
        this.FilePath = filePath;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Nonpublic dispose mechanism.
    /// </summary>
    /// <param name="disposing">Flag wheather unmanaged resources should be released.</param>
    private void Dispose(bool disposing)
    {
        // The flag makes a repeated Dispose call harmless, and the stream is disposed only once.
        if (!disposed)
        {
            if (disposing)
            {
                fileStream.Dispose();
            }

            disposed = true;
        }
    }

    /// <summary>
    /// Opens a file stream for the given path. If this fails, will throw.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>The filestream.</returns>
    private static FileStream CreateFileStream(string path)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);

        Directory.CreateDirectory(Path.GetDirectoryName(path));

        // OpenOrCreate does not truncate an existing file; Save clears the stream itself before
        // writing.
        return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
    }

    /// <summary>
    /// Saves the backup of the loaded object without version upgrade.
    /// </summary>
    private void SaveBackup()
    {
        // For "C:\p\plan.etp" the extension becomes ".etp.bak", giving "C:\p\plan.etp.bak"; a path
        // without an extension gets "plan.bak".
        var extensionForBackup = Path.GetExtension(FilePath) + BackupAdditionalExtension;
        var newBackupPath = Path.ChangeExtension(FilePath, extensionForBackup);

        // Truncate requires an existing file and CreateNew requires a missing one, so the check
        // picks the mode that will not throw.
        var backupFilemode = File.Exists(newBackupPath) ? FileMode.Truncate : FileMode.CreateNew;
        using FileStream backupStream = new(newBackupPath, backupFilemode, FileAccess.Write, FileShare.None);
        // The backup is written in the format that was loaded, so it can still be opened by the
        // version that produced it.
        fileReaderWriter.SaveAsOldVersion(item, backupStream);
    }

    /// <inheritdoc />
    public void SetNewFilePath(string newFilePath)
    {
        if (newFilePath == null)
            throw new ArgumentNullException(nameof(newFilePath));

        if (string.IsNullOrWhiteSpace(newFilePath))
            throw new ArgumentException(ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces, nameof(newFilePath));

        if (!Path.IsPathRooted(newFilePath))
            throw new ArgumentException(ExceptionMessages.FilePathNotRooted, nameof(newFilePath));

        // Changing the path requires an item, otherwise the new file would have nothing to be
        // saved into it.
        if (item == null)
            throw new InvalidOperationException(ExceptionMessages.ItemReferenceNoItem);

        // The handle on the old file is released before the new file is opened; FilePath changes
        // only after the open succeeds.
        fileStream.Dispose();
        fileStream = CreateFileStream(newFilePath);
        FilePath = newFilePath;
    }

    /// <inheritdoc />
    public T Load()
    {
        // Every call replaces the held item; the reader rewinds the stream itself.
        item = fileReaderWriter.Load(fileStream);
        return item;
    }

    /// <inheritdoc />
    public void Save(bool useLatestVersion, bool saveBackupOnUpgrade)
    {
        if (item == null)
            throw new InvalidOperationException(ExceptionMessages.CannotSave);

        // Both flags are plain bools, so & gives the same result as &&. The backup is written
        // before the main save touches the stream.
        if (fileReaderWriter.CanBeUpgraded & saveBackupOnUpgrade)
        {
            SaveBackup();
        }

        fileReaderWriter.Save(useLatestVersion, item, fileStream);
        // The stream stays open after the flush, keeping the file locked against other writers.
        fileStream.Flush();
    }
}
