/*
 * Tests SimpleExcelExport, which writes data as HTML that Excel reads, in UTF-16, and
 * SimpleFileLog, which appends text lines to a file. Each test gets its own TempFolder, removed in
 * Dispose. People has a string, an int, a column to hide and a DateTime, with one row holding HTML
 * special characters and one holding nulls.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

namespace SimpleControls.Tests
{
    public class ExportLogTests : IDisposable
    {
        readonly TempFolder _temp = new TempFolder();

        public void Dispose() { _temp.Dispose(); }

        static DataTable People()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Age", typeof(int));
            table.Columns.Add("Secret", typeof(string));
            table.Columns.Add("Born", typeof(DateTime));
            table.Rows.Add("Ann <&>", 31, "hidden value", new DateTime(2000, 1, 2));
            table.Rows.Add("Bob", DBNull.Value, "x", DBNull.Value);
            return table;
        }

        [Fact]
        public void TableIsExportedAsExcelHtml()
        {
            string file = _temp.File("people.xls");
            // Besides the file, it takes a header caption, the column to leave out and a title;
            // the title spans the three columns left, the other headers are upper-cased column
            // names, and the int cell carries x:num so Excel treats it as a number.
            SimpleExcelExport.Export(People(), file, "Full name", "secret", "People");

            string html = File.ReadAllText(file, Encoding.Unicode);
            Assert.Contains("<td colspan='3' class=\"sheader\">People</td>", html);
            Assert.Contains("<td class=\"sheader\">Full name</td>", html);
            Assert.Contains("<td class=\"sheader\">AGE</td>", html);
            Assert.DoesNotContain("hidden value", html);
            Assert.DoesNotContain("SECRET", html);
            Assert.Contains("Ann &lt;&amp;&gt;", html);
            Assert.Contains("class=\"sint\" x:num=\"31\" >31</td>", html);
            // DateTime values are written as OLE Automation numbers, as ToOADate gives them.
            Assert.Contains(">" + new DateTime(2000, 1, 2).ToOADate() + "</td>", html);
        }

        [Fact]
        public void CustomHeaderRowsAndOtherSources()
        {
            var table = People();
            string file = _temp.File("custom.xls");
            // A DataView works as the source; the last argument 1 turns the first data row into
            // the header row, so its values become headers, no column names appear, and the next
            // row stays as data.
            SimpleExcelExport.Export(new DataView(table), file, (string)null, null, null, 1);
            string html = File.ReadAllText(file, Encoding.Unicode);
            Assert.Contains("<td class=\"sheader\">Ann &lt;&amp;&gt;</td>", html);
            Assert.DoesNotContain("NAME", html);
            Assert.Contains("<td class=\"stext\" >Bob</td>", html);

            var set = new DataSet();
            set.Tables.Add(table);
            // A DataSet exports its table with the usual column-name headers, while a source of
            // any other kind throws ApplicationException.
            SimpleExcelExport.Export(set, file, null, null, null);
            Assert.Contains("<td class=\"sheader\">NAME</td>", File.ReadAllText(file, Encoding.Unicode));
            Assert.Throws<ApplicationException>(() => SimpleExcelExport.Export("not data", file, null, null, null));
        }

        [Fact]
        public void LogLinesAreAppendedWithTime()
        {
            string file = _temp.File("app.log");
            var log = new SimpleFileLog(file);
            // WriteLine formats like string.Format and, while AutoLogTime is on, puts the time and
            // " - " before the text.
            log.WriteLine("started {0}", 1);
            log.AutoLogTime = false;
            log.WriteLine("plain");
            log.Close();
            // Close leaves IsReady false; Open appends to the same file instead of overwriting it,
            // which is why three lines are read back.
            Assert.False(log.IsReady);

            log.Open();
            // Write takes four format arguments and, with AutoLogTime still off, adds no time.
            log.Write("{0}-{1}-{2}-{3}", "a", "b", "c", "d");
            log.Close();

            string[] lines = File.ReadAllLines(file);
            Assert.Equal(3, lines.Length);
            Assert.EndsWith(" - started 1", lines[0]);
            Assert.True(DateTime.TryParse(lines[0].Substring(0, lines[0].Length - " - started 1".Length), out _));
            Assert.Equal("plain", lines[1]);
            Assert.Equal("a-b-c-d", lines[2]);
        }
    }
}
