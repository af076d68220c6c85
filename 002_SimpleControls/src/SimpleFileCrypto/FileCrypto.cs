/*
 * Wraps the FileCrypto1 helper with file-path and stream entry points for encrypting, decrypting,
 * and reading the tag and header of encrypted data. Each path overload opens FileStreams, passes
 * them to the matching stream overload, and closes them in finally. The stream overloads pass
 * straight through to FileCrypto1. If Encrypt or Decrypt fails after the output file has been
 * opened, they delete that partly written file. The stream Decrypt reads the tag first and only
 * then decrypts.
 */
using System;
using System.IO;

namespace SimpleControls.SimpleFileCrypto
{
    public class FileCrypto
    {
        #region 例外定義
        /// <summary>
        /// 非互換バージョン
        /// </summary>
        public class NotCompatibleVersionException : ApplicationException
        {
            /// <summary>
            /// Base message. The version overload appends the number, so version 3 gives "Not
            /// compatible version: 3".
            /// </summary>
            private const string msg = "Not compatible version";
            public NotCompatibleVersionException()
                : base(msg)
            { }
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="version">バージョン</param>
            public NotCompatibleVersionException(int version)
                : base(string.Format("{0}: {1}", msg, version))
            {
            }
        }
        #endregion

        #region 公開処理
        #region 暗号化処理
        /// <summary>
        /// 暗号化処理
        /// </summary>
        /// <param name="key">暗号化キー</param>
        /// <param name="sourceFile">暗号化ファイル</param>
        /// <param name="header">任意のオブジェクト</param>
        /// <param name="destFile">戻り先暗号化ファイル</param>
        public static void Encrypt(object key, string sourceFile, object header, string destFile)
        {
            // Declared outside the try so that catch and finally can see which streams were
            // opened. A null here means that open never happened.
            Stream source = null;
            Stream dest = null;
            try
            {
                // 入力及び出力ストリーム
                source = new FileStream(sourceFile,
                    FileMode.Open, FileAccess.Read, FileShare.Read);
                // The source is opened before the destination. A missing or locked source
                // therefore fails before FileMode.Create can create or truncate destFile.
                // FileShare.None keeps other openers out while the output is written.
                dest = new FileStream(destFile,
                    FileMode.Create, FileAccess.Write, FileShare.None);
                // 暗号化
                Encrypt(key, source, header, dest);
            }
            catch (Exception e)
            {
                // ファイルの完全性の保証のため
                // 暗号化された出力ファイルは削除する
                if (dest != null)
                {
                    // The handle is closed before File.Delete, because an open FileShare.None
                    // handle on Windows would block the delete.
                    dest.Close();
                    // Nulling dest stops the finally block from closing it a second time.
                    dest = null;
                    if (File.Exists(destFile))
                    {
                        File.Delete(destFile);
                    }
                }
                // The exception still reaches the caller; only the partial output has been
                // removed.
                throw e;
            }
            finally
            {
                // ストリームのクローズ
                if (source != null)
                {
                    source.Close();
                }
                if (dest != null)
                {
                    // On success this close flushes and releases destFile. On failure dest was
                    // already nulled above, so this is skipped.
                    dest.Close();
                }
            }
        }

        /// <summary>
        /// 暗号化処理
        /// </summary>
        /// <param name="key">暗号化キー</param>
        /// <param name="sourceStream">暗号化対象</param>
        /// <param name="header">任意のオブジェクト</param>
        /// <param name="destStream">暗号化結果</param>
        public static void Encrypt(object key, System.IO.Stream sourceStream, object header, System.IO.Stream destStream)
        {
            // Only delegates. The streams are neither opened nor closed here, so the caller owns
            // them and their positions.
            FileCrypto1.Encrypt(key, sourceStream,
                header,
                destStream);
        }
        #endregion

