/*
 * Checks the SimpleCrypto types through round trips and known results. SymmCrypto must encrypt and
 * decrypt strings and bytes with each symmetric provider, fail on a wrong key, give empty results
 * for empty input, hash with MD5 and make hex keys. AsymCrypto must sign and verify with RSA and
 * DSA, also through an exported public key.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SimpleControls.SimpleCrypto;
using Xunit;

namespace SimpleControls.Tests
{
    public class CryptoTests
    {
        [Theory]
        [InlineData(SymmCrypto.SymmProvs.Rijndael)]
        [InlineData(SymmCrypto.SymmProvs.RC2)]
        [InlineData(SymmCrypto.SymmProvs.TripleDES)]
        [InlineData(SymmCrypto.SymmProvs.DES)]
        public void StringsRoundTripWithEveryProvider(SymmCrypto.SymmProvs provider)
        {
            // The key and vector don't match any provider's sizes; the round trip passing for each
            // of the four providers shows they are accepted as given.
            var crypto = new SymmCrypto(provider, "a rather long key that gets cut", "vector");
            string secret = crypto.Encrypt("Hello, SimpleControls");
            Assert.NotEqual("Hello, SimpleControls", secret);
            Assert.Equal("Hello, SimpleControls", crypto.Decrypt(secret));
            // Characters beyond ASCII must come back unchanged, so the text encoding used inside
            // keeps them.
            Assert.Equal("Zürich ½ €", crypto.Decrypt(crypto.Encrypt("Zürich ½ €")));
        }

        [Fact]
        public void BytesRoundTrip()
        {
            var crypto = new SymmCrypto("mykey123", "vector12");
            byte[] data = { 1, 2, 3, 250 };
            Assert.Equal(data, crypto.Decrypt(crypto.Encrypt(data)));
        }

        [Fact]
        public void WrongKeyDoesNotDecrypt()
        {
            string secret = new SymmCrypto("right key", "iv").Encrypt("plain text here");
            var wrong = new SymmCrypto("wrong key", "iv");
            // Decrypting with another key must throw a CryptographicException or a type derived
            // from it rather than return wrong text.
            Assert.ThrowsAny<CryptographicException>(() => wrong.Decrypt(secret));
        }

        [Fact]
        public void EmptyKeyOrSourceGivesEmptyResult()
        {
            // With no key, both directions give an empty string instead of throwing; with a key,
            // an empty byte array gives null.
            var noKey = new SymmCrypto();
            Assert.Equal("", noKey.Encrypt("text"));
            Assert.Equal("", noKey.Decrypt("text"));
            Assert.Null(new SymmCrypto("key", "iv").Encrypt(new byte[0]));
        }

        [Fact]
        public void Md5HashesAndStrongKeys()
        {
            var crypto = new SymmCrypto("key", "iv");
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", crypto.HashBase64("abc"));
            // DecryptToHashBase64 decrypts first and then hashes, so it must give the same Base64
            // digest as hashing the plain text.
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", crypto.DecryptToHashBase64(crypto.Encrypt("abc")));
            Assert.Equal(16, crypto.Hash("abc").Length);
            // Every digest byte, also those above 127, stands in the hash string.
            Assert.Equal(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes("abc")), crypto.Hash("abc").Select(c => (byte)c).ToArray());

            // 16 random bytes become 32 upper-case hex digits, and decoding those digits gives 16
            // bytes back.
            string key = SymmCrypto.GetStrongKeyInString(16);
            Assert.Matches("^[0-9A-F]{32}$", key);
            Assert.Equal(16, CryptoCommon.HexStringToByteArray(key).Length);
            Assert.Equal("0AFF", CryptoCommon.ByteArrayToHexString(new byte[] { 0x0A, 0xFF }));
            // An empty hex string decodes to null, not to an empty array.
            Assert.Null(CryptoCommon.HexStringToByteArray(""));
        }

        [Fact]
        public void RsaSignsAndVerifiesWithAnExportedPublicKey()
        {
            var signer = new AsymCrypto(AsymCrypto.AsymProvs.RSA);
            byte[] data = Encoding.UTF8.GetBytes("signed text");
            byte[] signature = signer.SignData(data);

            var verifier = new AsymCrypto(AsymCrypto.AsymProvs.RSA);
            // ToXmlString(false) exports only the public key, which is enough to verify but not to
            // sign.
            verifier.FromXmlString(signer.ToXmlString(false));
            Assert.True(verifier.VerifyData(data, signature));
            Assert.False(verifier.VerifyData(Encoding.UTF8.GetBytes("other text"), signature));

            byte[] hash = SHA1.Create().ComputeHash(data);
            Assert.True(verifier.VerifyHash(hash, signer.SignHash(hash)));
            // Signing and verifying must name the same hash algorithm; here both use SHA256.
            Assert.True(verifier.VerifyData(data, "SHA256", signer.SignData(data, "SHA256")));
        }

        [Fact]
        public void DsaSignsAndVerifiesData()
        {
            var signer = new AsymCrypto(AsymCrypto.AsymProvs.DSA);
            byte[] data = Encoding.UTF8.GetBytes("signed text");
            byte[] signature = signer.SignData(data);
            Assert.True(signer.VerifyData(data, signature));
            // Flipping the lowest bit of one signature byte must make verification fail.
            signature[0] ^= 1;
            Assert.False(signer.VerifyData(data, signature));
        }
    }
}
