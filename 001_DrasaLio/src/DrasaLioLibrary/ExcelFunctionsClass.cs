/*
 * Moves tabular data between DataTable objects and xlsx worksheets using EPPlus, and converts .NET
 * numeric format strings into Excel number-format codes. On export, ExportDataTableToExcelXLSX
 * creates a sheet named after the table and passes it to ExportDataTableToExcelPackage. That
 * method loads the table at A1, gives date columns a date format, and replaces headers it locates
 * through FindColumnAddress. On import, row 1 supplies the column names and the later rows supply
 * the values. The two append methods copy the first worksheet of one workbook stream into another.
 */
using System.Data;
using System.Globalization;
using System.Text;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace DrasaLio.Library
{
    public static class ExcelFunctions
    {
        /// <summary>
        /// The package is bound to the path, so Save writes the single new sheet to that file. No
        /// caption overrides are passed.
        /// </summary>
        public static void ExportDataTableToExcelXLSX(DataTable table, string path)
        {
            var newPackage = new ExcelPackage(new FileInfo(path));

            ExportDataTableToExcelPackage(newPackage.Workbook.Worksheets.Add(table.TableName), table, null);

            newPackage.Save();
        }

        /// <summary>
        /// Because the header row is loaded at A1, data rows fill sheet rows 2 to Rows.Count+1, and
        /// DataColumn ordinal k lands in sheet column k+1. columnCaptions maps a table column name
        /// to the header text that replaces it.
        /// </summary>
        public static void ExportDataTableToExcelPackage(ExcelWorksheet worksheet, DataTable table, Dictionary<string,string>? columnCaptions)
        {
            ExcelRange cell = worksheet.Cells;

            cell["A1"].LoadFromDataTable(table, true);

            var datarows = table.Rows.Count;
            
            // A column is picked if it is typed DateTime or its name contains "Date", matched
            // case-sensitively. For example, a third column "OrderDate" has Ordinal 2, so i = 3
            // (column C).
            foreach (var i in table.Columns.Cast<DataColumn>().Where(d => d.DataType == typeof(DateTime) || d.ColumnName.Contains("Date")).Select(d => d.Ordinal + 1))
            {
                // The range covers only the data rows (2 to datarows+1), so the header cell keeps
                // its text format.
                worksheet.Cells[2, i, datarows + 1, i].Style.Numberformat.Format = "yyyy-MM-dd";
            }

            if(columnCaptions != null)
            {
                // This runs after the load, so the lookup matches the original table column names
                // in row 1.
                foreach(var columnName in columnCaptions.Keys)
                {
                    var address = FindColumnAddress(worksheet, columnName);
                    worksheet.Cells[address].Value = columnCaptions[columnName];
                }
            }
        }


        /// <summary>
        /// Scans row 1 from column 1 to the used range's last column and compares each cell's
        /// string value exactly with columnName. Returns the first match's address, such as "C1",
        /// or null when nothing matches.
        /// </summary>
        public static string FindColumnAddress(ExcelWorksheet sheet, string columnName)
        {
            var rowCount = sheet.Dimension.End.Row;
            var colCount = sheet.Dimension.End.Column;
            var firstRow = sheet.Cells[1, 1, 1, colCount];

            for (var col = 1; col <= colCount; col++)
            {
                if (firstRow[1, col].Address != "" && firstRow[1, col].Value != null && firstRow[1, col].Value.ToString() == columnName)
                {
                    return firstRow[1, col].Address;
                }
            }
            return null;
        }

        /// <summary>
        /// Drops an optional "{0:...}" wrapper, then picks a branch by the first letter, using the
        /// current culture. With "$" as the symbol and CurrencyPositivePattern 0, "{0:C2}" gives
        /// "$#,##0.00". "D5" gives "00000". "F" with two culture digits gives "#0.00". "P1" with
        /// PercentPositivePattern 1 gives "#0.0%". Any other string passes through unchanged.
        /// </summary>
        public static string ConvertNETFormatToExcelFormat(string format)
        {
            string c = format;
            if (format.StartsWith("{0:"))
            {
                // Removes the three-character "{0:" prefix and the last character, so "{0:N2}"
                // becomes "N2".
                c = format.Substring(3, format.Length - 4);
            }
            //convert to equivalent excel format
            NumberFormatInfo n = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
            StringBuilder s = new StringBuilder();

            // c must be non-empty, because Substring(0, 1) throws on an empty string.
            if (c.Substring(0, 1).ToUpper() == "C")
            { //currency 
                // Patterns 0 ("$n") and 2 ("$ n") put the symbol first. Patterns 1 and 3 are
                // appended after the digits below.
                switch (n.CurrencyPositivePattern)
                {
                    case 0: s.Append(n.CurrencySymbol); break;
                    case 2: s.Append(n.CurrencySymbol + " "); break;
                }

                s.Append("#,##0"); //default 
                int d = n.CurrencyDecimalDigits;
                if (c.Length > 1)
                {
                    // A precision specifier overrides the culture's digit count. A non-numeric
                    // suffix makes Convert.ToInt32 throw FormatException.
                    d = Convert.ToInt32(c.Substring(1));
                }
                if (d > 0)
                {
                    s.Append(".");
                    for (int i = 0; i < d; i++)
                    {
                        s.Append("0");
                    }
                }
                switch (n.CurrencyPositivePattern)
                {
                    case 1: s.Append(n.CurrencySymbol); break;
                    case 3: s.Append(" " + n.CurrencySymbol); break;
                }
            }
            else if (c.Substring(0, 1).ToUpper() == "D")
            { //decimal
                // A count pads to that many zeros, so "D3" gives "000". "D" alone gives "0".
                if (c.Length > 1)
                {
                    int i2 = Convert.ToInt32(c.Substring(1));
                    for (int j = 0; j < i2; j++)
                    {
                        s.Append("0");
                    }
                }
                else
                {
                    s.Append("0");
                }
            }
            else if (c.Substring(0, 1).ToUpper() == "F")
            { //fixed
                s.Append("#0");
                int d = n.NumberDecimalDigits;
                if (c.Length > 1)
                {
                    d = Convert.ToInt32(c.Substring(1));
                }
                if (d > 0)
                {
                    s.Append(".");
                    for (int i = 0; i < d; i++)
                    {
                        s.Append("0");
                    }
                }
            }
            else if (c.Substring(0, 1).ToUpper() == "P")
            {//percentage
                // Patterns 2 and 3 put the percent symbol before the number. Patterns 0 and 1 are
                // appended after it below.
                switch (n.PercentPositivePattern)
                {
                    case 2: s.Append(n.PercentSymbol); break;
                    case 3: s.Append(n.PercentSymbol + " "); break;
                }

                s.Append("#0");
                int d = n.PercentDecimalDigits;
                if (c.Length > 1)
                {
                    d = Convert.ToInt32(c.Substring(1));
                }
                if (d > 0)
                {
                    s.Append(".");
                    for (int i = 0; i < d; i++)
                    {
                        s.Append("0");
                    }
                }
                switch (n.PercentPositivePattern)
                {
                    case 0: s.Append(" " + n.PercentSymbol); break;
                    case 1: s.Append(n.PercentSymbol); break;
                }
            }
            else
            {
                s.Append(c);
            }

            c = s.ToString();
            return c;
        }

        public static DataTable ImportExcelXLSXToDataTable(string path, int worksheetposition)
        {
            var package = new ExcelPackage(new FileInfo(path));
            // worksheetposition goes straight to the Worksheets indexer.
            ExcelWorksheet worksheet = package.Workbook.Worksheets[worksheetposition];

            return ImportDataTableFromExcelPackage(worksheet);
        }

        /// <summary>
        /// Column names come from row 1, and a null header becomes "". A duplicate non-empty header
        /// makes Columns.Add throw DuplicateNameException.
        /// </summary>
        public static DataTable ImportDataTableFromExcelPackage(ExcelWorksheet worksheet)
        {
            DataTable dataTable = new DataTable();

            var start = worksheet.Dimension.Start;
            var end = worksheet.Dimension.End;

            var firstRow = start.Row + 1;
            var lastRow = end.Row;

            for (int col = start.Column; col <= end.Column; col++)
            {
                //Add the first row value to the column name
                var columnName = worksheet.Cells[1, col].Value;

                var columnValue = worksheet.Cells[2, col].Value;
                // The column type starts as the type of the row-2 value, or object when that cell
                // is empty. For example, doubles 1.5 and 2.0 keep the type double, but a single
                // text cell switches the column to object.
                var columnType = columnValue?.GetType() ?? typeof(object);
                //A column whose rows hold values of different types takes them as objects, so that none is lost
                for (var row = firstRow; row <= lastRow; row++)
                {
                    var value = worksheet.Cells[row, col].Value;
                    if (value != null && value.GetType() != columnType)
                    {
                        columnType = typeof(object);
                    }
                }
                dataTable.Columns.Add(columnName?.ToString() ?? "", columnType);
            }

            for (var row = firstRow; row <= lastRow; row++)
            {
                var dataRow = dataTable.NewRow();
                // colIndex counts from 0 on its own, so sheet column start.Column fills DataTable
                // column 0.
                var colIndex = 0;

                for (var col = start.Column; col <= end.Column; col++)
                {
                    try
                    {
                        var value = worksheet.Cells[row, col].Value;
                        if (value == null)
                        {
                            // Null cells become DBNull. If a value is rejected, the field keeps
                            // its default, and colIndex has already advanced, so later cells still
                            // reach their own columns.
                            dataRow[colIndex++] = DBNull.Value;
                        }
                        else
                        {
                            dataRow[colIndex++] = value;
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }
    
        /// <summary>
        /// The worksheet from stream2 is copied into stream1's workbook under name, and the
        /// combined workbook is written to a new MemoryStream. stream1 itself is not written.
        /// </summary>
        public static MemoryStream AppendExcelDocument(Stream stream1, Stream stream2, string name)
        {
            ExcelPackage package1 = new ExcelPackage(stream1);

            ExcelPackage package2 = new ExcelPackage(stream2);
            package1.Workbook.Worksheets.Add(name, package2.Workbook.Worksheets[0]);

            var contents = new MemoryStream();
            package1.SaveAs(contents);
            return contents;
        }

        /// <summary>
        /// Works like AppendExcelDocument, but then overwrites stream1 with the combined workbook.
        /// stream1 must therefore support SetLength and writing, and it is left positioned at its
        /// end.
        /// </summary>
        public static void AppendExcelDocumentInPlace(Stream stream1, Stream stream2, string name)
        {
            ExcelPackage package1 = new ExcelPackage(stream1);

            ExcelPackage package2 = new ExcelPackage(stream2);
            package1.Workbook.Worksheets.Add(name, package2.Workbook.Worksheets[0]);

            var contents = new MemoryStream();
            package1.SaveAs(contents);
            //Set the stream length to zero to clear the content.
            stream1.SetLength(0);

            // The stream is rewound so CopyTo starts from the first byte of the saved workbook.
            contents.Seek(0, SeekOrigin.Begin);
            contents.CopyTo(stream1);
        }
    }
}
