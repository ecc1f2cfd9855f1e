/*
 * Finds the Python interpreters installed on the machine and caches the result per instance. On
 * Windows it walks the Python registry tree under the current user, the local machine and the
 * local machine's 32-bit view. Each version subkey with a rooted ExecutablePath becomes a
 * PythonInformation; PythonCore entries take their version from the subkey name, and other vendors
 * take it from their Version and SysVersion values. On macOS and Linux it runs "python3
 * --version", falls back to "python", and parses the first output line. GetPythonEnvironments runs
 * the scan only on its first call and serves the stored list afterwards.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;

/// <summary>
/// Class which retrieves the python installations of the machine.
/// </summary>
public sealed class PythonInformationRetriever
{
    /// <summary>
    /// Names read under each version key: InstallPath is opened as a subkey, and the others are
    /// read as values from the version key or from its InstallPath subkey.
    /// </summary>
    private const string RegistrySubKeyNameInstallPath = "InstallPath";
    private const string RegistryCompanyNamePythonCore = "PythonCore";
    private const string RegistrySubKeyNameExecutablePath = "ExecutablePath";
    private const string RegistrySubKeyNameVersion = "Version";
    private const string RegistrySubKeyNameSysVersion = "SysVersion";
    private const string RegistrySubKeyNameDisplayName = "DisplayName";
    private const string RegistrySubKeyExecutableArguments = "ExecutableArguments";

    private const string PythonUnixExecutableName = "python";
    private const string Python3UnixExecutableName = "python3";

    /// <summary>
    /// Null until the first GetPythonEnvironments call, then holds that scan's result for the life
    /// of the instance, even when the list is empty.
    /// </summary>
    private List<IPythonInformation>? pythonEnvironments = null;

    public PythonInformationRetriever()
    {
    }

    /// <summary>
    /// Retrieves the python installation depending on the OS.
    /// </summary>
    /// <returns>List of the python installations.</returns>
    private static List<IPythonInformation> GetPythonEnvironmentsInternal()
    {
        // Windows is checked first; macOS and Linux share the process-based probe.
        if (OperatingSystem.IsWindows())
        {
            return GetPythonEnvironmentsOnWindows();
        }
        else if (OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
        {
            return GetPythonEnvironmentsOnUnix();
        }
        else
        {
            // Any other platform yields an empty list, which is cached like any other result.
            Trace.TraceWarning($"Current operating system is not supported: {Environment.OSVersion}");
            return new List<IPythonInformation>();
        }
    }

    /// <summary>
    /// Gets the python environments on windows.
    /// </summary>
    /// <returns>List of the found python environments.</returns>
    [SupportedOSPlatform("windows")]
    private static List<IPythonInformation> GetPythonEnvironmentsOnWindows()
    {
        // Entries are appended in hive order: current user, local machine, then the 32-bit view;
        // an install registered in more than one place appears once per place.
        List<IPythonInformation> retList = new List<IPythonInformation>();

        using (var hkcu = Registry.CurrentUser)
        using (var registryKeyUser = hkcu.OpenSubKey(@"Software\Python"))
        {
            // OpenSubKey gives null when the key is absent, which the finder turns into no
            // entries; AddRange enumerates the lazy finder fully here, while the key is still
            // open.
            retList.AddRange(FindValidPythonInstallationFromRegistryKey(registryKeyUser));
        }

        var hklm = Registry.LocalMachine;
        try
        {
            using (var registryKeyLocalMachine = hklm.OpenSubKey(@"Software\Python"))
            {
                retList.AddRange(FindValidPythonInstallationFromRegistryKey(registryKeyLocalMachine));
            }

            // On 64-bit Windows this node holds the registrations of 32-bit installs.
            var registryKeyLocalMachineOnWow = hklm.OpenSubKey(@"Software\Wow6432Node\Python");
            try
            {
                retList.AddRange(FindValidPythonInstallationFromRegistryKey(registryKeyLocalMachineOnWow));
            }
            finally
            {
                registryKeyLocalMachineOnWow?.Dispose();
            }
        }
        finally
        {
            hklm?.Dispose();
        }

        return retList;
    }

    /// <summary>
    /// Reads the PythonCore layout, where the version comes only from the subkey name. Environment
    /// version and executable arguments are left null, and the display name is "PythonCore " plus
    /// the raw subkey name, e.g. "PythonCore 3.11-32".
    /// </summary>
    [SupportedOSPlatform("windows")]
    private static IEnumerable<IPythonInformation> RetrievePythonInstallationForPythonCoreFromRegistry(RegistryKey currentPythonCoreKey)
    {
        foreach (string currentVersionSubKeyName in currentPythonCoreKey.GetSubKeyNames())
        {
            using (RegistryKey? currentVersionSubKey = currentPythonCoreKey.OpenSubKey(currentVersionSubKeyName))
            {
                if (currentVersionSubKey == null)
                {
                    continue;
                }

                // A 32-bit install's subkey name carries an architecture suffix, e.g. "3.11-32";
                // the version is read before it, and a name that is no version is skipped.
                if (!Version.TryParse(currentVersionSubKeyName.Split('-')[0], out var sysVersion))
                {
                    continue;
                }

                using (RegistryKey? installPathSubKey = currentVersionSubKey.OpenSubKey(RegistrySubKeyNameInstallPath))
                {
                    if (installPathSubKey == null)
                    {
                        continue;
                    }

                    // A missing value or a value of a non-string type skips the version.
                    if (installPathSubKey.GetValue(RegistrySubKeyNameExecutablePath) is not string pythonPath)
                    {
                        continue;
                    }

                    // Relative paths are skipped, so every returned path is rooted.
                    if (!Path.IsPathRooted(pythonPath))
                    {
                        continue;
                    }

                    yield return new PythonInformation(null, sysVersion, "PythonCore " + currentVersionSubKeyName, pythonPath, null);
                }
            }
        }
    }

    /// <summary>
    /// Lazy iterator: no registry access happens until it is enumerated, and each nested key is
    /// disposed as enumeration moves past it. A null root yields nothing.
    /// </summary>
    [SupportedOSPlatform("windows")]
    private static IEnumerable<IPythonInformation> FindValidPythonInstallationFromRegistryKey(RegistryKey? pythonRootRegistryKey)
    {
        if (pythonRootRegistryKey != null)
        {
            foreach (string currentCompanySubKeyName in pythonRootRegistryKey.GetSubKeyNames())
            {
                using (RegistryKey? currentCompanySubKey = pythonRootRegistryKey.OpenSubKey(currentCompanySubKeyName))
                {
                    if (currentCompanySubKey == null)
                    {
                        continue;
                    }

                    // Plain string equality, so the match is ordinal and case-sensitive;
                    // PythonCore uses the name-based branch, and every other company uses the
                    // value-based branch.
                    if (currentCompanySubKeyName == RegistryCompanyNamePythonCore)
                    {
                        var installations = RetrievePythonInstallationForPythonCoreFromRegistry(currentCompanySubKey);
                        foreach (var installation in installations)
                        {
                            yield return installation;
                        }
                    }
                    else
                    {
                        foreach (string currentVersionSubKeyName in currentCompanySubKey.GetSubKeyNames())
                        {
                            using (RegistryKey? currentVersionSubKey = currentCompanySubKey.OpenSubKey(currentVersionSubKeyName))
                            {
                                if (currentVersionSubKey == null)
                                {
                                    continue;
                                }

                                // Version and SysVersion must both be string values, or the entry
                                // is dropped.
                                if (currentVersionSubKey.GetValue(RegistrySubKeyNameVersion) is not string version)
                                {
                                    continue;
                                }

                                if (currentVersionSubKey.GetValue(RegistrySubKeyNameSysVersion) is not string sysversion)
                                {
                                    continue;
                                }

                                if (currentVersionSubKey.GetValue(RegistrySubKeyNameDisplayName) is not string displayName)
                                {
                                    // Fallback name built from SysVersion, e.g. "3.11" gives
                                    // "Python 3.11".
                                    displayName = "Python " + sysversion;
                                }

                                // Both strings must parse as System.Version; an entry with a
                                // value such as "3.11.0b1" is skipped.
                                if (!Version.TryParse(version, out var environmentVersion) || !Version.TryParse(sysversion, out var sysVersion))
                                {
                                    continue;
                                }

                                // Optional: null when the value is missing or is not a string.
                                var executableArguments = currentVersionSubKey.GetValue(RegistrySubKeyExecutableArguments) as string;
                                using (RegistryKey? installPathSubKey = currentVersionSubKey.OpenSubKey(RegistrySubKeyNameInstallPath))
                                {
                                    if (installPathSubKey == null)
                                    {
                                        continue;
                                    }

                                    if (installPathSubKey.GetValue(RegistrySubKeyNameExecutablePath) is not string pythonPath)
                                    {
                                        continue;
                                    }

                                    if (!Path.IsPathRooted(pythonPath))
                                    {
                                        continue;
                                    }

                                    // Both the environment version and the sys version come from
                                    // the parsed registry values, unlike the PythonCore branch.
                                    yield return new PythonInformation(environmentVersion, sysVersion, displayName, pythonPath, executableArguments);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets the python environments on linux / macOs.
    /// </summary>
    /// <returns>List of the found python environments.</returns>
    [SupportedOSPlatform("macOS")]
    [SupportedOSPlatform("Linux")]
    private static List<IPythonInformation> GetPythonEnvironmentsOnUnix()
    {
        // At most one interpreter is reported on these systems.
        var retList = new List<IPythonInformation>();

        var pythonInformation = CheckSinglePythonInstallationOnUnix(Python3UnixExecutableName);
        if (pythonInformation == null)
        {
            pythonInformation = CheckSinglePythonInstallationOnUnix(PythonUnixExecutableName);
        }

        if (pythonInformation != null)
        {
            retList.Add(pythonInformation);
        }

        return retList;
    }

    /// <summary>
    /// Checks if the given python executable exists.
    /// </summary>
    /// <param name="pythonExecutable">The python executable name for check if available.</param>
    /// <returns>Python information, if the executable exists, else null.</returns>
    private static IPythonInformation? CheckSinglePythonInstallationOnUnix(string pythonExecutable)
    {
        // A null, empty or whitespace name throws; the callers here pass only the two constants.
        if (string.IsNullOrWhiteSpace(pythonExecutable))
        {
            throw new ArgumentNullException(nameof(pythonExecutable));
        }

        // Standard output is redirected so the version text can be read. With UseShellExecute off,
        // a bare file name is looked up by the process launcher.
        var startInfo = new ProcessStartInfo
        {
            FileName = pythonExecutable,
            Arguments = "--version",
            UseShellExecute = false,

            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
        };

        Process? process;
        try
        {
            // A Win32Exception is thrown when the executable cannot be started, e.g. when it is
            // not found; returning null lets the caller try the next name.
            process = Process.Start(startInfo);
        }
        catch (Win32Exception win32Exception)
        {
            Trace.TraceInformation($"Couldn't start python process ({pythonExecutable}) due to Win32Exception: {win32Exception.Message}");
            return null;
        }

        if (process == null)
        {
            return null;
        }

        var outputStreamReader = process.StandardOutput;

        // Waits for the process to end, then reads all redirected output at once.
        process.WaitForExit();
        // Line endings are normalized so one split on '\n' works for any platform, e.g. "Python
        // 3.11.4\r\n" becomes ["Python 3.11.4", ""].
        string[] lines = outputStreamReader.ReadToEnd().Replace("\r\n", "\n", StringComparison.OrdinalIgnoreCase).Replace("\r", "\n", StringComparison.OrdinalIgnoreCase).Split('\n');
        process.Dispose();

        // Split always returns at least one element, so this index is in range. Empty output gives
        // "", which fails the prefix check. That is the case for Python 2, which writes its
        // version to standard error.
        string versionText = lines[0];
        if (versionText.StartsWith("Python ", StringComparison.Ordinal))
        {
            // Strips the prefix, e.g. "Python 3.11.4" leaves "3.11.4".
            var versionString = versionText.Remove(0, "Python ".Length);
            // The bare name is resolved against PATH, so the install path is the full path that
            // "--PythonExecutable" compares with.
            string installPath = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries).Select(directory => Path.Combine(directory, pythonExecutable)).FirstOrDefault(File.Exists) ?? pythonExecutable;
            // For example, "3.11.4" gives Version 3.11.4 for both fields. A version with a suffix
            // such as "3.12.0rc1" is no System.Version, so the interpreter is treated as not found.
            if (Version.TryParse(versionString, out var version))
            {
                // The same Version fills both version fields, and the display name keeps the
                // unparsed text.
                return new PythonInformation(version, version, "Python " + versionString, installPath, null);
            }
        }

        // Reached when the output has no "Python " prefix or its version cannot be parsed.
        return null;
    }

    /// <summary>
    /// Gets the read only list if python environments.
    /// </summary>
    /// <returns>The read only list of python environments.</returns>
    public IReadOnlyList<IPythonInformation> GetPythonEnvironments()
    {
        // The scan runs once per instance; later calls reuse the stored list.
        if (this.pythonEnvironments == null)
        {
            this.pythonEnvironments = GetPythonEnvironmentsInternal();
        }

        // Each call returns a new read-only wrapper over the same cached list.
        return this.pythonEnvironments.AsReadOnly();
    }
}
