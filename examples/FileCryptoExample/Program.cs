// Example: encrypts a file with a password and a header, reads the header back, and decrypts it.
using System;
using System.Collections;
using System.IO;
using SimpleControls.SimpleFileCrypto;

namespace FileCryptoExample
{
    public static class Program
    {
        public static void Main()
        {
            // CreateDirectory leaves an existing folder as it is, so the example can be run again.
            string folder = Path.Combine(Path.GetTempPath(), "filecrypto-example");
            Directory.CreateDirectory(folder);
            string plain = Path.Combine(folder, "letter.txt");
            string secret = Path.Combine(folder, "letter.sfc");
            string back = Path.Combine(folder, "letter.back.txt");
            File.WriteAllText(plain, "Meet me at noon.");

            // The header is kept with the encrypted data and GetHeader reads it back without the
            // password, as the output line below shows.
            Hashtable header = new Hashtable();
            header["author"] = Environment.UserName;
            FileCrypto.Encrypt("my password", plain, header, secret);
            Console.WriteLine("Encrypted {0} to {1} ({2} bytes, version {3})",
                plain, secret, new FileInfo(secret).Length, FileCrypto.GetTag(secret).Version);
            Console.WriteLine("Header author: {0}", ((Hashtable)FileCrypto.GetHeader(secret))["author"]);

            object readHeader;
            // Decrypt needs the same password as Encrypt; the header it reads comes back through
            // readHeader, which this example leaves unused.
            FileCrypto.Decrypt("my password", secret, out readHeader, back);
            Console.WriteLine("Decrypted: {0}", File.ReadAllText(back));
        }
    }
}
