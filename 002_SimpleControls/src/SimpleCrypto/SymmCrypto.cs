#region Summary
/* 
    A wrapper class for the .NET Framework Cryptography library. 
    
	Included encryption/hashing algorithms:
	
	    MD5 
		TripleDES 
		DES 
		RC2 
		Rijndael (AES)
*/
#endregion
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SimpleControls.SimpleCrypto
{
    /// <summary>
    /// Encrypts and decrypts text and byte arrays with one symmetric algorithm, which is Rijndael
    /// unless a SymmProvs value or a provider object passed to the constructor picks another, and
    /// also computes MD5 hashes. Every Encrypt and Decrypt call turns the public Key and Vector
    /// strings into legal key and IV bytes and writes them into the shared cryptoService. So Key
    /// and Vector can change between calls, but a decryption must use the same values as its
    /// encryption. Ciphertext travels as Base64 text, and the byte-array overloads wrap the string
    /// ones. The static generators return random key material without needing an instance.
    /// </summary>
    public class SymmCrypto
    {

        public enum SymmProvs
        {
            Rijndael,
            RC2,
            TripleDES,
            DES
        }

        /// <summary>
        /// Shared by all calls on this instance; Encrypt and Decrypt overwrite its Key and IV each
        /// time, so concurrent calls on one instance write to the same fields.
        /// </summary>
        private SymmetricAlgorithm cryptoService;
        public string Key;
        public string Vector;

        #region Constructors
        public SymmCrypto()
        {
            cryptoService = new RijndaelManaged();
        }
        public SymmCrypto(string TheKey, string TheVector)
        {
            cryptoService = new RijndaelManaged();
            Key = TheKey;
            Vector = TheVector;
        }
        /// <summary>
        /// A SymmProvs value outside the four cases matches no branch and leaves cryptoService
        /// null.
        /// </summary>
        public SymmCrypto(SymmProvs NetSelected)
        {
            switch (NetSelected)
            {
                case SymmProvs.DES:
                    cryptoService = new DESCryptoServiceProvider();
                    break;
                case SymmProvs.RC2:
                    cryptoService = new RC2CryptoServiceProvider();
                    break;
                case SymmProvs.Rijndael:
                    cryptoService = new RijndaelManaged();
                    break;
                case SymmProvs.TripleDES:
                    cryptoService = new TripleDESCryptoServiceProvider();
                    break;
            }
        }
        public SymmCrypto(SymmProvs NetSelected, string TheKey, string TheVector)
        {
            switch (NetSelected)
            {
                case SymmProvs.DES:
                    cryptoService = new DESCryptoServiceProvider();
                    break;
                case SymmProvs.RC2:
                    cryptoService = new RC2CryptoServiceProvider();
                    break;
                case SymmProvs.Rijndael:
                    cryptoService = new RijndaelManaged();
                    break;
                case SymmProvs.TripleDES:
                    cryptoService = new TripleDESCryptoServiceProvider();
                    break;
            }

            Key = TheKey;
            Vector = TheVector;
        }
        /// <summary>
        /// The caller's algorithm object is used as is; its LegalKeySizes and IV length then drive
        /// GetLegalKey and GetLegalIV.
        /// </summary>
        public SymmCrypto(SymmetricAlgorithm ServiceProvider)
        {
            cryptoService = ServiceProvider;
        }
        #endregion



        #region "Support Codes"

        /// <summary>
        /// Starts at the minimum of the first LegalKeySizes entry and steps up until the key's
        /// characters fit, then truncates or space-pads the string to that many bytes. For Rijndael
        /// (128 to 256 bits in 64-bit steps), a 20-character key is 160 bits, so 128 grows to 192
        /// and the key is padded to 24 characters. A 40-character key stops at the 256 maximum and
        /// is cut to its first 32 characters.
        /// </summary>
        private byte[] GetLegalKey(string Key)
        {
            if (cryptoService.LegalKeySizes.Length > 0)
            {
                int KeySize = cryptoService.LegalKeySizes[0].MinSize;
                // Stops growing when the key fits, when the step is zero (a single legal size), or
                // when the maximum is reached.
                while (Key.Length * 8 > KeySize && (cryptoService.LegalKeySizes[0].SkipSize > 0 && KeySize < cryptoService.LegalKeySizes[0].MaxSize))
                {
                    KeySize += cryptoService.LegalKeySizes[0].SkipSize;                    
                }
                if (Key.Length > KeySize / 8)
                {
                    // ASCII encoding gives one byte per character, and any non-ASCII character
                    // becomes '?'. So the byte count always equals KeySize / 8.
                    return Encoding.ASCII.GetBytes(Key.Substring(0, KeySize / 8));
                }
                else
                {
                    return Encoding.ASCII.GetBytes(Key.PadRight(KeySize / 8, ' '));
                }
            }
            else
            {
                // With no legal size entry at all, the key's ASCII bytes are used unchanged.
                return Encoding.ASCII.GetBytes(Key);
            }
        }
        /// <summary>
        /// ivLength is the algorithm's current IV length in bytes. A null Vector is treated as
        /// empty, which gives an IV of all spaces.
        /// </summary>
        private byte[] GetLegalIV(string Vector, int ivLength)
        {
            if (Vector == null)
                Vector = "";
            if (Vector.Length > ivLength)
            {
                return System.Text.Encoding.ASCII.GetBytes(Vector.Substring(0, ivLength));
            }
            else
            {
                return System.Text.Encoding.ASCII.GetBytes(Vector.PadRight(ivLength));
            }
        }

        #endregion

        #region "Encrypt"

        /// <summary>
        /// The source is Base64-encoded first, so arbitrary bytes survive the UTF-8 text path of
        /// Encrypt(string). The result is the ASCII bytes of the Base64 ciphertext, not raw
        /// ciphertext. Null or empty input or key returns null.
        /// </summary>
        public byte[] Encrypt(byte[] Source)
        {
            if (Source != null && Key != null && Source.Length != 0 && Key.Length != 0)
            {
                string TempStr = Encrypt(Convert.ToBase64String(Source));
                return Encoding.ASCII.GetBytes(TempStr);
            }
            else
            {
                return null;
            }
        }

        public string Encrypt(string Source)
        {
            if (Source != null && Key != null && Source.Length != 0 && Key.Length != 0)
            {
                byte[] TextBuffer = Encoding.UTF8.GetBytes(Source);
                MemoryStream buff = new MemoryStream();
                // Key and IV are rebuilt from the current Key and Vector fields on every call.
                cryptoService.Key = GetLegalKey(Key);
                cryptoService.IV = GetLegalIV(Vector, cryptoService.IV.Length);
                using (CryptoStream StreamClass = new CryptoStream(buff, cryptoService.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    StreamClass.Write(TextBuffer, 0, TextBuffer.Length);
                    // Writes the final padded block before the buffer is read; without this the
                    // last block would be missing from the output.
                    StreamClass.FlushFinalBlock();
                    // GetBuffer can return more bytes than were written, so only buff.Length bytes
                    // are encoded.
                    return Convert.ToBase64String(buff.GetBuffer(), 0, (int)(buff.Length));
                }
            }
            else
            {
                return "";
            }
        }
        #endregion
        #region "Hash"

        /// <summary>
        /// Decrypts first, then MD5-hashes the UTF-8 bytes of the plaintext. The 16 hash bytes
        /// become 24 Base64 characters.
        /// </summary>
        public string DecryptToHashBase64(string Source)
        {
            MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
            return Convert.ToBase64String(hash.ComputeHash(Encoding.UTF8.GetBytes(Decrypt(Source))));
        }
        public string DecryptToHash(string Source)
        {
            MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
            // ISO-8859-1 maps each byte to exactly one character, so the 16 hash bytes become a
            // 16-character string.
            return Encoding.GetEncoding("iso-8859-1").GetString(hash.ComputeHash(Encoding.UTF8.GetBytes(Decrypt(Source))));
        }

        public string Hash(string Source)
        {
            MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
            return Encoding.GetEncoding("iso-8859-1").GetString(hash.ComputeHash(Encoding.UTF8.GetBytes(Source)));
        }

        public string HashBase64(string Source)
        {
            MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();
            return Convert.ToBase64String(hash.ComputeHash(Encoding.UTF8.GetBytes(Source)));
        }
        #endregion
        #region "Decrypt"

        public byte[] Decrypt(byte[] Source)
        {
            if (Source != null && Key != null && Source.Length != 0 && Key.Length != 0)
            {
                // Expects the ASCII Base64 bytes that Encrypt(byte[]) produces. The decrypted text
                // is itself Base64 and is decoded back to the original bytes.
                string TempStr = Decrypt(Encoding.ASCII.GetString(Source));
                return Convert.FromBase64String(TempStr);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Reverses Encrypt(string): it decodes the Base64, derives the key and IV the same way,
        /// and reads the plaintext through a StreamReader. Malformed Base64 throws FormatException.
        /// A Key or Vector different from the encrypting one gives wrong text or a
        /// CryptographicException.
        /// </summary>
        public string Decrypt(string Source)
        {
            if (Source == null || Key == null || Source.Length == 0 || Key.Length == 0)
            {
                return "";
            }

            // Basic Decryption Routine              

            byte[] TextBuffer = Convert.FromBase64String(Source);
            MemoryStream buff = new MemoryStream(TextBuffer, 0, TextBuffer.Length);
            cryptoService.Key = GetLegalKey(Key);
            cryptoService.IV = GetLegalIV(Vector, cryptoService.IV.Length); 
            CryptoStream StreamClass = new CryptoStream(buff, cryptoService.CreateDecryptor(), CryptoStreamMode.Read);
            using (StreamReader SR = new StreamReader(StreamClass))
                return SR.ReadToEnd();

        }

        #endregion

        #region "Key and Vector Generator"

        /// <summary>
        /// Produces random bytes and passes them to CryptoCommon.ByteArrayToHexString to get a
        /// string form.
        /// </summary>
        public static string GetStrongKeyInString(int bytes)
        {
            byte[] b;
            b = GetStrongKeyInBytes(bytes);
            return CryptoCommon.ByteArrayToHexString(b);
        }

        /// <summary>
        /// Fills an array of the requested length from the cryptographic random generator. Zero
        /// gives an empty array, and a negative count throws when the array is allocated.
        /// </summary>
        public static byte[] GetStrongKeyInBytes(int bytes)
        {
            byte[] b = new byte[bytes];
            RNGCryptoServiceProvider rngCSP = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rngCSP.GetBytes(b);            
            return b;
        }
        #endregion

    }
}
