/*
 * Packs a source stream into one encrypted container and unpacks it again. A FileCryptoTag is
 * written first, then the password-zipped serialized header object, then the password-zipped
 * content. The encryption is SimpleSharpZip's single-entry in-memory zip with a password. The
 * content uses the caller's key, while the header uses a key rearranged from the tag's own key by
 * GetHeaderKey, so GetHeader can read the header without the content key. Readers must consume the
 * stream in the written order: GetTag, then HeaderLength bytes, then ContentLength bytes. The
 * file-name overloads only open, close and, on failure, delete the output around the stream
 * overloads.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;


namespace SimpleControls.SimpleFileCrypto
{
	/// <summary>
	/// 加密文件工具类
	/// </summary>
	public class FileCrypto1
	{
		/// <summary>
		/// Written into every tag by Encrypt; GetTag rejects any stream whose tag carries another
		/// value, so changing it makes existing files unreadable by this class.
		/// </summary>
		public const int Version=1;


		/// <summary>
		/// 加密文件
		/// </summary>
		/// <param name="key">加密内容的密钥，string</param>
		/// <param name="sourceFile">原文件名</param>
		/// <param name="header">文件头信息，所有可序列化的对象都可用</param>
		/// <param name="destFile">加密文件名</param>
		public static void Encrypt( object key,string sourceFile,object header,string destFile )
		{
			Stream sourceStream=null;	// 原文件流
			Stream destStream=null;		// 加密文件流
			try
			{
				sourceStream=new FileStream( sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read );
				destStream=new FileStream( destFile, FileMode.Create, FileAccess.Write, FileShare.None );
				Encrypt( key, sourceStream, header, destStream );
			}
			catch( Exception ex )
			{
				// Only a destination this call managed to open (and so created or truncated
				// through FileMode.Create) is deleted, so a half-written output does not remain;
				// if opening it failed, no file is touched.
				if( destStream!=null )
				{
					// 异常发生，关闭文件流，并之删除生成的文件
					destStream.Close();
					// Nulled so the finally block does not close the same stream a second time.
					destStream=null;
					if( File.Exists( destFile ) )
						File.Delete( destFile );
				}
				throw ex;
			}
			finally
			{
				if( sourceStream!=null )
					sourceStream.Close();
				if( destStream!=null )
					destStream.Close();
			}
		}


		/// <summary>
		/// 加密文件
		/// </summary>
		/// <param name="key">加密内容的密钥，string</param>
		/// <param name="sourceStream">原文件流</param>
		/// <param name="header">文件头信息，所有可序列化的类型都可用</param>
		/// <param name="destStream">加密文件流</param>
		public static void Encrypt( object key,Stream sourceStream,object header,Stream destStream )
		{
			// 生成文件头
			FileCryptoTag tag=new FileCryptoTag();
			tag.Version=Version;
			// The header key is derived from the tag itself, so Decrypt and GetHeader can rebuild
			// it from the stored tag alone.
			string headerKey=GetHeaderKey( tag );
			// A null header yields null bytes and HeaderLength 0, which makes readers skip the
			// header section entirely.
			byte[] headerBytes=EncryptHeader( headerKey, header );
			// 输出文件头加密后字节数
			if( headerBytes==null )
				tag.HeaderLength=0;
			else
				tag.HeaderLength=headerBytes.Length;
			// 输出文件内容加密后字节数
			byte[] contentBytes=EncryptContent( key, sourceStream );
			// The tag must be written before both payloads with their final lengths, so the header
			// and the whole content are encrypted into memory first; EncryptContent returns bytes
			// even for an empty non-null stream because the zip wrapper adds its own records.
			if( contentBytes==null )
				tag.ContentLength=0;
			else
				tag.ContentLength=contentBytes.Length;
			// 标志
			tag.Write( destStream );
			// 输出文件头加密后字节
			if( headerBytes!=null )
				destStream.Write( headerBytes,0,headerBytes.Length );
			// 输出文件内容加密后字节数
			if( contentBytes!=null )
				destStream.Write( contentBytes, 0, contentBytes.Length );
		}


		/// <summary>
		/// 解密文件
		/// </summary>
		/// <param name="key">加密内容的密钥，string</param>
		/// <param name="sourceFile">加密文件名</param>
		/// <param name="header">文件头，可以指定成hashtable</param>
		/// <param name="destFile">解密文件名</param>
		public static void Decrypt( object key,string sourceFile,out object header,string destFile )
		{
			Stream sourceStream=null;		// 加密文件流
			Stream destStream=null;		// 解密文件流
			try
			{
				sourceStream=new FileStream( sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read );
				destStream=new FileStream( destFile, FileMode.Create, FileAccess.Write, FileShare.None );
				Decrypt( key, sourceStream, out header, destStream );
			}
			catch( Exception ex )
			{
				// Same cleanup as in Encrypt: a failed decryption leaves no partial output file
				// behind.
				if( destStream!=null )
				{
					// 异常发生，关闭文件流，并之删除生成的文件
					destStream.Close();
					destStream=null;
					if( File.Exists( destFile ) )
						File.Delete( destFile );
				}
				throw ex;
			}
			finally
			{
				if( sourceStream!=null )
					sourceStream.Close();
				if( destStream!=null )
					destStream.Close();
			}
		}


		/// <summary>
		/// 解密文件
		/// </summary>
		/// <param name="key">加密内容的密钥，string</param>
		/// <param name="sourceStream">加密文件流</param>
		/// <param name="header">文件头，可以指定成hashtable</param>
		/// <param name="destStream">解密文件流</param>
		public static void Decrypt( object key,Stream sourceStream,out object header,Stream destStream )
		{
			// Reads and version-checks the tag, so the stream must be positioned at the start of
			// an Encrypt output.
			FileCryptoTag tag=GetTag( sourceStream );
			byte[] headerBytes=null;
			if( tag.HeaderLength>0 )
			{
				// 解密文件头
				string headerKey=GetHeaderKey( tag );
				// ReadFully stops at end of stream, so a truncated file leaves trailing zero bytes
				// in the buffer that the unzip step then receives.
				headerBytes=new byte[tag.HeaderLength];
				ReadFully( sourceStream, headerBytes );
				header=DecryptHeader( headerKey, headerBytes );
			}
			else
				header=null;
			byte[] contentBytes=null;
			// With ContentLength 0 nothing is written to destStream and it stays empty.
			if( tag.ContentLength>0 )
			{
				contentBytes=new byte[tag.ContentLength];
				ReadFully( sourceStream, contentBytes );
				byte[] buf=DecryptContent( key, contentBytes );
				destStream.Write( buf, 0, buf.Length );
			}
		}


		/// <summary>
		/// 获取加密文件头文件
		/// </summary>
		/// <param name="sourceFile"></param>
		/// <returns></returns>
		public static object GetHeader( string sourceFile )
		{
			Stream sourceStream=null;
			try
			{
				sourceStream=new FileStream( sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read );
				return GetHeader( sourceStream );
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( sourceStream!=null )
					sourceStream.Close();
			}
		}


		/// <summary>
		/// 获取加密文件头文件信息
		/// </summary>
		/// <param name="sourceStream">加密文件流</param>
		/// <returns></returns>
		public static object GetHeader( Stream sourceStream )
		{
			// Reads only the tag and the header section; the content bytes after them are never
			// read.
			FileCryptoTag tag=GetTag( sourceStream );
			object header=null;
			byte[] headerBytes=null;
			if( tag.HeaderLength>0 )
			{
				string headerKey=GetHeaderKey( tag );
				headerBytes=new byte[tag.HeaderLength];
				ReadFully( sourceStream, headerBytes );
				header=DecryptHeader( headerKey, headerBytes );
			}
			return header;
		}


		/// <summary>
		/// 获取加密文件标志信息
		/// </summary>
		/// <param name="sourceStream">加密文件流</param>
		/// <returns></returns>
		public static FileCryptoTag GetTag( Stream sourceStream )
		{
			FileCryptoTag tag=new FileCryptoTag();
			tag.Read( sourceStream );
			// The version is checked before any length in the tag is used, so files from another
			// format version fail here with an exception carrying the version found.
			if( tag.Version!=Version )
				throw new FileCrypto.NotCompatibleVersionException(tag.Version);
			return tag;
		}


		/// <summary>
		/// 获取加密文件标志信息
		/// </summary>
		/// <param name="sourceFile">加密文件</param>
		/// <returns></returns>
		public static FileCryptoTag GetTag( string sourceFile)
		{
			Stream sourceStream=null;
			try
			{
				sourceStream=new FileStream( sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read );
				return GetTag( sourceStream );
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( sourceStream!=null )
					sourceStream.Close();
			}
		}


		/// <summary>
		/// 加密文件头
		/// </summary>
		/// <param name="key"></param>
		/// <param name="header"></param>
		/// <returns></returns>
		private static byte[] EncryptHeader( object key,object header )
		{
			// A null header is stored as no bytes at all, which Encrypt records as HeaderLength 0.
			if( header==null )
				return null;
			IFormatter formatter=new BinaryFormatter();
			Stream ms=new MemoryStream();
			try
			{
				// BinaryFormatter requires the header's type to be serializable; the bytes are
				// rewound and copied out before zipping.
				formatter.Serialize( ms, header );
				ms.Seek( 0, SeekOrigin.Begin );
				byte[] buf=new byte[ms.Length];
				ms.Read( buf, 0, buf.Length );
				// A null key casts to null, so the header is zipped without a password; any
				// non-string key object throws InvalidCastException.
				return SimpleSharpZip.Zip( buf, (string)key );
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				ms.Close();
			}
		}


		/// <summary>
		/// 解密文件头
		/// </summary>
		/// <param name="key"></param>
		/// <param name="headerBytes"></param>
		/// <returns></returns>
		private static object DecryptHeader( object key,byte[] headerBytes )
		{
			if( headerBytes==null )
				return null;
			IFormatter formatter=new BinaryFormatter();
			Stream ms=new MemoryStream();
			try
			{
				// Reverses EncryptHeader with the same derived key, then BinaryFormatter rebuilds
				// the object; bytes whose first entry is not the in-memory entry raise
				// SimpleSharpZip.InvalidDataException.
				byte[] buf=SimpleSharpZip.UnZip( headerBytes, (string)key );
				ms.Write( buf, 0, buf.Length );
				ms.Seek( 0, SeekOrigin.Begin );
				return formatter.Deserialize( ms );
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				ms.Close();
			}
		}


		/// <summary>
		/// 加密文件内容
		/// </summary>
		/// <param name="key"></param>
		/// <param name="sourceStream"></param>
		/// <returns></returns>
		private static byte[] EncryptContent( object key,Stream sourceStream )
		{
			if( sourceStream==null )
				return null;
			// Only the bytes from the current position to the end are taken, so the stream must
			// support Length and Position; a 1000-byte stream at Position 200 gives an 800-byte
			// buffer.
			byte[] buf=new byte[sourceStream.Length-sourceStream.Position];
			ReadFully( sourceStream, buf );
			return SimpleSharpZip.Zip( buf, (string)key );
		}


		/// <summary>
		/// Reads until buf is full or the stream ends, since one Read call may return fewer bytes.
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="buf"></param>
		private static void ReadFully( Stream stream,byte[] buf )
		{
			// n starts at 1 only to enter the loop. Example: for a 10-byte buf where the first
			// Read returns 4, the next call asks for 6 bytes at offset 4; a 0 return ends the loop
			// and leaves the rest of buf as it was.
			for( int read=0,n=1; read<buf.Length && n>0; read+=n )
				n=stream.Read( buf, read, buf.Length-read );
		}


		/// <summary>
		/// 解密文件内容
		/// </summary>
		/// <param name="key"></param>
		/// <param name="contentBytes"></param>
		/// <returns></returns>
		private static byte[] DecryptContent( object key,byte[] contentBytes )
		{
			if( contentBytes==null )
				return null;
			// Uses the caller's key unchanged, matching EncryptContent, so the same key object
			// must be passed to Decrypt.
			return SimpleSharpZip.UnZip( contentBytes, (string)key );
		}


		/// <summary>
		/// 获取文件头加密的密钥
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		private static string GetHeaderKey( FileCryptoTag tag )
		{
			string key=tag.Key;
			// The key is split at KeyLength/3 and the three pieces are reordered as middle, tail,
			// head; for a 9-character key abcdefghi, pos is 3 and the result is defghiabc. The
			// tail piece runs to the end of the actual string, so it also takes any remainder when
			// the length is not a multiple of three.
			int pos=tag.KeyLength/3;
			return key.Substring( pos, pos )+key.Substring( pos+pos )+key.Substring( 0, pos );
		}
	}
}
