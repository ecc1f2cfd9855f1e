/*
 * Results of checking command line parameters, with Ok as zero and one value per failure kind.
 */
namespace Pelterix.EmbeddedTestBench.CLI.Helper;
#pragma warning disable CA1008 // Enums sollten einen Zero-Wert aufweisen
internal enum ParameterCheckResult
{
    Ok = 0b00000,
    FileNotProvided = 0b00001,
    FileDoesNotExist = 0b00010,
    FolderNotProvided = 0b00011,
    RequiredOptionMissing = 0b00100,
}
