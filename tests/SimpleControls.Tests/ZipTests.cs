/*
 * Round-trips data through SimpleSharpZip and SimpleZip: whole folders with a password, single
 * files, byte arrays, serialized objects, DataSets and DataTables, plus Deflate, GZip and BZip2 of
 * bytes and files. Each test writes only to paths in its own TempFolder, which Dispose removes.
 * The last test feeds streams that return at most 5 bytes per Read, so the stream compressors must
 * keep reading until the input ends.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace SimpleControls.Tests
{
    public class ZipTests : IDisposable
    {
        readonly TempFolder _temp = new TempFolder();

        public void Dispose() { _temp.Dispose(); }

        static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }

        [Fact]
        public void FolderIsZippedWithPasswordAndUnzipped()
        {
            string folder = _temp.File("docs");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "first");
            File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "second");
            string zip = _temp.File("docs.zip");

            // The archive is encrypted with "pw"; unzipping with the same password must restore
            // the nested folder, and a wrong password must fail with some exception.
            SimpleSharpZip.Zip(folder, zip, "pw");
            string target = _temp.File("out");
            SimpleSharpZip.UnZip(zip, target, "pw");

            Assert.Equal("first", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
            Assert.ThrowsAny<Exception>(() => SimpleSharpZip.UnZip(zip, _temp.File("bad"), "wrong"));
        }

        [Fact]
        public void SingleFileZipsBesideItselfAndRefusesToOverwrite()
        {
            string file = _temp.File("single.txt");
            File.WriteAllText(file, "one file");
            // One-argument Zip writes single.zip beside the file; a second call fails because that
            // file exists, and a missing source fails with its own exception.
            SimpleSharpZip.Zip(file);
            Assert.True(File.Exists(_temp.File("single.zip")));
            Assert.Throws<SimpleSharpZip.DestinationFileExistsException>(() => SimpleSharpZip.Zip(file));
            Assert.Throws<SimpleSharpZip.SourceNotExistsException>(() => SimpleSharpZip.Zip(_temp.File("none")));

            string target = _temp.File("unzipped");
            SimpleSharpZip.UnZip(_temp.File("single.zip"), target);
            // The file is searched in every subfolder, so the check holds whether or not the
            // archive keeps a folder path for it.
            Assert.Equal("one file", File.ReadAllText(Directory.GetFiles(target, "single.txt", SearchOption.AllDirectories)[0]));
        }

        [Fact]
        public void BytesObjectsAndDataRoundTrip()
        {
            Assert.Equal(Text("bytes"), SimpleSharpZip.UnZip(SimpleSharpZip.Zip(Text("bytes"), "pw"), "pw"));
            Assert.Equal("object", SimpleSharpZip.UnZipObject(SimpleSharpZip.ZipObject("object")));
            // Zipping null gives null rather than an empty archive.
            Assert.Null(SimpleSharpZip.ZipObject(null));

            var table = new DataTable("t");
            table.Columns.Add("n", typeof(int));
            table.Rows.Add(5);
            var set = new DataSet();
            set.Tables.Add(table);
            // The DataSet goes through with a password and the DataTable without one; in both, the
            // first row's n must come back as 5.
            Assert.Equal(5, SimpleSharpZip.UnZipDataSet(SimpleSharpZip.ZipDataSet(set, "pw"), "pw").Tables[0].Rows[0]["n"]);
            Assert.Equal(5, SimpleSharpZip.UnZipDataTable(SimpleSharpZip.ZipDataTable(table)).Rows[0]["n"]);
        }

        [Fact]
        public void ZipOfAnotherEntryIsInvalidData()
        {
            var ms = new MemoryStream();
            // Disposing the ZipOutputStream finishes the archive, and MemoryStream.ToArray still
            // works after the stream is closed.
            using (var zos = new ZipOutputStream(ms))
            {
                zos.PutNextEntry(new ZipEntry("other"));
                zos.Write(Text("x"), 0, 1);
            }
            // The archive's only entry is named "other", and UnZip of bytes must reject it with
            // its own InvalidDataException.
            Assert.Throws<SimpleSharpZip.InvalidDataException>(() => SimpleSharpZip.UnZip(ms.ToArray()));
        }

        [Fact]
        public void DeflateGZipAndBZip2()
        {
            // 1000 identical characters compress well, so the GZip output must be shorter than the
            // input.
            byte[] data = Text(new string('z', 1000));
            Assert.Equal(data, SimpleSharpZip.Inflate(SimpleSharpZip.Deflate(data)));
            Assert.Equal(data, SimpleSharpZip.UnGZip(SimpleSharpZip.GZip(data)));
            Assert.True(SimpleSharpZip.GZip(data).Length < data.Length);

            string file = _temp.File("big.txt");
            File.WriteAllBytes(file, data);
            // GZip and BZip2 of a file write file.gz and file.bz2 beside it; the original is
            // deleted before each decompression, so each one must recreate it.
            SimpleSharpZip.GZip(file);
            SimpleSharpZip.BZip2(file);
            File.Delete(file);
            SimpleSharpZip.UnGZip(file + ".gz");
            Assert.Equal(data, File.ReadAllBytes(file));
            File.Delete(file);
            SimpleSharpZip.UnBZip2(file + ".bz2");
            Assert.Equal(data, File.ReadAllBytes(file));
        }

        [Fact]
        public void FrameworkGZipAndDeflateOfBytesAndStreams()
        {
            byte[] data = Text("framework compression framework compression");
            Assert.Equal(data, SimpleZip.UnGZip(SimpleZip.GZip(data)));
            Assert.Equal(data, SimpleZip.UnDeflate(SimpleZip.Deflate(data)));

            var gz = (MemoryStream)SimpleZip.UnGZip(SimpleZip.GZip(new MemoryStream(data)));
            Assert.Equal(data, gz.ToArray());
            var df = (MemoryStream)SimpleZip.UnDeflate(SimpleZip.Deflate(new MemoryStream(data)));
            Assert.Equal(data, df.ToArray());
            // Bytes that are not in GZip format must fail to decompress.
            Assert.ThrowsAny<Exception>(() => SimpleZip.UnGZip(data));

            // A stream may return fewer bytes than asked for in one Read.
            Assert.Equal(data, ((MemoryStream)SimpleZip.UnGZip(SimpleZip.GZip(new ShortReads(data)))).ToArray());
            Assert.Equal(data, ((MemoryStream)SimpleZip.UnDeflate(SimpleZip.Deflate(new ShortReads(data)))).ToArray());
        }

        class ShortReads : MemoryStream
        {
            public ShortReads(byte[] data) : base(data) { }
            /// <summary>
            /// Caps every Read at 5 bytes.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 5)); }
        }
    }
}
