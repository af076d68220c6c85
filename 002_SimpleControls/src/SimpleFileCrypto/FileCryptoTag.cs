using System;
using System.Text;
using System.IO;

namespace SimpleControls.SimpleFileCrypto
{
    /// <summary>
    /// Układ nagłówka pliku zabezpieczonego.
    /// Nagłówek tworzony jest poprzez strukturę opisaną w klasie FileCryptoTag:
    /// - 3 bajty do oznaczenia, iż plik jest zabezpieczony za pomocą klasy SimpleFileCrypto. Dzięki temu klasa ta jest w stanie ustalić, czy otrzymany plik do odszyfrowania jest prawidłowy,
    /// - 4 bajty zawierające numer wersji pliku - jest on wykorzystywany do ew. rozwoju struktury pliku, przy zachowaniu kompatybilności wstecz,
    /// - 4 bajty zawierające długość nagłówka wraz z kluczem i opcjami (wymagane),
    /// - 4 bajty zawierające długość przekazanych treści (wymagane),
    /// - 4 bajty zawierające długość klucza użytego do zabezpieczenia danych.
    /// - bajty wypełnione kluczem o zapisanej długości. Klucz zostaje wygenerowany losowo. Długość klucza musi być nie mniejsza niż 128 znaków.
    /// 
    /// *UWAGA!*
    /// Klucze o długości poniżej 128 znaków mogą stanowić słabe zabezpieczenie.
    /// </summary>
    public class FileCryptoTag
    {
        #region Wyjątki
        /// <summary>
		/// Sygnalizowanie zbyt krótkiej długości klucza.
		/// </summary>
		public class InvalidKeyLengthException : ApplicationException
		{
            private const string msg = "Invalid key length";
            public InvalidKeyLengthException() : base(msg) { }
		}

        /// <summary>
        /// Sygnalizowanie nieprawidłowej sygnatury pliku.
        /// </summary>
        public class InvalidFileTagException : ApplicationException
        {
            private const string msg = "Invalid file tag";
            public InvalidFileTagException() : base(msg) { }
            public InvalidFileTagException(string tag) :
                base(string.Format("{0}: {1}", msg, tag)) { }
        }
        #endregion

        #region Stałe
        //znacznik - 3 bajty - wykorzystywane do ustalenia, czy plik jest tak naprawdę zabezpieczony za pomocą SimpleFileCrypto
        private const string _fileTag = "SFC";
        //domyślna długość klucza - nie wolno stosować zbyt krótkich kluczy
        private const int DEFAULT_KEYLENGTH = 128;
        #endregion

        #region Pola wewnętrzne
        //znacznik pliku, zmiana nazwy stałej nie ma na niego żadnego wpływu
        private byte[] _fileTagBytes = System.Text.Encoding.ASCII.GetBytes(_fileTag);
        //numer wersji pliku. Struktura pliku może nieco ewoluować z czasem, przy zachowaniu kompatybilności
        private int _version;
        //długość nagłówka umieszczona w nagłówku pliku
        private int _headerLength;
        //długość treści umieszczona w nagłówku pliku
        private int _contentLength;
        //długość klucza umieszczona w nagłówku pliku
        private int _keyLength = DEFAULT_KEYLENGTH;
        //klucz deszyfrujący
        private string _key;
        #endregion

        #region Wszystkie właściowości
        public string FileTag { get { return _fileTag; } }
        public int Version { get { return _version; } set { _version = value; } }
        public int HeaderLength { get { return _headerLength; } set { _headerLength = value; } }
        public int ContentLength { get { return _contentLength; } set { _contentLength = value; } }
        /// <summary>
        /// Asks SimplePassword for exactly _keyLength characters. Any other result length is
        /// reported as a key-length failure.
        /// </summary>
        private void GenerateKey()
        {
            _key = null;

            SimpleControls.SimplePassword spass = new SimpleControls.SimplePassword();
            spass.Maximum = _keyLength;     
            spass.Minimum = _keyLength;
            _key = spass.Generate();

            if (_key.Length != _keyLength)
                throw new InvalidKeyLengthException();
        }
        public int KeyLength
        {
            get { return _keyLength; }
            set
            {
                // Lengths below 128 are rejected. Setting the length drops the current key, so the
                // next read of Key generates one of the new length.
                if (value < DEFAULT_KEYLENGTH)
                    throw new InvalidKeyLengthException();

                _key = null;

                _keyLength = value;
            }
        }
        /// <summary>
        /// Generated on the first read and then reused until KeyLength or Read resets it.
        /// </summary>
        public string Key
        {
            get
            {
                if (_key == null)                    
                    GenerateKey();
                
                return _key;
            }
        }
        /// <summary>
        /// Tag bytes, four Int32 fields and one byte per key character. With the 3-byte tag and the
        /// default key this is 3 + 16 + 128 = 147. HeaderLength is not derived from this; callers
        /// set it.
        /// </summary>
        public int Length { get { return _fileTagBytes.Length + 16 + _keyLength; } }
        #endregion