        #region タグ情報の取得
        /// <summary>
        /// タグ情報の取得
        /// </summary>
        /// <param name="sourceFile">暗号化ファイル</param>
        /// <returns>暗号化タグ情報</returns>
        public static FileCryptoTag GetTag(string sourceFile)
        {
            // Mirrors the cleanup pattern of Encrypt, but opens read-only with FileShare.Read, so
            // other readers may have the file open at the same time.
            Stream source = null;
            try
            {
                // ファイルのオープン
                source = new FileStream(sourceFile,
                    FileMode.Open, FileAccess.Read, FileShare.Read);
                // タグ情報の取得
                return GetTag(source);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // ストリームのクローズ
                if (source != null)
                {
                    // Runs after the return value has been computed, so the file stays open only
                    // for the tag read.
                    source.Close();
                }
            }
        }
        /// <summary>
        /// タグ情報の取得
        /// </summary>
        /// <param name="sourceStream">暗号化情報（前提：暗号化</param>
        /// <returns>暗号化タグ情報</returns>
        public static FileCryptoTag GetTag(Stream sourceStream)
        {
            // sourceStream is not closed here; the caller keeps ownership of it.
            return FileCrypto1.GetTag(sourceStream);
        }
        #endregion

        #region ヘッダー情報の取得
        /// <summary>
        /// ヘッダー情報の取得
        /// </summary>
        /// <param name="sourceStream">暗号化情報（前提：暗号化）</param>
        /// <returns>暗号化ヘッダー情報</returns>
        public static object GetHeader(Stream sourceStream)
        {
            // Like GetTag, leaves the stream open for the caller.
            return FileCrypto1.GetHeader(sourceStream);
        }
        /// <summary>
        /// ヘッダー情報の取得
        /// </summary>
        /// <param name="sourceFile">暗号化ファイル</param>
        /// <returns>暗号化ヘッダー情報</returns>
        public static object GetHeader(string sourceFile)
        {
            // Same read-only, shared open and finally-close as the path overload of GetTag.
            Stream source = null;
            try
            {
                // ファイルのオープン
                source = new FileStream(sourceFile,
                    FileMode.Open, FileAccess.Read, FileShare.Read);
                return GetHeader(source);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // ストリームのクローズ
                if (source != null)
                {
                    source.Close();
                }
            }
        }
        #endregion

        #region 復号化処理
        /// <summary>
        /// 復号化処理
        /// </summary>
        /// <param name="key">暗号化キー</param>
        /// <param name="sourceFile">暗号化ファイル</param>
        /// <param name="header">任意のオブジェクト（出力引数）</param>
        /// <param name="destFile">戻り先復号化ファイル</param>
        public static void Decrypt(object key, string sourceFile, out object header,
            string destFile)
        {
            Stream source = null;
            Stream dest = null;
            try
            {
                // 入力及び出力ストリーム
                source = new FileStream(sourceFile,
                    FileMode.Open, FileAccess.Read, FileShare.Read);
                // FileMode.Create truncates an existing destFile. That is why a failure after this
                // point must delete the file instead of leaving truncated or partial content.
                dest = new FileStream(destFile,
                    FileMode.Create, FileAccess.Write, FileShare.None);
                // 復号化
                Decrypt(key, source, out header, dest);
            }
            catch (Exception e)
            {
                // ファイルの完全性の保証のため
                // 復号化された出力ファイルは削除する
                if (dest != null)
                {
                    // Closed before the delete for the same reason as in Encrypt. Nulling dest
                    // then keeps finally from closing it again.
                    dest.Close();
                    dest = null;
                    if (File.Exists(destFile))
                    {
                        File.Delete(destFile);
                    }
                }
                // header is left unassigned for the caller when this path is taken, because the
                // exception ends the call.
                throw e;
            }
            finally
            {
                // ストリームのクローズ
                if (source != null)
                {
                    source.Close();
                }
                if (dest != null)
                {
                    dest.Close();
                }
            }
        }

        /// <summary>
        /// 復号化処理
        /// </summary>
        /// <param name="key">暗号化キー</param>
        /// <param name="sourceStream">暗号化情報</param>
        /// <param name="header">任意のオブジェクト（出力引数）</param>
        /// <param name="destStream">復号化結果</param>
        public static void Decrypt(object key, System.IO.Stream sourceStream, out object header,
            System.IO.Stream destStream)
        {
            // The returned tag is discarded. Because this runs first, an exception from it ends
            // the call before FileCrypto1.Decrypt writes anything to destStream.
            // FileCrypto1.Decrypt then continues from whatever position GetTag leaves the stream
            // at.
            GetTag(sourceStream);

            FileCrypto1.Decrypt(key, sourceStream, out header,
                destStream);
        }
        #endregion
        #endregion
    }
}
