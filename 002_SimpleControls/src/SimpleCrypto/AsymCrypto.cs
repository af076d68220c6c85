/*
 * Holds one .NET asymmetric algorithm instance, RSA or DSA, chosen at construction or passed in,
 * and forwards key import/export, clearing and key size to it. The sign and verify methods test
 * the instance's runtime type and cast it to the RSA or DSA provider class. An instance of any
 * other class makes signing return null and verification return false. Overloads without a hash
 * name use DEFAULT_HASH_ALGORITHM.
 */
using System.Security.Cryptography;

namespace SimpleControls.SimpleCrypto
{
	public class AsymCrypto
	{
		public enum AsymProvs { DSA = 0, RSA = 1 }	// Assymetric Cryptographic service providers
        /// <summary>
        /// The parameterless constructor picks RSA, the same as passing AsymProvs.RSA.
        /// </summary>
        public AsymCrypto()
        {
           cryptoService = new System.Security.Cryptography.RSACryptoServiceProvider();
        }
        public AsymCrypto(AsymProvs NetSelected)
		{
            // Only the two named values are handled; an enum value cast from any other number
            // matches no case and leaves cryptoService null.
            switch (NetSelected)
            {
                case AsymProvs.DSA:
                    cryptoService = new DSACryptoServiceProvider();
                    break;
                case AsymProvs.RSA:
                    cryptoService = new RSACryptoServiceProvider();
                    break;
            }
        }

        /// <summary>
        /// Any AsymmetricAlgorithm is accepted, but the signing methods below only act on
        /// RSACryptoServiceProvider and DSACryptoServiceProvider instances.
        /// </summary>
        public AsymCrypto(System.Security.Cryptography.AsymmetricAlgorithm ServiceProvider)
		{
            cryptoService = ServiceProvider;
        }

		#region Assymetric methods and properties

        public void FromXmlString(string xmlString)
        {
            this.cryptoService.FromXmlString(xmlString);
        }
        public string ToXmlString(bool includePrivateParameters)
        {
            return this.cryptoService.ToXmlString(includePrivateParameters);
        }
        public void Clear()
        {
            this.cryptoService.Clear();
        }
		public int KeySize
		{
			get { return this.cryptoService.KeySize; }
            set { this.cryptoService.KeySize = value; }
		}
		public KeySizes[] LegalKeySizes
		{
			get { return this.cryptoService.LegalKeySizes; }
        }
        #endregion

        #region Signature and verification methods
        public byte[] SignData(byte[] data)
        {
            return SignData(data, DEFAULT_HASH_ALGORITHM);
        }
        /// <summary>
        /// halg goes to RSACryptoServiceProvider.SignData, which accepts a hash name, a
        /// HashAlgorithm or a Type; the DSA branch ignores halg and signs with the provider's own
        /// hash.
        /// </summary>
        public byte[] SignData(byte[] data, object halg)
        {
            if (this.cryptoService is RSACryptoServiceProvider)
            {
                RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)this.cryptoService;
                return rsaProvider.SignData(data, halg);
            }
            if (this.cryptoService is DSACryptoServiceProvider)
            {
                DSACryptoServiceProvider dsaProvider = (DSACryptoServiceProvider)this.cryptoService;
                return dsaProvider.SignData(data);
            }
            return null;
        }
        public bool VerifyData(byte[] data, byte[] signature)
        {
            return VerifyData(data, DEFAULT_HASH_ALGORITHM, signature);
        }
        /// <summary>
        /// The halg given here must be the one SignData used; as in SignData, the DSA branch
        /// ignores it.
        /// </summary>
        public bool VerifyData(byte[] data, object halg, byte[] signature)
        {
            if (this.cryptoService is RSACryptoServiceProvider)
            {
                RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)this.cryptoService;
                return rsaProvider.VerifyData(data, halg, signature);
            }
            if (this.cryptoService is DSACryptoServiceProvider)
            {
                DSACryptoServiceProvider dsaProvider = (DSACryptoServiceProvider)this.cryptoService;
                return dsaProvider.VerifyData(data, signature);
            }
            return false;
        }
        public byte[] SignHash(byte[] data)
        {
            return SignHash(data, DEFAULT_HASH_ALGORITHM);
        }
        /// <summary>
        /// Unlike SignData, data must already be a hash value; halg is a name such as "SHA1" that
        /// CryptoConfig.MapNameToOID turns into the OID both providers take, and it must name the
        /// algorithm that produced the hash.
        /// </summary>
        public byte[] SignHash(byte[] data, string halg)
        {
            if (this.cryptoService is RSACryptoServiceProvider)
            {
                RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)this.cryptoService;
                return rsaProvider.SignHash(data, CryptoConfig.MapNameToOID(halg));
            }
            if (this.cryptoService is DSACryptoServiceProvider)
            {
                DSACryptoServiceProvider dsaProvider = (DSACryptoServiceProvider)this.cryptoService;
                return dsaProvider.SignHash(data, CryptoConfig.MapNameToOID(halg));
            }
            return null;
        }
        public bool VerifyHash(byte[] data, byte[] signature)
        {
            return VerifyHash(data, DEFAULT_HASH_ALGORITHM, signature);
        }
        /// <summary>
        /// data is the hash, not the original bytes; halg maps to an OID the same way as in
        /// SignHash.
        /// </summary>
        public bool VerifyHash(byte[] data, string halg, byte[] signature)
        {
            if (this.cryptoService is RSACryptoServiceProvider)
            {
                RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)this.cryptoService;
                return rsaProvider.VerifyHash(data, CryptoConfig.MapNameToOID(halg), signature);
            }
            if (this.cryptoService is DSACryptoServiceProvider)
            {
                DSACryptoServiceProvider dsaProvider = (DSACryptoServiceProvider)this.cryptoService;
                return dsaProvider.VerifyHash(data, CryptoConfig.MapNameToOID(halg), signature);
            }
            return false;
        }
        #endregion

        private const string DEFAULT_HASH_ALGORITHM = "SHA1";
        /// <summary>
        /// Set by a constructor and never replaced; every member forwards to it.
        /// </summary>
        private System.Security.Cryptography.AsymmetricAlgorithm cryptoService;
    }
}
