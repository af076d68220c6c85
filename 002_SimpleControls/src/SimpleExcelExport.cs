/*
 * Exports a DataSet, DataTable or DataView to a file that Excel opens as a spreadsheet: an HTML
 * table written in UTF-16 with Excel-specific mso-number-format styles and x:num attributes. The
 * string overloads split comma-separated header and hidden-column lists and pass the arrays on to
 * the main overload. The main overload resolves the table with GetTable, builds the set of hidden
 * column names, then writes an optional caption row, an optional title row and one row per record.
 * The column style classes chosen while the title row is built are reused for every data cell, and
 * customHeaderRows makes the first records render as header cells in place of the title row.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Collections;
using System.Net;

namespace SimpleControls
{
    /// <summary>
    /// Export danych do pliku Excela. Plik wynikowy nie przechowuje żadnych formuł, 
    /// ponieważ jest to plik zawierający wyłącznie zmienione znaczniki html'owe.
    /// 
    /// HTML, dzięki odpowiednim znacznikom, zostaje zinterpretowany przez Excela jako plik arkusza kalkulacyjnego.
    /// </summary>
    public class SimpleExcelExport
    {
        /// <summary>
        /// With zero custom header rows the title row of column descriptions is always written.
        /// </summary>
        public static void Export(object data, 
            string fileName, string headerString, string hiddenFields, string caption)
        {
            Export(data, fileName, headerString, hiddenFields, caption, 0);
        }

        /// <summary>
        /// Both lists are split on commas without trimming, so "Name, Age" yields the header " Age"
        /// with a leading space; hidden names are trimmed later.
        /// </summary>
        public static void Export(object data,
            string fileName, string headerString, string hiddenFields, string caption, int customHeaderRows)
        {
            char[] sep = { ',' };
            string[] header, hidden;

            //utworzenie tablicy zawierającej opisy kolejnych kolumn
            if (!string.IsNullOrEmpty(headerString))
                header = headerString.Split(sep);
            else
                header = new string[0];

            //utworzenie tablicy zawierającej nazwy kolumn do ukrycia
            if (!string.IsNullOrEmpty(hiddenFields))
                hidden = hiddenFields.Split(sep);
            else
                hidden = new string[0];

            Export(data, fileName, header, hidden, caption, customHeaderRows);
        }
        

        /// <summary>
        /// Export danych do pliku Excel'a.
        /// 
        /// Nazwy kolumn:
        /// W przypadku ustalenia liczby startowych wierszy niestandardowych, 
        /// pierwszy wiersz z danymi zawiera opisy kolumn.
        /// W innyhm przypadku wyświetlane są dostarczone opisy kolumn.
        /// 
        /// W przypadku nie dostarczenia nazw - wyświetlane są 
        /// oryginalne nazwy dostarczone przez źródło danych.
        /// </summary>
        /// <param name="data">Dane w postaci DataSet, DataTable lub DataView.</param>
        /// <param name="headerArray">Opisy kolumn.</param>
        /// <param name="hiddenFieldsArray">Nazwy kolumn do ukrycia.</param>
        /// <param name="caption">Tytuł umieszczony oddzdolnie Excel'a.</param>
        /// <param name="customHeaderRows">Liczba wstępnych wierszy nie z danymi.</param>
        public static void Export(object data,
            string fileName, string[] headerArray, string[] hiddenFieldsArray, string caption, int customHeaderRows)
        {
            // Declared outside the try so the finally block can close a writer left open by an
            // exception.
            StreamWriter sw = null;
            try
            {
                // GetTable returns null for any other input type, which ends the export with "No
                // data found".
                DataTable dt = GetTable(data);
                if (dt == null)
                    throw new ApplicationException("No data found");

                // The file is overwritten, and Encoding.Unicode (UTF-16) matches the charset
                // declared in the META tag below.
                sw = new StreamWriter(fileName, false, Encoding.Unicode);

                sw.WriteLine("<html><head>");
                sw.WriteLine("<META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-16\">");
                sw.WriteLine("</head><body>");
                //style definition
                sw.WriteLine("<style>\n<!--");
                sw.WriteLine(".stable { font-family:Tahoma,sans-serif,Verdana,Arial; font-size:10pt; }");
                sw.WriteLine(".sheader { font-family:Tahoma,sans-serif,Verdana,Arial; text-align:left; background:silver; }");
                // The "@" format makes Excel keep string cells as text, so values such as
                // leading-zero codes are not converted to numbers.
                sw.WriteLine(".stext { mso-number-format:\"\\@\"; }");
                sw.WriteLine(".sdate { mso-number-format:\"yyyy\\/mm\\/dd\"; text-align:center; }");
                sw.WriteLine(".snum { mso-number-format:\"\\#\\,\\#\\#0\\.00####_ \"; text-align:right; }");
                sw.WriteLine(".sint { mso-number-format:\"\\#\\,\\#\\#0_ \"; text-align:right; }");
                sw.WriteLine("-->\n</style>");

                //table definition part
                sw.WriteLine("<table cellpadding=0 cellspacing=0 border=1 class=\"stable\">");
                //classes to apply to cws cells
                string[] classes = new string[dt.Columns.Count];
                // A null header list behaves like an empty one, so every column falls back to its
                // own name.
                if (headerArray == null)
                    headerArray = new string[0];

                //lista nazw kolumn, które mają nie być wyświetlane (aby z nich skorzystać w późniejszych operacjach)
                Hashtable hidden = new Hashtable();
                if (hiddenFieldsArray == null)
                    hiddenFieldsArray = new string[0];
                // Hidden names are stored trimmed and uppercased, and only when IndexOf finds the
                // column and it is not already present, so hidden.Count counts distinct existing
                // hidden columns; with 5 columns and hidden "id,ID" one entry is stored and the
                // caption spans 4 cells.
                for (int j = 0; j < hiddenFieldsArray.Length; j++)
                {
                    if (!string.IsNullOrEmpty(hiddenFieldsArray[j]))
                    {
                        string ln = hiddenFieldsArray[j].Trim().ToUpper();


                        if (dt.Columns.IndexOf(ln) >= 0 && !hidden.ContainsKey(ln))
                            hidden.Add(ln, ln);
                    }
                }
                // The caption is HTML-encoded and spans only the visible columns.
                DataColumnCollection cols = dt.Columns;

                if (!string.IsNullOrEmpty(caption))
                {
                    sw.WriteLine(string.Format("<tr><td colspan='{0}' class=\"sheader\">{1}</td></tr>", cols.Count - hidden.Count, WebUtility.HtmlEncode(caption)));
                }

                //nie stosowanie własnych opisów nagłówków
                bool titleRow = customHeaderRows < 1;
                //Column classes are set for every export, the title row only without custom header rows.
                //Title row
                if (titleRow) sw.WriteLine("<tr>");
                // Classes are assigned only to visible columns; hidden columns keep null, which is
                // never read because the data loop applies the same hidden filter.
                for (int i = 0; i < dt.Columns.Count; i++)
                    //jeśli kolumna nie jest hidden, to wyświetl ją 
                    if (!hidden.ContainsKey(dt.Columns[i].ColumnName.ToUpper()))
                    {
                        string hdr = string.Empty;

                        switch (dt.Columns[i].DataType.ToString())
                        {
                            case "System.Char":
                            case "System.String":
                                classes[i] = "stext";
                                break;
                            case "System.DateTime":
                                classes[i] = "sdate";
                                break;
                            case "System.Single":
                            case "System.Double":
                            case "System.Decimal":
                                classes[i] = "snum";
                                break;
                            case "System.Int16":
                            case "System.Int32":
                            case "System.Int64":
                            case "System.UInt16":
                            case "System.UInt32":
                            case "System.UInt64":
                                classes[i] = "sint";
                                break;
                            default:
                                classes[i] = string.Empty;
                                break;
                        }

                        // Header entries are matched by column position in the full table, hidden
                        // columns included: with columns Id, Name, Age, Id hidden and headers
                        // ",Nazwa,Wiek", Name is labelled Nazwa. A missing or empty entry falls
                        // back to the uppercased column name.
                        if (headerArray.Length > i)
                            hdr = WebUtility.HtmlEncode(headerArray[i]);
                        if (string.IsNullOrEmpty(hdr))
                            hdr = WebUtility.HtmlEncode(dt.Columns[i].ColumnName.ToUpper());
                        if (titleRow) sw.WriteLine("\t<td class=\"sheader\">" + hdr + "</td>");
                    }
                if (titleRow) sw.WriteLine("</tr>");

                // Each record becomes one row, with columns filtered exactly as in the title row.
                for (int idxRecord = 0; idxRecord < dt.Rows.Count; idxRecord++)
                {
                    //open row
                    sw.WriteLine("<tr>");

                    for (int idxColumn = 0; idxColumn < dt.Columns.Count; idxColumn++)
                        //jeśli kolumna nie jest hidden, to wyświetl ją 
                        if (!hidden.ContainsKey(dt.Columns[idxColumn].ColumnName.ToUpper()))
                        {
                            string value;
                            //whether number is a string
                            bool isNum = false;
                            switch (dt.Columns[idxColumn].DataType.ToString())
                            {
                                // Dates are written as OLE Automation serial numbers, which the
                                // sdate number format shows as dates; DBNull becomes an empty
                                // cell.
                                case "System.DateTime":
                                    if (!Convert.IsDBNull(dt.Rows[idxRecord][idxColumn]))
                                        value = Convert.ToDateTime(dt.Rows[idxRecord][idxColumn]).ToOADate().ToString();
                                    else
                                        value = "";
                                    break;
                                // Only these types also get an x:num attribute carrying the same
                                // text; Int16, UInt16, Single and Double still get a numeric class
                                // but no x:num.
                                case "System.Decimal":
                                case "System.Int32":
                                case "System.Int64":
                                case "System.UInt32":
                                case "System.UInt64":
                                    isNum = true;
                                    // Passes the cell and an empty string as the fallback to
                                    // SimpleUtils.IfNull to obtain the cell text.
                                    value = SimpleUtils.IfNull(dt.Rows[idxRecord][idxColumn], string.Empty);
                                    break;
                                // Binary cells are decoded as UTF-8 text; a null or DBNull value
                                // fails the cast and gives an empty cell.
                                case "System.Byte[]":
                                    byte[] buffer = dt.Rows[idxRecord][idxColumn] as byte[];
                                    if (buffer == null)
                                        value = string.Empty;
                                    else
                                        value = Encoding.UTF8.GetString(buffer);
                                    break;
                                default:
                                    value = SimpleUtils.IfNull(dt.Rows[idxRecord][idxColumn], string.Empty);
                                    break;
                            }
                            // Encoding happens once here, so both the cell text and the x:num
                            // attribute carry the encoded value.
                            value = WebUtility.HtmlEncode(value);
                            // The first customHeaderRows records are styled as header cells: with
                            // customHeaderRows = 2, records 0 and 1 use sheader and record 2
                            // onward uses the column classes.
                            if (customHeaderRows > 0 && (idxRecord + 1) <= customHeaderRows)
                            {
                                sw.WriteLine("\t<td class=\"sheader\">" + value + "</td>");
                            }
                            else
                            {
                                //format data and write cell
                                sw.WriteLine(
                                    "\t<td" +
                                    (classes[idxColumn] == string.Empty ? "" : " class=\"" + classes[idxColumn] + "\" ") +
                                    (isNum ? "x:num=\"" + value + "\" " : "") + ">" +
                                    value +
                                    "</td>");
                            }
                        }
                    //close row
                    sw.WriteLine("</tr>");
                }

                //close table and html
                sw.WriteLine("</table>");
                sw.WriteLine("</body></html>");


                sw.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both success and failure, so the file handle is released even when
                // writing throws.
                if (sw != null)
                    sw.Close();
            }
        }
        /// <summary>
        /// A DataSet contributes only its first table; a DataView is copied with ToTable, which
        /// keeps the view's filter and sort; any other input returns null.
        /// </summary>
        protected static DataTable GetTable(object data)
        {
            DataTable result = null;
            if (data is DataSet)
                result = ((DataSet)data).Tables[0];
            else if (data is DataTable)
                result = (DataTable)data;
            else if (data is DataView)
                result = ((DataView)data).ToTable();

            return result;
        }
    }
}
