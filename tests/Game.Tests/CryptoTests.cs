/*
 * Encrypts a short text with a fresh 2048-bit RSA public key and decrypts it with the matching
 * private key, does the same for a file both into a new file and into a returned string, and then
 * expects decryption with a different private key to throw.
 */
using System.IO;
using System.Security.Cryptography;
using Xunit;

public class CryptoTests
{
    [Fact]
    public void TextAndFileRoundTripWithFreshKeyAndWrongKeyFails()
    {
        var rsa = new RSACryptoServiceProvider(2048);
        string pub = rsa.ToXmlString(false), priv = rsa.ToXmlString(true);
        byte[] packed = Crypto.Encrypt("level 7 — ninja ✓", pub);
        // The expression is 296 exactly when the packed length is 296 plus a whole number of
        // 32-byte blocks, e.g. 360 gives 360 − 32 × 2 = 296; 256 bytes is the size of one 2048-bit
        // RSA block.
        Assert.Equal(8 + 256 + 32, packed.Length - 32 * ((packed.Length - 296) / 32));
        Assert.Equal("level 7 — ninja ✓", Crypto.Decrypt(packed, priv));

        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        string src = Path.Combine(dir, "a.txt"), enc = Path.Combine(dir, "a.enc"), dec = Path.Combine(dir, "a.out");
        File.WriteAllText(src, new string('x', 1000) + "end");
        Crypto.EncryptFile(src, enc, pub);
        Crypto.DecryptFile(enc, dec, priv);
        Assert.Equal(File.ReadAllText(src), File.ReadAllText(dec));
        Assert.Equal(File.ReadAllText(src), Crypto.DecryptFile(enc, priv));

        string otherPriv = new RSACryptoServiceProvider(2048).ToXmlString(true);
        // Mono raises CryptographicException or, when the wrong key yields a key of another length, another exception.
        Assert.ThrowsAny<System.Exception>(() => Crypto.Decrypt(packed, otherPriv));
        // Deletes the temporary folder only when every assert above has passed.
        Directory.Delete(dir, true);
    }
}
