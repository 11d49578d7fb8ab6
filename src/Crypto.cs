/*
 * Encrypts text and files with a hybrid scheme. Each call makes a fresh random Rijndael key and
 * IV, encrypts that key with the caller's RSA public key, and writes a header ahead of the CBC
 * ciphertext. The layout is [4-byte encrypted-key length][4-byte IV length][RSA-encrypted
 * key][IV][ciphertext], with lengths in BitConverter's machine byte order. The decrypt methods
 * read the header back, recover the key with the RSA private key, and stream the rest through a
 * decryptor. Keys are passed as RSA key XML strings, and decrypting needs the private parameters
 * in that XML.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class Crypto
{
    public Crypto()
    {
    }

    /// <summary>
    /// Takes UTF-8 text and returns the packed byte array. An empty string still yields the header
    /// plus one padding block.
    /// </summary>
    public static byte[] Encrypt(string dataToEncrypt, string publicKeyXml)
    {
        byte[] encryptedData = null;

        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
        rsaProvider.FromXmlString(publicKeyXml);

        // A 256-bit block size means 32-byte blocks and a 32-byte IV. The key and IV are generated
        // on first use, so they differ on every call.
        RijndaelManaged rjndl = new RijndaelManaged();
        rjndl.KeySize = 256;
        rjndl.BlockSize = 256;
        rjndl.Mode = CipherMode.CBC;
        ICryptoTransform transform = rjndl.CreateEncryptor();

        // Passing false selects PKCS#1 v1.5 padding. The encrypted key is as long as the RSA
        // modulus, for example 256 bytes for a 2048-bit key.
        byte[] keyEncrypted = rsaProvider.Encrypt(rjndl.Key, false);
        byte[] LenK = new byte[4];
        byte[] LenIV = new byte[4];

        int lKey = keyEncrypted.Length;
        LenK = BitConverter.GetBytes(lKey);
        int lIV = rjndl.IV.Length;
        LenIV = BitConverter.GetBytes(lIV);

        // The header goes first so a decryptor can find where the ciphertext starts: 8 + key
        // length + IV length, which is 8 + 256 + 32 = 296 for a 2048-bit key.
        using (MemoryStream stream = new MemoryStream())
        {
            stream.Write(LenK, 0, 4);
            stream.Write(LenIV, 0, 4);
            stream.Write(keyEncrypted, 0, lKey);
            stream.Write(rjndl.IV, 0, lIV);
            using (CryptoStream cStream = new CryptoStream(stream, transform, CryptoStreamMode.Write))
            {
                // By encrypting a chunk at a time, you can save memory and accommodate large files.
                int count = 0;
                int offset = 0;

                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rjndl.BlockSize / 8;
                byte[] data = new byte[blockSizeBytes];
                int bytesRead = 0;

                using (MemoryStream srcStream = new MemoryStream(Encoding.UTF8.GetBytes(dataToEncrypt)))
                {
                    do
                    {
                        // The final Read returns 0, which ends the loop; writing 0 bytes changes
                        // nothing.
                        count = srcStream.Read(data, 0, blockSizeBytes);
                        offset += count;
                        cStream.Write(data, 0, count);
                        bytesRead += blockSizeBytes;
                    }
                    while (count > 0);
                    srcStream.Close();
                }
                // Pads and emits the last block; without this step the tail of the data would be
                // missing.
                cStream.FlushFinalBlock();
                cStream.Close();
            }

            // MemoryStream.ToArray still works after closing the CryptoStream has also closed this
            // underlying stream.
            encryptedData = stream.ToArray();
            stream.Close();
        }

        return encryptedData;
    }

	/// <summary>
	/// Inverse of Encrypt, returning null for null input. A wrong key or corrupted data makes the
	/// RSA decryption or the final padding check throw a CryptographicException.
	/// </summary>
	public static string Decrypt (byte[] dataToDecrypt, string privateKeyXml)
    {
        if (dataToDecrypt == null)
        {
            return null;
        }

        string decryptedData = null;

        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
        rsaProvider.FromXmlString(privateKeyXml);

        RijndaelManaged rjndl = new RijndaelManaged();
        rjndl.KeySize = 256;
        rjndl.BlockSize = 256;
        rjndl.Mode = CipherMode.CBC;

        byte[] LenK = new byte[4];
        byte[] LenIV = new byte[4];

        using (MemoryStream stream = new MemoryStream(dataToDecrypt))
        {
            stream.Seek(0, SeekOrigin.Begin);
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(LenK, 0, 3);
            stream.Seek(4, SeekOrigin.Begin);
            stream.Read(LenIV, 0, 3);

            int lenK = BitConverter.ToInt32(LenK, 0);
            int lenIV = BitConverter.ToInt32(LenIV, 0);

            // The ciphertext starts after the two 4-byte lengths, the encrypted key and the IV.
            int startC = lenK + lenIV + 8;

            byte[] KeyEncrypted = new byte[lenK];
            byte[] IV = new byte[lenIV];

            stream.Seek(8, SeekOrigin.Begin);
            stream.Read(KeyEncrypted, 0, lenK);
            stream.Seek(8 + lenK, SeekOrigin.Begin);
            stream.Read(IV, 0, lenIV);

            // Decryption and the padding check succeed only if the recovered key and the stored IV
            // match what Encrypt used.
            byte[] KeyDecrypted = rsaProvider.Decrypt(KeyEncrypted, false);
            ICryptoTransform transform = rjndl.CreateDecryptor(KeyDecrypted, IV);

            using (MemoryStream decryptStream = new MemoryStream())
            {


                int count = 0;
                int offset = 0;

                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rjndl.BlockSize / 8;
                byte[] data = new byte[blockSizeBytes];

                stream.Seek(startC, SeekOrigin.Begin);
                using (CryptoStream cStream = new CryptoStream(decryptStream, transform, CryptoStreamMode.Write))
                {
                    do
                    {
                        count = stream.Read(data, 0, blockSizeBytes);
                        offset += count;
                        cStream.Write(data, 0, count);
                    }
                    while (count > 0);
                    // Removes the padding from the final block, so the output is exactly the
                    // original bytes.
                    cStream.FlushFinalBlock();
                    cStream.Close();
                }

                // Decoded as UTF-8 to match the encoding Encrypt used.
                decryptedData = Encoding.UTF8.GetString(decryptStream.ToArray());
                decryptStream.Close();
            }
            stream.Close();
        }

        return decryptedData;
    }

    /// <summary>
    /// Same format as Encrypt, but streams from one file into another. FileMode.Create overwrites
    /// an existing outFile, and outFile already holds the header by the time srcFile is opened, so
    /// a missing source throws and leaves a partial file.
    /// </summary>
    public static void EncryptFile(string srcFile, string outFile, string publicKeyXml)
    {

        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
        rsaProvider.FromXmlString(publicKeyXml);


        RijndaelManaged rjndl = new RijndaelManaged();
        rjndl.KeySize = 256;
        rjndl.BlockSize = 256;
        rjndl.Mode = CipherMode.CBC;
        ICryptoTransform transform = rjndl.CreateEncryptor();

        byte[] keyEncrypted = rsaProvider.Encrypt(rjndl.Key, false);

        byte[] LenK = new byte[4];
        byte[] LenIV = new byte[4];

        int lKey = keyEncrypted.Length;
        LenK = BitConverter.GetBytes(lKey);
        int lIV = rjndl.IV.Length;
        LenIV = BitConverter.GetBytes(lIV);

        using (FileStream outStream = new FileStream(outFile, FileMode.Create))
        {

            outStream.Write(LenK, 0, 4);
            outStream.Write(LenIV, 0, 4);
            outStream.Write(keyEncrypted, 0, lKey);
            outStream.Write(rjndl.IV, 0, lIV);

            using (CryptoStream cStream = new CryptoStream(outStream, transform, CryptoStreamMode.Write))
            {

                int count = 0;
                int offset = 0;

                int blockSizeBytes = rjndl.BlockSize / 8;
                byte[] data = new byte[blockSizeBytes];
                int bytesRead = 0;

                using (FileStream srcStream = new FileStream(srcFile, FileMode.Open))
                {
                    do
                    {
                        count = srcStream.Read(data, 0, blockSizeBytes);
                        offset += count;
                        cStream.Write(data, 0, count);
                        bytesRead += blockSizeBytes;
                    }
                    while (count > 0);
                    srcStream.Close();
                }
                cStream.FlushFinalBlock();
                cStream.Close();
            }
            outStream.Close();
        }
    }

    /// <summary>
    /// Reverses EncryptFile into outFile. Because outFile is created before decrypting, a wrong key
    /// or bad padding leaves it partly written.
    /// </summary>
    public static void DecryptFile(string srcFile, string outFile, string privateKeyXml)
    {

        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
        rsaProvider.FromXmlString(privateKeyXml);

        RijndaelManaged rjndl = new RijndaelManaged();
        rjndl.KeySize = 256;
        rjndl.BlockSize = 256;
        rjndl.Mode = CipherMode.CBC;

        byte[] LenK = new byte[4];
        byte[] LenIV = new byte[4];

        using (FileStream inFs = new FileStream(srcFile, FileMode.Open))
        {
            inFs.Seek(0, SeekOrigin.Begin);
            inFs.Seek(0, SeekOrigin.Begin);
            inFs.Read(LenK, 0, 3);
            inFs.Seek(4, SeekOrigin.Begin);
            inFs.Read(LenIV, 0, 3);

            int lenK = BitConverter.ToInt32(LenK, 0);
            int lenIV = BitConverter.ToInt32(LenIV, 0);

            int startC = lenK + lenIV + 8;

            byte[] KeyEncrypted = new byte[lenK];
            byte[] IV = new byte[lenIV];

            inFs.Seek(8, SeekOrigin.Begin);
            inFs.Read(KeyEncrypted, 0, lenK);
            inFs.Seek(8 + lenK, SeekOrigin.Begin);
            inFs.Read(IV, 0, lenIV);

            byte[] KeyDecrypted = rsaProvider.Decrypt(KeyEncrypted, false);
            ICryptoTransform transform = rjndl.CreateDecryptor(KeyDecrypted, IV);

            using (FileStream outFs = new FileStream(outFile, FileMode.Create))
            {

                int count = 0;
                int offset = 0;

                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rjndl.BlockSize / 8;
                byte[] data = new byte[blockSizeBytes];

                // Skips past the header to the first ciphertext byte.
                inFs.Seek(startC, SeekOrigin.Begin);
                using (CryptoStream outStreamDecrypted = new CryptoStream(outFs, transform, CryptoStreamMode.Write))
                {
                    do
                    {
                        count = inFs.Read(data, 0, blockSizeBytes);
                        offset += count;
                        outStreamDecrypted.Write(data, 0, count);
                    }
                    while (count > 0);
                    outStreamDecrypted.FlushFinalBlock();
                    outStreamDecrypted.Close();
                }
                outFs.Close();
            }
            inFs.Close();
        }
    }

    /// <summary>
    /// Same as DecryptFile but returns UTF-8 text. It opens with FileShare.ReadWrite, so the open
    /// does not fail when another handle has the file open for reading or writing.
    /// </summary>
    public static string DecryptFile(string srcFile, string privateKeyXml)
    {

        string decryptedData = null;

        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
        rsaProvider.FromXmlString(privateKeyXml);

        RijndaelManaged rjndl = new RijndaelManaged();
        rjndl.KeySize = 256;
        rjndl.BlockSize = 256;
        rjndl.Mode = CipherMode.CBC;

        byte[] LenK = new byte[4];
        byte[] LenIV = new byte[4];

        using (FileStream inFs = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            inFs.Seek(0, SeekOrigin.Begin);
            inFs.Seek(0, SeekOrigin.Begin);
            inFs.Read(LenK, 0, 3);
            inFs.Seek(4, SeekOrigin.Begin);
            inFs.Read(LenIV, 0, 3);

            int lenK = BitConverter.ToInt32(LenK, 0);
            int lenIV = BitConverter.ToInt32(LenIV, 0);

            int startC = lenK + lenIV + 8;

            byte[] KeyEncrypted = new byte[lenK];
            byte[] IV = new byte[lenIV];

            inFs.Seek(8, SeekOrigin.Begin);
            inFs.Read(KeyEncrypted, 0, lenK);
            inFs.Seek(8 + lenK, SeekOrigin.Begin);
            inFs.Read(IV, 0, lenIV);

            byte[] KeyDecrypted = rsaProvider.Decrypt(KeyEncrypted, false);
            ICryptoTransform transform = rjndl.CreateDecryptor(KeyDecrypted, IV);

            using (MemoryStream decryptStream = new MemoryStream())
            {

                int count = 0;
                int offset = 0;

                // blockSizeBytes can be any arbitrary size.
                int blockSizeBytes = rjndl.BlockSize / 8;
                byte[] data = new byte[blockSizeBytes];

                inFs.Seek(startC, SeekOrigin.Begin);
                using (CryptoStream cStream = new CryptoStream(decryptStream, transform, CryptoStreamMode.Write))
                {
                    do
                    {
                        count = inFs.Read(data, 0, blockSizeBytes);
                        offset += count;
                        cStream.Write(data, 0, count);
                    }
                    while (count > 0);
                    cStream.FlushFinalBlock();
                    cStream.Close();
                }

                decryptedData = Encoding.UTF8.GetString(decryptStream.ToArray());
                decryptStream.Close();
            }
            inFs.Close();
        }

        return decryptedData;
    }
}