        /// <summary>
        /// Konstruktor domyślny.
        /// </summary>
        public FileCryptoTag() { }
        
        /// <summary>
        /// Konstruktor tworzący instancję obiektu z informacji przechowanych w nagłówku pliku,
        /// przekazanym za pomocą strumienia.
        /// </summary>
        public FileCryptoTag(Stream stream)
        {
            Read(stream);
        }

        /// <summary>
        /// Metoda zapisująca wewnętrzne właściwości niniejszej klasy do strumienia.
        /// </summary>
        /// <param name="stream">Strumień, do którego zapisywany jest nagłówek.</param>
        public void Write(Stream stream)
        {

            stream.Write(_fileTagBytes, 0, _fileTagBytes.Length);

            // BitConverter uses the machine's byte order, and Read decodes with the same order, so
            // both sides must share endianness.
            byte[] bytes = BitConverter.GetBytes(_version);
            stream.Write(bytes, 0, bytes.Length);
            bytes = null;

            bytes = BitConverter.GetBytes(_headerLength);
            stream.Write(bytes, 0, bytes.Length);
            bytes = null;
                        
            bytes = BitConverter.GetBytes(_contentLength);
            stream.Write(bytes, 0, bytes.Length);
            bytes = null;            

            bytes = BitConverter.GetBytes(_keyLength);
            stream.Write(bytes, 0, bytes.Length);
            bytes = null;            
            
            // Reading Key generates one if none is set, so Write on a fresh instance stores a new
            // random key. ASCII gives one byte per character, as Length assumes.
            bytes = System.Text.Encoding.ASCII.GetBytes(Key);
            stream.Write(bytes, 0, bytes.Length);
            bytes = null;
        }

        /// <summary>
        /// Metoda pozwalająca odczytać zawartość nagłówka pliku szyfrowanego pod kątem opisu w postaci niniejszej klasy.
        /// </summary>
        /// <param name="stream">Strumień pozwalający odczytać zawartość nagłówka.</param>
        public void Read(Stream stream)
        {
            // Always rewinds to offset 0, so the header must start a seekable stream.
            stream.Seek(0, SeekOrigin.Begin);
            int thsize = _fileTagBytes.Length + 16;

            byte[] bytes = new byte[thsize];
            stream.Read(bytes, 0, thsize);

            string t = System.Text.Encoding.ASCII.GetString(bytes, 0, _fileTagBytes.Length);
            // The tag is the only check. Version and lengths are taken as stored, and the 128
            // minimum of the KeyLength setter is not applied to a loaded key length.
            if (t != _fileTag)
                throw new InvalidFileTagException(t);

            // Field offsets follow the order used by Write: version, header length, content
            // length, key length.
            _version = BitConverter.ToInt32(bytes, _fileTagBytes.Length);
            _headerLength = BitConverter.ToInt32(bytes, _fileTagBytes.Length + 4);
            _contentLength = BitConverter.ToInt32(bytes, _fileTagBytes.Length + 8);
            _keyLength = BitConverter.ToInt32(bytes, _fileTagBytes.Length + 12);
            _key = null;
            byte[] keyBytes = new byte[_keyLength];
            stream.Read(keyBytes, 0, _keyLength);
            _key = System.Text.Encoding.ASCII.GetString(keyBytes, 0, _keyLength);
        }        
    }
}
