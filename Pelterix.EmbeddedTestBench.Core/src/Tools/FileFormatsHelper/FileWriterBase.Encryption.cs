using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Pelterix.EmbeddedTestBench.Core.Tools.FileFormatsHelper;

/// <summary>
/// The encryption step of <see cref="FileWriterBase{T}"/>.
/// </summary>
internal abstract partial class FileWriterBase<T>
{
    /// <summary>
    /// Key material of the project files; the key is derived from it with PBKDF2.
    /// </summary>
    private static readonly byte[] EncryptionPassword = Encoding.UTF8.GetBytes("Pelterix.EmbeddedTestBench");
    private static readonly byte[] EncryptionSalt = Encoding.UTF8.GetBytes("EmbeddedTestBench.Salt");

    /// <summary>
    /// Encrypts the input with AES (CBC, PKCS7); the random IV is written in front of the cipher text.
    /// </summary>
    private static void EncryptStream(Stream inputStream, Stream outputStream)
    {
        using var aes = Aes.Create();
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(EncryptionPassword, EncryptionSalt, 10000, HashAlgorithmName.SHA256, aes.KeySize / 8);
        aes.GenerateIV();
        outputStream.Write(aes.IV, 0, aes.IV.Length);

        using var cryptoStream = new CryptoStream(outputStream, aes.CreateEncryptor(), CryptoStreamMode.Write, leaveOpen: true);
        CopyStream(inputStream, cryptoStream);
    }
}
