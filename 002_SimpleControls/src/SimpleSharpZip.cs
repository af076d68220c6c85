/*
 * Wraps SharpZipLib for several kinds of compression: zip archives of files and directories, and a
 * single-entry in-memory zip for byte arrays, serialized objects, DataSets and DataTables. It also
 * offers raw deflate streams, plus gzip and bzip2 for files or arrays. Every in-memory zip holds
 * one entry named MEMORY_ENTRY, which UnZip(byte[], string) demands, so only bytes made by
 * Zip(byte[], string) round-trip through it. The static Level, OverwriteDestination and
 * FilePathOption settings are shared by all callers in the process and read at each call, so
 * changing them affects every later operation. Archive building follows Create, then Add for each
 * file, then Close(ZipOutputStream).
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.BZip2;

namespace SimpleControls
{
	/// <summary>
	/// 使用ICSharpCode.SharpZipLib Library来压缩文件。
	/// 这些类是Java的同名压缩类的移植,所以用法和JAVA是类似的。
	/// 如果要下载这个Lib和了解SharpZipLib请访问http://www.icsharpcode.net/OpenSource/SharpZipLib/。
	/// </summary>
	public class SimpleSharpZip
	{
		#region Public Readonly Variables

		/// <summary>
		/// BufferSize
		/// </summary>
		private const int BUF_SIZE=0x10000;	// 64K

		#endregion

		#region Static Member Variables

		/// <summary>
		/// Passed to SetLevel on zip and gzip streams and to the Deflater; the bzip2 methods do not
		/// use it, and no range check is made here.
		/// </summary>
		private static int _level=6;
		/// <summary>
		/// Checked only by Create and by file extraction in UnZip; GZip, UnGZip, BZip2 and UnBZip2
		/// replace existing outputs through File.Create regardless of it.
		/// </summary>
		private	static bool _overwriteDestination=false;
		/// <summary>
		/// Used only by the two-argument GetEntryName, which Zip calls while walking a directory;
		/// Add with no entry name always uses StoreFullPath instead.
		/// </summary>
		private static FilePathOptions _filePathOption=FilePathOptions.StoreRelativePath;
		/// <summary>
		/// Name of the only entry in every in-memory archive; UnZip(byte[], string) throws
		/// InvalidDataException when the first entry has any other name.
		/// </summary>
		private const string MEMORY_ENTRY="M";

		#endregion Static Member Variables

		#region Exceptions

		/// <summary>
		/// Thrown when an in-memory archive lacks the expected entry and when an extracted entry
		/// would land outside the target directory.
		/// </summary>
		public class InvalidDataException: ApplicationException
		{
			private const string msg="Invalid data";
			public InvalidDataException() :
				base(msg)
			{
			}
		}

		/// <summary>
		/// Thrown by Add, Zip and UnZip when the given file or directory is missing; the gzip and
		/// bzip2 file methods return silently instead.
		/// </summary>
		public class SourceNotExistsException: ApplicationException
		{
			private const string msg="Source doesn't exists";
			public SourceNotExistsException() :
				base(msg)
			{
			}

			public SourceNotExistsException(string fileName) :
				base(string.Format( "{0}: {1}", msg, fileName ))
			{
			}
		}

		/// <summary>
		/// Thrown only by Open when the archive to read is missing.
		/// </summary>
		public class DestinationFileNotExistsException :ApplicationException
		{
			private const string msg="Destination file doesn't exists";
			public DestinationFileNotExistsException() :
				base(msg)
			{
			}

			public DestinationFileNotExistsException(string fileName) :
				base(string.Format( "{0}: {1}", msg, fileName ))
			{
			}
		}

		/// <summary>
		/// Thrown by Create and by UnZip when OverwriteDestination is false and the target file
		/// already exists.
		/// </summary>
		public class DestinationFileExistsException :ApplicationException
		{
			private const string msg="Destination file already exists";
			public DestinationFileExistsException() :
				base(msg)
			{
			}

			public DestinationFileExistsException(string fileName) :
				base(string.Format( "{0}: {1}", msg, fileName ))
			{
			}
		}

		#endregion


		/// <summary>
		/// Chooses how much of a source path becomes the entry name in GetEntryName. For
		/// C:\data\a.txt zipped from C:\data, StoreNone and StoreRelativePath both give a.txt,
		/// StoreFullPath gives data\a.txt and StoreFullPathWithDrive gives C:\data\a.txt.
		/// </summary>
		public enum FilePathOptions
		{
			/// <summary>
			/// 不保存文件路径的任何信息
			/// </summary>
			StoreNone=0,			
			/// <summary>
			/// 保存压缩文件所在文件夹到其下层的相对路径
			/// </summary>
			StoreRelativePath,	//1
			/// <summary>
			/// 保存压缩文件所在文件夹到其下层的完全路径，但不含盘符
			/// </summary>
			StoreFullPath,	//2
			/// <summary>
			/// 保存文件的完全路径，含盘符
			/// </summary>
			StoreFullPathWithDrive,	//3
		}


		#region Public Static Properties

		/// <summary>
		/// 设置压缩等级
		/// </summary>
		public static int Level
		{
			get {return _level;}
			// Values are not validated here; they reach SharpZipLib at the next compression call.
			set {_level=value;}
		}

		/// <summary>
		/// 是否要覆盖同名文件
		/// </summary>
		public static bool OverwriteDestination
		{
			get {return _overwriteDestination;}
			set {_overwriteDestination=value;}
		}

		/// <summary>
		/// 文件路径占用选项
		/// </summary>
		public static FilePathOptions FilePathOption
		{
			get{return _filePathOption;}
			set{_filePathOption=value;}
		}

		#endregion Public Static Properties

		#region Zip Functions

		/// <summary>
		/// 把一个文件加入到zip文件流中
		/// </summary>
		/// <param name="z">一个ZipOutputStream流</param>
		/// <param name="fileName">要添加的文件不能不存在便出错</param>
		public static void Add( ZipOutputStream z,string fileName )
		{
			// Passing no entry name makes the entry be named by StoreFullPath.
			Add( z, fileName, null );
		}


		/// <summary>
		/// 把一个文件以指定的名称加入到zip流中
		/// </summary>
		/// <param name="z">一个ZipOutputStream流</param>
		/// <param name="fileName">要添加的文件</param>
		/// <param name="entryName">存储于zip中的名称，可以为null</param>
		public static void Add( ZipOutputStream z, string fileName, string entryName )
		{
			// A missing file fails before anything is written to z, so the archive is left
			// unchanged.
			if( !File.Exists(fileName) )
				throw new SourceNotExistsException(fileName);
			FileStream fs=null;
			try
			{
				fs=File.OpenRead( fileName );
				Crc32 crc=new Crc32();
				// Example: with no entryName, C:\data\a.txt is stored as data\a.txt.
				if( string.IsNullOrEmpty(entryName) )
					entryName=GetEntryName( fileName, null, FilePathOptions.StoreFullPath );
				ZipEntry entry = new ZipEntry( entryName );
				entry.DateTime=DateTime.Now;
				// The whole file is read into memory so its CRC-32 can be computed and set on the
				// entry, together with Size, before PutNextEntry hands the entry to z.
				entry.Size=fs.Length;
				byte[] buf=new byte[fs.Length];
				fs.Read( buf, 0, buf.Length );
				// The source is closed before writing to z, and fs is nulled so the finally block
				// skips it.
				fs.Close();		// 关闭文件流
				fs=null;
				crc.Reset();
				crc.Update( buf );
				entry.Crc=crc.Value;
				z.PutNextEntry( entry );
				z.Write( buf, 0, buf.Length );
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( fs!=null )
					fs.Close();
			}
		}

		/// <summary>
		/// 新建一个zip输出流
		/// </summary>
		/// <param name="zipFileName"></param>
		/// <returns></returns>
		public static ZipOutputStream Create( string zipFileName )
		{
			// Without OverwriteDestination an existing file raises an exception; otherwise
			// File.Create replaces it. The caller owns the returned stream and must end it with
			// Close(ZipOutputStream).
			if( !_overwriteDestination && File.Exists(zipFileName) )
				throw new DestinationFileExistsException(zipFileName);
			return new ZipOutputStream( File.Create(zipFileName) );
		}


		/// <summary>
		/// 读取zip文件，引用其中文件
		/// </summary>
		/// <param name="zipFileName"></param>
		/// <returns></returns>
		public static ZipFile Open( string zipFileName )
		{
			if( !File.Exists(zipFileName) )
				throw new DestinationFileNotExistsException(zipFileName);
			// The returned ZipFile keeps the archive open until Close(ZipFile) is called.
			return new ZipFile( zipFileName );
		}


		/// <summary>
		/// 关闭zip输出流
		/// </summary>
		/// <param name="z">zip输出流</param>
		/// <returns></returns>
		public static void Close( ZipOutputStream z )
		{
			if( z!=null )
			{
				// Finish writes the archive's central directory before the stream and its file are
				// closed; a null stream is ignored.
				z.Finish();
				z.Close();
			}
		}


		/// <summary>
		/// 关闭ZipFile
		/// </summary>
		/// <param name="z"></param>
		public static void Close( ZipFile z )
		{
			if( z!=null )
				z.Close();
		}


		/// <summary>
		/// 压缩文件（自动生成一个同名的zip文件）
		/// </summary>
		/// <param name="fileName"></param>
		public static void Zip( string fileName )
		{
			Zip( fileName, null, null );
		}


		/// <summary>
		/// 压缩目录下的所有文件，生成指定名称的zip文件。
		/// </summary>
		/// <param name="fileName">文件或者目录</param>
		/// <param name="zipFileName">生成的zip文件</param>
		public static void Zip( string fileName, string zipFileName )
		{
			Zip( fileName, zipFileName, null );
		}


		/// <summary>
		/// 压缩目录下的所有文件，生成指定名称的zip文件。
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="zipFileName"></param>
		/// <param name="password"></param>
		public static void Zip( string fileName, string zipFileName, string password )
		{
			// A file path is zipped as one entry, while a directory path has every file under it,
			// at any depth, added.
			bool isFile=File.Exists(fileName);
			if( !isFile && !Directory.Exists(fileName)  )
				throw new SourceNotExistsException(fileName);
			// The default output replaces the extension: C:\docs\report.txt gives
			// C:\docs\report.zip, and a directory C:\docs\data gives C:\docs\data.zip.
			if( zipFileName==null || zipFileName==string.Empty )
				zipFileName=Path.ChangeExtension( fileName, ".zip" );
			ZipOutputStream z=null;
			try
			{
				string[] files;
				if( isFile )
					files=null;
				else
					files=Directory.GetFiles( fileName, "*",SearchOption.AllDirectories );
				z=Create( zipFileName );
				z.SetLevel( _level );
				// An empty password counts as none here, unlike Zip(byte[], string), which sets
				// any non-null password.
				if( password!=null && password!=string.Empty )
					z.Password=password;
				// A single file goes through Add's StoreFullPath naming, while files from a
				// directory are named by FilePathOption relative to the zipped directory.
				if( isFile )
					Add( z, fileName );
				else
					foreach( string e in files )
					{
						Add( z,e,GetEntryName(e,fileName) );
					}
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				// Close runs even after a failed Add, so the archive is finished with whatever
				// entries were written before the error.
				Close( z );
			}
		}


		/// <summary>
		/// 解压缩文件
		/// </summary>
		/// <param name="zipFileName"></param>
		public static void UnZip( string zipFileName )
		{
			UnZip( zipFileName, null, null );
		}


		/// <summary>
		/// 解压缩文件
		/// </summary>
		/// <param name="zipFileName"></param>
		/// <param name="destDir"></param>
		public static void UnZip( string zipFileName, string destDir )
		{
			UnZip( zipFileName, destDir, null );
		}


		/// <summary>
		/// 解压缩文件
		/// </summary>
		/// <param name="zipFileName"></param>
		/// <param name="destDir"></param>
		/// <param name="password"></param>
		public static void UnZip( string zipFileName, string destDir, string password )
		{
			if( !File.Exists(zipFileName) )
				throw new SourceNotExistsException(zipFileName);
			ZipInputStream zis=null;
			FileStream fs=null;
			try
			{
				zis=new ZipInputStream( File.OpenRead(zipFileName) );
				if( password!=null && password!=string.Empty )
					zis.Password=password;
				// Without destDir, entries are extracted into the folder that holds the zip file.
				string path=destDir;
				if( string.IsNullOrEmpty(path) )
					path=Path.GetDirectoryName( zipFileName );
				for( ZipEntry entry=zis.GetNextEntry(); entry!=null; entry=zis.GetNextEntry() )
				{
					// Rooted names such as C:\x\y.txt lose their root and become x\y.txt under
					// path. Both full paths then get a trailing separator before the prefix test,
					// so with path C:\out an entry ..\x.txt resolves to C:\x.txt\ and throws
					// InvalidDataException, and C:\outer\a cannot pass as lying inside C:\out.
					string file;
					// 解压到相对路径
					if( Path.IsPathRooted(entry.Name) )
						file=Path.Combine( path, RemovePathRoot(entry.Name) );
					else
						file=Path.Combine( path, entry.Name );
					// 条目不得写到目标目录之外
					if( !(Path.GetFullPath(file)+Path.DirectorySeparatorChar).StartsWith( Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar ) )
						throw new InvalidDataException();
					// Directory entries only create folders. File entries also create any missing
					// parent folder, so extraction does not depend on a directory entry coming
					// first.
					if( entry.IsDirectory )
					{
						// 创建目录
						if( !Directory.Exists(file) )
							Directory.CreateDirectory( file );
					}
					else
					{
						// 创建文件
						if( !_overwriteDestination && File.Exists(file) )
							throw new DestinationFileExistsException(file);
						// A path ending in a separator yields an empty file name, and such an
						// entry is skipped without creating a file.
						string name=Path.GetFileName(file);
						string directory=Path.GetDirectoryName( file );
						if( directory!=string.Empty && !Directory.Exists(directory) )
							Directory.CreateDirectory( directory );
						if( name!=string.Empty )
						{
							fs=File.Create( file );
							byte[] buf=new byte[BUF_SIZE];
							// zis.Read returns only the current entry's bytes and 0 at its end, so
							// this loop copies one entry in 64 KB chunks.
							int size=zis.Read( buf, 0, buf.Length );
							while( size>0 )
							{
								fs.Write( buf, 0, size );
								size=zis.Read( buf, 0, buf.Length );
							}
							fs.Close();
							// Nulled after closing so the finally block only closes a file left
							// open by an exception in the middle of an entry.
							fs=null;
						}
					}
				}
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( zis!=null )
					zis.Close();
				if( fs!=null )
					fs.Close();
			}
		}


		#region Worker Methods

		/// <summary>
		/// 删除路径的盘符部分
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string RemovePathRoot( string path )
		{
			// Null or empty gives empty. Example: C:\a\b becomes a\b and \a\b also becomes a\b; a
			// relative path has no root and is returned unchanged.
			if( string.IsNullOrEmpty(path) )
				return string.Empty;
			string pathRoot=Path.GetPathRoot(path);
			if( string.IsNullOrEmpty(pathRoot) )
				return path;
			else
				return path.Remove(0,pathRoot.Length);
		}


		/// <summary>
		/// 获取相对于某路径的相对路径
		/// 例如fileName=“F:\Download\Class\SharpZipLib-0.79.zip";
		///     relativePath="F:\Download";
		/// 则函数返回 “Class\SharpZipLib-0.79.zip";
		/// 注意：如果relativePath不是fileName的父路径将导致不可预知的结果，只管用在自己工具类中好了
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="relativePath"></param>
		/// <returns></returns>
		protected static string GetPathRelative( string fileName, string relativePath )
		{
			// Skips relativePath plus one separator character by length alone, without comparing
			// the prefix text.
			return fileName.Substring( relativePath.Length+1 );
		}

		
		/// <summary>
		/// 返回应该存储于文件中的名字
		/// 这在递归地压缩目录时是有用的
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="relativePath"></param>
		/// <returns></returns>
		protected static string GetEntryName( string fileName, string relativePath )
		{
			return GetEntryName( fileName, relativePath, _filePathOption );
		}


		/// <summary>
		/// 返回文件应该存储的名字(相对路径部分)
		/// 这在递归地压缩目录时是有用的
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="relativePath"></param>
		/// <param name="fpo"></param>
		/// <returns></returns>
		protected static string GetEntryName( string fileName, string relativePath, FilePathOptions fpo )
		{
			string entryName;
			switch( fpo )
			{
				case FilePathOptions.StoreRelativePath://压缩文件路径相对于Zip的路径
					entryName=GetPathRelative(fileName,relativePath);
					break;
				case FilePathOptions.StoreFullPath://路径为压缩文件的完整路径，但不包含盘符
					entryName=RemovePathRoot(fileName);
					break;
				case FilePathOptions.StoreFullPathWithDrive://路径为压缩文件的完整路径，包含盘符
					entryName=fileName;
					break;
				case FilePathOptions.StoreNone://只是保存文件名
					entryName=Path.GetFileName(fileName);
					break;
				// Undefined enum values fall back to the bare file name, the same as StoreNone.
				default:
					entryName=Path.GetFileName(fileName);
					break;
			}
			return entryName;
		}

		#endregion

		#endregion

		#region AddExtension

		/// <summary>
		/// 给源文件名加扩展名
		/// </summary>
		/// <param name="fileName">源文件路径</param>
		/// <param name="ext">扩展名</param>
		/// <returns>加扩展名后的目标文件路径</returns>
		private static string AddExtension(string fileName,string ext)
		{		
			// A trailing dot is dropped, so report. plus .gz gives report.gz, while report.txt
			// gives report.txt.gz.
			if( fileName.EndsWith(".") )
				fileName=fileName.Remove( fileName.Length-1 );
			return string.Format("{0}{1}",fileName,ext);
		}


		#endregion

		#region 字符和对象和数据集的压缩解压

		/// <summary>
		/// 压缩对象
		/// 对象必须是可被序列化的
		/// 这里可以压缩整个列表table类
		/// </summary>
		/// <param name="o">要压缩的对象</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] ZipObject( object o )
		{
			return ZipObject( o, null );
		}


		/// <summary>
		/// 带口令压缩对象
		/// 对象必须是可被序列化的
		/// 这里可以压缩整个列表table类
		/// </summary>
		/// <param name="o">要压缩的对象</param>
		/// <param name="password">口令</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] ZipObject( object o, string password )
		{
			// A null object gives null rather than an empty archive; otherwise the object graph
			// must be serializable for BinaryFormatter.
			if( o==null )
				return null;
			IFormatter formatter=new BinaryFormatter();
			Stream ms=new MemoryStream();
			try
			{
				formatter.Serialize( ms, o );
				ms.Seek( 0, SeekOrigin.Begin );
				byte[] buf=new byte[ms.Length];
				ms.Read( buf, 0, buf.Length );
				return Zip( buf, password );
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
		/// 压缩字节数组
		/// </summary>
		/// <param name="inBytes">要压缩的字节数组</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] Zip( byte[] inBytes )
		{
			return Zip( inBytes, null );
		}


		/// <summary>
		/// 带口令压缩字节数组
		/// </summary>
		/// <param name="inBytes">要压缩的对象</param>
		/// <param name="password">口令</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] Zip( byte[] inBytes, string password )
		{
			ZipOutputStream zos=null;
			MemoryStream ms=null;
			try
			{
				ms=new MemoryStream();
				zos=new ZipOutputStream( ms );
				zos.SetLevel( _level );
				// Only a null password is skipped, so an empty string is still set as the
				// password.
				if( password!=null )
					zos.Password=password;
				// Every in-memory archive uses the same fixed entry name, which UnZip(byte[],
				// string) checks.
				ZipEntry entry=new ZipEntry( MEMORY_ENTRY );
				zos.PutNextEntry( entry );
				zos.Write( inBytes, 0, inBytes.Length );
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				// Closing zos flushes the entry and the central directory into ms;
				// MemoryStream.ToArray still works after the stream has been closed.
				if( zos!=null )
					zos.Close();
			}
			if( ms==null )
				return null;
			else
				return ms.ToArray();
		}


		/// <summary>
		/// 压缩数据集 
		/// </summary>
		/// <param name="ds">要压缩的数据集</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] ZipDataSet( DataSet ds )
		{
			return ZipDataSet( ds, null );
		}


		/// <summary>
		/// 带口令压缩数据集 
		/// </summary>
		/// <param name="ds">要压缩的对象</param>
		/// <param name="password">口令</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] ZipDataSet( DataSet ds, string password )
		{
			if( ds==null )
				return null;
			// Sets the binary remoting format on the caller's DataSet itself, so the change stays
			// on that object after this call.
			ds.RemotingFormat=SerializationFormat.Binary;
			BinaryFormatter binFmt=new BinaryFormatter();
			MemoryStream ms=new MemoryStream();
			binFmt.Serialize( ms, ds );
			byte[] inBytes=ms.ToArray();
			// Same single-entry format as ZipObject, so UnZipDataSet or UnZipObject can read it
			// back with the same password.
			return Zip( inBytes, password );
		}


		/// <summary>
		/// 压缩表 
		/// </summary>
		/// <param name="dt">要压缩的表</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] ZipDataTable( DataTable dt )
		{
			return ZipDataTable( dt, null );
		}


		/// <summary>
		/// 带口令压缩表 
		/// </summary>
		/// <param name="dt">要压缩的表</param>
		/// <param name="password">口令</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] ZipDataTable( DataTable dt, string password )
		{
			if( dt==null )
				return null;
			// As in ZipDataSet, the caller's table keeps the binary remoting format after this
			// call.
			dt.RemotingFormat=SerializationFormat.Binary;
			BinaryFormatter binFmt=new BinaryFormatter();
			MemoryStream ms=new MemoryStream();
			binFmt.Serialize( ms, dt );
			byte[] inBytes=ms.ToArray();
			return Zip( inBytes, password );
		}


		/// <summary>
		/// 解压缩二进制字节组为对象
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <returns>返回解压缩后对象</returns>
		public static object UnZipObject( byte[] inBytes )
		{
			return UnZipObject( inBytes, null );
		}

		/// <summary>
		/// 解压缩二进制字节组为对象
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <param name="password">口令</param>
		/// <returns>返回解压缩后对象</returns>
		public static object UnZipObject( byte[] inBytes, string password )
		{
			IFormatter formatter=new BinaryFormatter();
			Stream ms=new MemoryStream();
			try
			{
				// UnZip enforces the single-entry format, so the input must come from Zip(byte[],
				// string) with the same password, and the unzipped bytes must be BinaryFormatter
				// output.
				byte[] buf=UnZip( inBytes, password );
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
		/// 解压缩二进制字节组
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <returns>返回解压缩后二进制字节组</returns>
		public static byte[] UnZip( byte[] inBytes )
		{
			return UnZip( inBytes, null );
		}

		/// <summary>
		/// 带口令解压缩二进制字节组
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <param name="password">口令</param>
		/// <returns>返回解压缩后二进制字节组</returns>
		public static byte[] UnZip( byte[] inBytes, string password )
		{
			ZipInputStream zis=null;
			MemoryStream ms=null;
			try
			{
				// Only the first entry is read; any later entries in the bytes are ignored.
				MemoryStream ms2=new MemoryStream(inBytes);
				ms2.Seek( 0, SeekOrigin.Begin );
				zis=new ZipInputStream( ms2 );
				// A null password is left unset, matching Zip(byte[], string).
				if( password!=null )
					zis.Password=password;
				ZipEntry entry=zis.GetNextEntry();
				if( entry==null || entry.Name!=MEMORY_ENTRY )
					throw new InvalidDataException();
				byte[] buf=new byte[BUF_SIZE];
				ms=new MemoryStream();
				// Reads until the entry returns 0, collecting 64 KB chunks into ms.
				int size=zis.Read( buf, 0, buf.Length );
				while( size>0 )
				{
					ms.Write( buf, 0, size );
					size=zis.Read( buf, 0, buf.Length );
				}
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( zis!=null )
					zis.Close();
			}
			if( ms==null )
				return null;
			else
				return ms.ToArray();
		}


		/// <summary>
		/// 解压缩二进制字节组为data集
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <returns>返回解压缩后data集</returns>
		public static DataSet UnZipDataSet( byte[] inBytes )
		{
			return UnZipDataSet( inBytes, null );
		}


		/// <summary>
		/// 带口令解压缩二进制字节组为data集
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <param name="password">口令</param>
		/// <returns>返回解压缩后data集</returns>
		public static DataSet UnZipDataSet( byte[] inBytes, string password )
		{
			//--解压缩成二进制表类
			DataSet dataSet=new DataSet();
			byte[] ans=UnZip( inBytes, password );
			MemoryStream ms2=new MemoryStream(ans);
			ms2.Seek( 0, SeekOrigin.Begin );
			//--流格式化为data集控件
			dataSet.RemotingFormat=SerializationFormat.Binary;
			BinaryFormatter binFmt=new BinaryFormatter();
			// The cast throws InvalidCastException when the unzipped object is not a DataSet.
			dataSet=(DataSet)binFmt.Deserialize( ms2 );
			return dataSet;
		}


		/// <summary>
		/// 解压缩二进制字节组为data表
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <returns>返回解压缩后data表</returns>
		public static DataTable UnZipDataTable( byte[] inBytes )
		{
			return UnZipDataTable( inBytes, null );
		}


		/// <summary>
		/// 带口令解压缩二进制字节组为data表
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <param name="password">口令</param>
		/// <returns>返回解压缩后data表</returns>
		public static DataTable UnZipDataTable( byte[] inBytes, string password )
		{
			//--解压缩成二进制表类
			DataTable ret=new DataTable();
			byte[] ans=UnZip( inBytes, password );
			MemoryStream ms2=new MemoryStream(ans);
			ms2.Seek( 0, SeekOrigin.Begin );
			//--流格式化为data集控件
			ret.RemotingFormat=SerializationFormat.Binary;
			BinaryFormatter binFmt=new BinaryFormatter();
			// The cast throws InvalidCastException when the unzipped object is not a DataTable.
			ret=(DataTable)binFmt.Deserialize( ms2 );
			return ret;
		}

		#endregion

		#region Deflate 

		/// <summary>
		/// 压缩字节数组
		/// </summary>
		/// <param name="inBytes">要压缩的字节数组</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] Deflate( byte[] inBytes )
		{
			DeflaterOutputStream dos=null;
			MemoryStream ms=null;
			try
			{
				ms=new MemoryStream();
				// Uses the shared Level; the output has no zip entry and no password, so Inflate
				// is the method that reads it back.
				Deflater deflater=new Deflater( _level );
				dos=new DeflaterOutputStream( ms, deflater );
				dos.Write( inBytes, 0, inBytes.Length );
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( dos!=null )
					dos.Close();
			}
			if( ms==null )
				return null;
			else
				return ms.ToArray();
		}


		/// <summary>
		/// 解压缩二进制字节组
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <returns>返回解压缩后二进制字节组</returns>
		public static byte[] Inflate( byte[] inBytes )
		{
			// Counterpart of Deflate; it reads the inflated stream to its end in 64 KB chunks.
			InflaterInputStream iis=null;
			MemoryStream ms=null;
			try
			{
				MemoryStream ms2=new MemoryStream(inBytes);
				ms2.Seek( 0, SeekOrigin.Begin );
				iis=new InflaterInputStream( ms2 );
				byte[] buf=new byte[BUF_SIZE];
				ms=new MemoryStream();
				int size=iis.Read( buf, 0, buf.Length );
				while( size>0 )
				{
					ms.Write( buf, 0, size );
					size=iis.Read( buf, 0, buf.Length );
				}
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( iis!=null )
					iis.Close();
			}
			if( ms==null )
				return null;
			else
				return ms.ToArray();
		}

		#endregion

		#region GZip

		/// <summary>
		/// 压缩文件
		/// </summary>
		/// <param name="fileName"></param>
		public static void GZip( string fileName )
		{
			// The output name is fileName with .gz appended through AddExtension.
			GZip( fileName, AddExtension( fileName, ".gz" ) );
		}


		/// <summary>
		/// 压缩文件
		/// </summary>
		/// <param name="fileName">要压缩的文件名</param>
		/// <param name="gzipFileName">要生成的gzip文件名</param>
		public static void GZip( string fileName, string gzipFileName )
		{
			// A missing source returns silently, with no exception and no output file.
			if( !File.Exists(fileName) )
				return;
			// File.Create replaces an existing output regardless of OverwriteDestination, and the
			// whole source is read into memory with one Read call.
			Stream s = new GZipOutputStream( File.Create(gzipFileName) );
			FileStream fs=File.OpenRead(fileName);
			byte[] buf=new byte[fs.Length];
			fs.Read( buf, 0, (int)fs.Length );
			fs.Close();
			s.Write( buf, 0, buf.Length );
			// Closing the gzip stream writes the gzip trailer and closes the output file.
			s.Close();
		}


		/// <summary>
		/// 压缩字节数组
		/// </summary>
		/// <param name="inBytes">要压缩的字节数组</param>
		/// <returns>返回压缩后二进制字节组</returns>
		public static byte[] GZip( byte[] inBytes )
		{
			GZipOutputStream gos=null;
			MemoryStream ms=null;
			try
			{
				ms=new MemoryStream();
				// Same in-memory pattern as Deflate, but with gzip framing, so UnGZip(byte[]) can
				// read the result.
				gos=new GZipOutputStream( ms );
				gos.SetLevel( _level );
				gos.Write( inBytes, 0, inBytes.Length );
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( gos!=null )
					gos.Close();
			}
			if( ms==null )
				return null;
			else
				return ms.ToArray();
		}


		/// <summary>
		/// 解压缩文件
		/// </summary>
		/// <param name="gzFileName"></param>
		public static void UnGZip( string gzFileName )
		{
			// The default output drops the last extension, so a.txt.gz gives a.txt.
			UnGZip( gzFileName, Path.ChangeExtension(gzFileName, null) );
		}


		/// <summary>
		/// 解压缩文件
		/// </summary>
		/// <param name="gzFileName"></param>
		/// <param name="outputFileName"></param>
		public static void UnGZip( string gzFileName, string outputFileName )
		{
			if( !File.Exists(gzFileName) )
				return;
			Stream s = new GZipInputStream( File.OpenRead(gzFileName) );
			FileStream fs=File.Create(outputFileName);
			// size is both the requested length and the count read, so after a short read later
			// requests ask for at most that many bytes; the loop still ends only when Read returns
			// 0 or less.
			int size=BUF_SIZE;
			byte[] buf=new byte[size];
			try
			{
				while( true )
				{
					size=s.Read( buf, 0, size );
					if( size<=0 )
						break;
					fs.Write( buf, 0, size );
				}
			}
			finally
			{
				// Both streams are closed even when a read or write fails, and any partial output
				// file stays in place.
				fs.Close();
				s.Close();
			}
		}


		/// <summary>
		/// 解压缩二进制字节组
		/// </summary>
		/// <param name="inBytes">压缩的二进制字节</param>
		/// <returns>返回解压缩后二进制字节组</returns>
		public static byte[] UnGZip( byte[] inBytes )
		{
			GZipInputStream gis=null;
			MemoryStream ms=null;
			try
			{
				MemoryStream ms2=new MemoryStream(inBytes);
				ms2.Seek( 0, SeekOrigin.Begin );
				gis=new GZipInputStream( ms2 );
				byte[] buf=new byte[BUF_SIZE];
				ms=new MemoryStream();
				int size=gis.Read( buf, 0, buf.Length );
				while( size>0 )
				{
					ms.Write( buf, 0, size );
					size=gis.Read( buf, 0, buf.Length );
				}
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				if( gis!=null )
					gis.Close();
			}
			if( ms==null )
				return null;
			else
				return ms.ToArray();
		}

		#endregion

		#region BZip2

		/// <summary>
		/// 压缩文件
		/// </summary>
		/// <param name="fileName"></param>
		public static void BZip2( string fileName )
		{
			// .bz2 is appended, so data.csv gives data.csv.bz2.
			BZip2( fileName, AddExtension( fileName, ".bz2" ) );
		}

		/// <summary>
		/// 压缩文件
		/// </summary>
		/// <param name="fileName">要压缩的文件名</param>
		/// <param name="bz2FileName">要生成的bz2文件名</param>
		public static void BZip2( string fileName, string bz2FileName )
		{
			if( !File.Exists(fileName) )
				return;
			// Level is not applied to bzip2 output; as with GZip, an existing output is replaced
			// and the source is read whole.
			Stream s = new BZip2OutputStream( File.Create(bz2FileName) );
			FileStream fs=File.OpenRead(fileName);
			byte[] buf=new byte[fs.Length];
			fs.Read( buf, 0, (int)fs.Length );
			fs.Close();
			s.Write( buf, 0, buf.Length );
			s.Close();
		}


		/// <summary>
		/// 解压缩文件
		/// </summary>
		/// <param name="bz2FileName"></param>
		public static void UnBZip2( string bz2FileName )
		{
			// Drops the last extension, so a.tar.bz2 gives a.tar.
			UnBZip2( bz2FileName, Path.ChangeExtension(bz2FileName, null) );
		}


		/// <summary>
		/// 解压缩文件
		/// </summary>
		/// <param name="bz2FileName"></param>
		/// <param name="outputFileName"></param>
		public static void UnBZip2( string bz2FileName, string outputFileName )
		{
			if( !File.Exists(bz2FileName) )
				return;
			Stream s = new BZip2InputStream( File.OpenRead(bz2FileName) );
			FileStream fs=File.Create(outputFileName);
			// Same chunked copy as UnGZip(string, string), including the shrinking request length
			// after a short read.
			int size=BUF_SIZE;
			byte[] buf=new byte[size];
			try
			{
				while( true )
				{
					size=s.Read( buf, 0, size );
					if( size<=0 )
						break;
					fs.Write( buf, 0, size );
				}
			}
			finally
			{
				fs.Close();
				s.Close();
			}
		}

		#endregion
	}
}
