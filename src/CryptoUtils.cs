/*
 * Encrypts strings with Rijndael in CBC mode and Base64-encodes the result, and DecryptString
 * reverses that. Both methods derive the same 32-byte key from the passphrase constant and use the
 * same initialization vector constant, so only text encrypted with identical constants decrypts.
 * Each call builds its own cipher objects and keeps no state.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Обертка для шифрования строк. 
/// </summary>
public class CryptoUtils
{
    /// <summary>
    /// Init vector array
    /// </summary>
    private const string InitVector = "IV_PLACEHOLDER16";

    /// <summary>
    /// Key size
    /// </summary>
    private const int Keysize = 256;

    /// <summary>
    /// Passphrase for PasswordDeriveBytes with no salt; changing it makes earlier ciphertexts
    /// undecryptable.
    /// </summary>
    private const string SecterPhrase = "SECRET_PLACEHOLDER";

    /// <summary>
    /// The encrypt string.
    /// </summary>
    /// <param name="plainText">
    /// Строка в оригинальном состоянии
    /// </param>
    /// <returns>
    /// Зашифрованная строка
    /// </returns>
    public static string EncryptString(string plainText)
    {
        var initVectorBytes = Encoding.UTF8.GetBytes(InitVector);
        var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        var password = new PasswordDeriveBytes(SecterPhrase, null);
        // 256 / 8 gives 32 key bytes, and the same phrase with a null salt yields the same bytes
        // on every call.
        var keyBytes = password.GetBytes(Keysize / 8);
        var rijndaelManaged = new RijndaelManaged() { Mode = CipherMode.CBC };
        var encryptor = rijndaelManaged.CreateEncryptor(keyBytes, initVectorBytes);
        var memoryStream = new MemoryStream();
        var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
        // Writes the padded last block; without it ToArray would lack the final block.
        cryptoStream.FlushFinalBlock();
        var cipherTextBytes = memoryStream.ToArray();
        memoryStream.Close();
        cryptoStream.Close();
        return Convert.ToBase64String(cipherTextBytes);
    }

    /// <summary>
    /// Descrypt the string.
    /// </summary>
    /// <param name="cipherText">
    /// Строка в зашифрованном состоянии.
    /// </param>
    /// <returns>
    /// Обычная строка
    /// </returns>
    public static string DecryptString(string cipherText)
    {
        var initVectorBytes = Encoding.ASCII.GetBytes(InitVector);
        var cipherTextBytes = Convert.FromBase64String(cipherText);
        var password = new PasswordDeriveBytes(SecterPhrase, null);
        var keyBytes = password.GetBytes(Keysize / 8);
        var rijndaelManaged = new RijndaelManaged { Mode = CipherMode.CBC };
        var decryptor = rijndaelManaged.CreateDecryptor(keyBytes, initVectorBytes);
        var memoryStream = new MemoryStream(cipherTextBytes);
        var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
        // Plaintext is never longer than its ciphertext, so this buffer fits, such as 16 cipher
        // bytes for a 5-byte message.
        var plainTextBytes = new byte[cipherTextBytes.Length];
        var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
        memoryStream.Close();
        cryptoStream.Close();
        // Decoding stops at decryptedByteCount, which drops the unused tail of the buffer.
        return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
    }
}
