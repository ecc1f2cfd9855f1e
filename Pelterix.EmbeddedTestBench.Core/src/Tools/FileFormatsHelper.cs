using System;
using System.IO;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Tools.FileFormatsHelper;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Tools
{
    /// <summary>
    /// Provides a <see cref="FileReaderWriter{T}"/>.
    /// </summary>
    internal static class FileFormatSelectorFactory
    {
        /// <summary>
        /// Gets the <see cref="IFileReader{T}"/> for the latest version.
        /// </summary>
        /// <typeparam name="T">
        /// The project type.
        /// </typeparam>
        /// <param name="pluginLoader">
        /// The <see cref="IPlugin"/>.
        /// </param>
        /// <param name="additionalSurrogates">
        /// An additional<see cref="ICustomSerializationSurrogateProvider"/>.
        /// </param>
        private static IFileReader<T> LatestReader<T>(
            IInternalPluginLoader pluginLoader,
            ICustomSerializationSurrogateProvider additionalSurrogates) where T : class, ICanBeDirty
        {
            // There is no null check here, because the public callers check pluginLoader first.
            // additionalSurrogates may be null.
            return new FileReaderWithResolver<T>(pluginLoader, additionalSurrogates);
        }

        /// <summary>
        /// Gets the <see cref="IFileWriter{T}"/> for the latest version.
        /// </summary>
        /// <typeparam name="T">
        /// The project type.
        /// </typeparam>
        /// <param name="pluginLoader">
        /// A <see cref="ILoadedPluginsManager"/>.
        /// </param>
        /// <param name="saveOptions">
        /// The <see cref="ProjectFileSaveOptions"/>.
        /// </param>
        /// <param name="additionalSurrogates">
        /// An additional <see cref="ICustomSerializationSurrogateProvider"/>.
        /// </param>
        private static IFileWriter<T> LatestWriter<T>(
            IInternalPluginLoader pluginLoader,
            ProjectFileSaveOptions saveOptions,
            ICustomSerializationSurrogateProvider additionalSurrogates) where T : class, ICanBeDirty
        {
            // This is the same writer type as CreateWriterForVersion, but it carries the caller's
            // save options and surrogates.
            return new FileWriterWithResolver<T>(pluginLoader, saveOptions, additionalSurrogates);
        }

        /// <summary>
        /// Creates a file reader for a specific version.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the project.
        /// </typeparam>
        /// <param name="pluginLoader">
        /// A <see cref="ILoadedPluginsManager"/>.
        /// </param>
        public static IFileReader<T> CreateReaderForVersion<T>(IInternalPluginLoader pluginLoader) where T : class, ICanBeDirty
        {
            if (pluginLoader is null)
            {
                throw new ArgumentNullException(nameof(pluginLoader));
            }

            // This reader gets no additional surrogates.
            return new FileReaderWithResolver<T>(pluginLoader, null);
        }

        /// <summary>
        /// Creates a <see cref="FileWriterWithResolver{T}"/> for a specific version.
        /// </summary>
        /// <typeparam name="T">
        /// The project type.
        /// </typeparam>
        /// <param name="pluginLoader">
        /// A <see cref="ILoadedPluginsManager"/>.
        /// </param>
        private static IFileWriter<T> CreateWriterForVersion<T>(IInternalPluginLoader pluginLoader) where T : class, ICanBeDirty
        {
            // The cast makes the null bind to the constructor that takes a surrogate provider, not
            // the one that takes save options.
            return new FileWriterWithResolver<T>(pluginLoader, (ICustomSerializationSurrogateProvider)null);
        }

        /// <summary>
        /// Creates a <see cref="FileReaderWriter{T}"/> for a specific version.
        /// </summary>
        /// <typeparam name="T">
        /// The project type.
        /// </typeparam>
        /// <param name="pluginLoader">
        /// A <see cref="ILoadedPluginsManager"/>.
        /// </param>
        public static FileReaderWriter<T> CreateFileReaderWriterForVersion<T>(IInternalPluginLoader pluginLoader)
            where T : class, ICanBeDirty
        {
            if (pluginLoader is null)
            {
                throw new ArgumentNullException(nameof(pluginLoader));
            }

            // In this variant, neither writer carries extra surrogates. The latest writer uses
            // ProjectFileSaveOptions.None, so saving in the latest format from here never applies
            // caller-chosen options.
            var reader = CreateReaderForVersion<T>(pluginLoader);
            var fileWriter = CreateWriterForVersion<T>(pluginLoader);
            var latestFileWriter = LatestWriter<T>(pluginLoader, ProjectFileSaveOptions.None, null);

            return new FileReaderWriter<T>(reader, fileWriter, latestFileWriter);
        }

        /// <summary>
        /// Creates a <see cref="FileReaderWriter{T}"/> with specific settings.
        /// </summary>
        /// <typeparam name="T">
        /// The project type.
        /// </typeparam>
        /// <param name="pluginLoader">
        /// A <see cref="ILoadedPluginsManager"/>.
        /// </param>
        /// <param name="saveOptions">
        /// The <see cref="ProjectFileSaveOptions"/>.
        /// </param>
        /// <param name="additionalSurrogates">
        /// An additional <see cref="ICustomSerializationSurrogateProvider"/>.
        /// </param>
        public static FileReaderWriter<T> CreateDefaultFileReaderWriterWithSettings<T>(
            IInternalPluginLoader pluginLoader,
            ProjectFileSaveOptions saveOptions,
            ICustomSerializationSurrogateProvider additionalSurrogates = null) where T : class, ICanBeDirty
        {
            if (pluginLoader is null)
            {
                throw new ArgumentNullException(nameof(pluginLoader));
            }

            var latestReader = LatestReader<T>(pluginLoader, additionalSurrogates);
            var latestFileWriter = LatestWriter<T>(pluginLoader, saveOptions, additionalSurrogates);

            // The same writer is passed as both current and latest. As a result, Save writes the
            // same output whatever useLatestVersion is, and SaveAsOldVersion writes the latest
            // format too.
            return new FileReaderWriter<T>(latestReader, latestFileWriter, latestFileWriter);
        }
    }

    /// <summary>
    /// Reads and writes the file format.
    /// </summary>
    internal sealed class FileReaderWriter<T> where T : class
    {
        /// <summary>
        /// CanBeUpgraded depends only on the reader's IsLatest, so the reader alone decides whether
        /// a loaded file counts as old.
        /// </summary>
        private readonly IFileReader<T> fileReader;
        private readonly IFileWriter<T> currentUsedFileWriter;
        private readonly IFileWriter<T> latestFileWriter;

        /// <summary>
        /// Gets a value indicating whether the file format can be upgraded to the latest format.
        /// </summary>
        public bool CanBeUpgraded => !this.fileReader.IsLatest;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileReaderWriter{T}"/> class.
        /// </summary>
        /// <param name="fileReader">
        /// The <see cref="IFileReader{T}"/>.
        /// </param>
        /// <param name="currentUsedFileWriter">
        /// The currently used <see cref="IFileWriter{T}"/>.
        /// </param>
        /// <param name="latestFileWriter">
        /// The <see cref="IFileWriter{T}"/> for the latest version.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="fileReader"/> is null.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="currentUsedFileWriter"/> is null.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="latestFileWriter"/> is null.
        /// </exception>
        public FileReaderWriter(
            IFileReader<T> fileReader,
            IFileWriter<T> currentUsedFileWriter,
            IFileWriter<T> latestFileWriter)
        {
            // All three are required. A factory with nothing to upgrade passes the same writer
            // twice instead of null.
            this.fileReader = fileReader ?? throw new ArgumentNullException(nameof(fileReader));
            this.currentUsedFileWriter = currentUsedFileWriter ?? throw new ArgumentNullException(nameof(currentUsedFileWriter));
            this.latestFileWriter = latestFileWriter ?? throw new ArgumentNullException(nameof(latestFileWriter));
        }

        /// <summary>
        /// Loads the file.
        /// </summary>
        /// <param name="inputStream">
        /// A <see cref="Stream"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="inputStream"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="inputStream"/> cannot be read from.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="inputStream"/> cannot seek.
        /// </exception>
        public T Load(Stream inputStream)
        {
            // Null is checked first, so the capability checks below never dereference null.
            if (inputStream is null)
            {
                throw new ArgumentNullException(nameof(inputStream));
            }

            // An unreadable or unseekable stream fails here with ArgumentException, before the
            // reader touches it.
            if (inputStream.CanRead is false)
            {
                throw new ArgumentException(Resources.ExceptionMessages.StreamCannotRead, nameof(inputStream));
            }

            if (inputStream.CanSeek is false)
            {
                throw new ArgumentException(Resources.ExceptionMessages.StreamCannotSeek, nameof(inputStream));
            }

            // The stream is handed over at its current position and is not rewound here.
            return this.fileReader.Load(inputStream);
        }

        /// <summary>
        /// Saves the project file with the same version it has been loaded.
        /// </summary>
        /// <param name="valueToSave">
        /// The value to save.
        /// </param>
        /// <param name="outputStream">
        /// The output  <see cref="Stream"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="valueToSave"/> is null.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="outputStream"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="outputStream"/> cannot write.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="outputStream"/> cannot seek.
        /// </exception>
        public void SaveAsOldVersion(T valueToSave, Stream outputStream)
        {
            // These are the same checks as Save, in the same order: value, stream, writability,
            // then seekability.
            if (valueToSave is null)
            {
                throw new ArgumentNullException(nameof(valueToSave));
            }

            if (outputStream is null)
            {
                throw new ArgumentNullException(nameof(outputStream));
            }

            if (outputStream.CanWrite is false)
            {
                throw new ArgumentException(Resources.ExceptionMessages.StreamCannotWrite, nameof(outputStream));
            }

            if (outputStream.CanSeek is false)
            {
                throw new ArgumentException(Resources.ExceptionMessages.StreamCannotSeek, nameof(outputStream));
            }

            // This writes with the writer chosen for the loaded version, so the file keeps the
            // format it was read in.
            this.currentUsedFileWriter.Save(valueToSave, outputStream);
        }

        /// <summary>
        /// Saves the project file to a <see cref="FileStream"/>.
        /// </summary>
        /// <param name="useLatestVersion">
        /// If true, the file will be saved in the latest version of the file format.
        /// </param>
        /// <param name="valueToSave">
        /// The value.
        /// </param>
        /// <param name="outputStream">
        /// A <see cref="Stream"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="valueToSave"/> is null.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="outputStream"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="outputStream"/> cannot write.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="outputStream"/> cannot seek.
        /// </exception>
        public void Save(
            bool useLatestVersion,
            T valueToSave,
            Stream outputStream)
        {
            if (valueToSave is null)
            {
                throw new ArgumentNullException(nameof(valueToSave));
            }

            if (outputStream is null)
            {
                throw new ArgumentNullException(nameof(outputStream));
            }

            if (outputStream.CanWrite is false)
            {
                throw new ArgumentException(Resources.ExceptionMessages.StreamCannotWrite, nameof(outputStream));
            }

            if (outputStream.CanSeek is false)
            {
                throw new ArgumentException(Resources.ExceptionMessages.StreamCannotSeek, nameof(outputStream));
            }

            // True uses latestFileWriter. False uses the same writer as SaveAsOldVersion.
            if (useLatestVersion)
            {
                this.latestFileWriter.Save(valueToSave, outputStream);
            }
            else
            {
                this.currentUsedFileWriter.Save(valueToSave, outputStream);
            }
        }
    }
}
