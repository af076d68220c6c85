/*
 * Tests FileCrypto with its tag, and SimplePassword. Files and streams are encrypted with a
 * password and an optional header, then decrypted back. GetTag reads and checks the tag of
 * encrypted data, refusing foreign data and an unknown version. A failed decryption must leave no
 * output file, and generated passwords must stay within their length range and alphabet.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using SimpleControls.SimpleFileCrypto;
using Xunit;

namespace SimpleControls.Tests
{
    public class FileCryptoTests : IDisposable
    {
        readonly TempFolder _temp = new TempFolder();

        public void Dispose() { _temp.Dispose(); }

        [Fact]
        public void FileIsEncryptedWithHeaderAndDecrypted()
        {
            string plain = _temp.File("plain.txt");
            string secret = _temp.File("plain.sfc");
            string back = _temp.File("back.txt");
            File.WriteAllText(plain, "the contents of a file");
            var header = new Hashtable { { "author", "me" } };

            FileCrypto.Encrypt("my password", plain, header, secret);

            // The encrypted file must not show the plain text.
            Assert.DoesNotContain("the contents", File.ReadAllText(secret));
            FileCryptoTag tag = FileCrypto.GetTag(secret);
            // The tag written by Encrypt is version 1 with a 128-byte key.
            Assert.Equal(1, tag.Version);
            Assert.Equal(128, tag.Key.Length);
            // The header can be read without the password; Decrypt also returns it through its out
            // parameter.
            Assert.Equal("me", ((Hashtable)FileCrypto.GetHeader(secret))["author"]);

            object readHeader;
            FileCrypto.Decrypt("my password", secret, out readHeader, back);
            Assert.Equal("the contents of a file", File.ReadAllText(back));
            Assert.Equal("me", ((Hashtable)readHeader)["author"]);
        }

        [Fact]
        public void StreamsWithoutHeaderRoundTrip()
        {
            var source = new MemoryStream(Encoding.UTF8.GetBytes("stream data"));
            var encrypted = new MemoryStream();
            // A null header is allowed and comes back from Decrypt as null.
            FileCrypto.Encrypt("k", source, null, encrypted);

            var decrypted = new MemoryStream();
            object header;
            FileCrypto.Decrypt("k", encrypted, out header, decrypted);
            Assert.Null(header);
            Assert.Equal("stream data", Encoding.UTF8.GetString(decrypted.ToArray()));

            // A source stream is encrypted from where it stands.
            source.Position = 7;
            encrypted = new MemoryStream();
            // In "stream data" position 7 is the d, so only the bytes 7 to 10, "data", are
            // encrypted.
            FileCrypto.Encrypt("k", source, null, encrypted);
            decrypted = new MemoryStream();
            FileCrypto.Decrypt("k", encrypted, out header, decrypted);
            Assert.Equal("data", Encoding.UTF8.GetString(decrypted.ToArray()));
        }

        [Fact]
        public void WrongPasswordLeavesNoOutputFile()
        {
            string plain = _temp.File("p.txt");
            string secret = _temp.File("p.sfc");
            string back = _temp.File("p.out");
            File.WriteAllText(plain, "data");
            FileCrypto.Encrypt("right", plain, null, secret);

            object header;
            // A wrong password makes Decrypt throw; any exception type counts.
            Assert.ThrowsAny<Exception>(() => FileCrypto.Decrypt("wrong", secret, out header, back));
            // The failed decryption must leave no partial output file behind.
            Assert.False(File.Exists(back));
        }

        [Fact]
        public void ForeignFileAndShortKeysAreRefused()
        {
            string other = _temp.File("other.bin");
            File.WriteAllText(other, "not an encrypted file at all");
            // Data that doesn't carry the tag is refused with InvalidFileTagException.
            Assert.Throws<FileCryptoTag.InvalidFileTagException>(() => FileCrypto.GetTag(other));
            // A key length of 127 is refused when set, while 128 and 200 are accepted.
            Assert.Throws<FileCryptoTag.InvalidKeyLengthException>(() => new FileCryptoTag().KeyLength = 127);

            var tag = new FileCryptoTag { KeyLength = 200 };
            Assert.Equal(200, tag.Key.Length);
            var stream = new MemoryStream();
            tag.Version = 2;
            // Write puts exactly Length bytes into the stream.
            tag.Write(stream);
            Assert.Equal(tag.Length, stream.Length);
            // A tag of version 2 is refused with NotCompatibleVersionException.
            Assert.Throws<FileCrypto.NotCompatibleVersionException>(() => FileCrypto.GetTag(stream));
        }

        [Fact]
        public void PasswordLengthLiesBetweenMinimumAndMaximum()
        {
            var password = new SimplePassword { Minimum = 5, Maximum = 7 };
            // The length is Minimum plus a random number below Maximum − Minimum + 1, here 5 +
            // 0..2, so fifty tries should show any length outside 5 to 7 or any other character.
            for (int i = 0; i < 50; i++)
            {
                string p = password.Generate();
                Assert.InRange(p.Length, 5, 7);
                Assert.Matches("^[A-Za-z0-9]+$", p);
            }
            // Two pairs of passwords differing shows the output changes between calls; equal pairs
            // are possible but very unlikely.
            Assert.NotEqual(password.Generate() + password.Generate(), password.Generate() + password.Generate());
        }
    }
}
