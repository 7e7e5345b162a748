/*
 * Turns any list into a one-table DataSet by reading, through reflection, the public instance
 * properties of the given type.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace Jalsano.Framework.Utils
{
    public static class ListConvertor
    {
        /// <summary>
        /// One table named after the item type, a column for each of its public properties, a row for each item.
        /// </summary>
        public static DataSet ConvertToDataSet(Type itemType, IList items)
        {
            DataTable table = new DataTable(itemType.Name);
            PropertyInfo[] properties = itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo property in properties)
            {
                // DataTable columns can't take Nullable<T>, so an int? property becomes an int
                // column, and a null value is stored as DBNull below.
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }
            // An empty list gives a table with its columns and no rows; every item is read through
            // the properties of itemType.
            foreach (object item in items)
            {
                DataRow row = table.NewRow();
                foreach (PropertyInfo property in properties)
                {
                    row[property.Name] = property.GetValue(item, null) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }
    }
}
