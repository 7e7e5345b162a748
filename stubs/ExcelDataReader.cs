// STAND-IN for ExcelDataReader 2.x (namespace Excel), which NuGet no longer serves. The reading is handed on to
// NuGet's ExcelDataReader 3.6.0; the DataSet is built here, one table a sheet, columns named Column1, Column2...
// as 2.x named them.
using System;
using System.Data;
using System.IO;

namespace Excel
{
    public enum ReadOption
    {
        Strict,
        Loose
    }

    public interface IExcelDataReader : IDisposable
    {
        bool IsFirstRowAsColumnNames { get; set; }

        DataSet AsDataSet();

        void Close();
    }

    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateBinaryReader(Stream fileStream, ReadOption readOption)
        {
            return new BinaryExcelReader(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }
    }

    internal class BinaryExcelReader : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader reader;

        public BinaryExcelReader(ExcelDataReader.IExcelDataReader reader)
        {
            this.reader = reader;
        }

        public bool IsFirstRowAsColumnNames { get; set; }

        /// <summary>
        /// IsFirstRowAsColumnNames is ignored here: the first row always stays data, and columns
        /// are Column1, Column2…, whereas ExcelDataReader 2.x takes the first row as column names
        /// when the flag is set.
        /// </summary>
        public DataSet AsDataSet()
        {
            DataSet result = new DataSet();
            do
            {
                DataTable sheet = new DataTable(reader.Name);
                while (reader.Read())
                {
                    while (sheet.Columns.Count < reader.FieldCount)
                    {
                        sheet.Columns.Add("Column" + (sheet.Columns.Count + 1), typeof(object));
                    }
                    object[] values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = reader.GetValue(i);
                    }
                    sheet.Rows.Add(values);
                }
                result.Tables.Add(sheet);
            }
            while (reader.NextResult());
            return result;
        }

        public void Close()
        {
            reader.Close();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
