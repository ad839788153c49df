/*
 * Extension methods that convert loose values to int or decimal, move a date to the last second of
 * its day, and copy a list of objects into a DataTable. Each method passes any exception through
 * Excecao.LancarExcecao.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class Conversor
    {
        /// <summary>
        /// null and values whose ToString is empty give 0; the rest go to Convert.ToInt32, so the
        /// double 2.5 rounds to even as 2, while the text "2.5" or "abc" throws.
        /// </summary>
        public static int ToInt(this object num)
        {
            try
            {
                if (num == null || string.IsNullOrEmpty(num.ToString()))
                {
                    return 0;
                }

                return Convert.ToInt32(num);
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }

        }

        /// <summary>
        /// Same empty-to-zero rule, then Convert.ToDecimal, which parses strings with the current
        /// culture.
        /// </summary>
        public static decimal ToDecimal(this object num)
        {
            try
            {
                if (num == null || string.IsNullOrEmpty(num.ToString()))
                {
                    return 0;
                }

                return Convert.ToDecimal(num);
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);

            }
        }


        /// <summary>
        /// Adiciona o horario max de um dia
        /// </summary>
        /// <param name="data">Data até 23:59:59</param>
        /// <returns>Retorna a data de fim</returns>
        public static DateTime ToDataFim(this DateTime data)
        {
            try
            {
                // The time becomes 23:59:59 with zero milliseconds and DateTimeKind Unspecified,
                // so a value at 23:59:59.5 on that day is still later than the result.
                return new DateTime(data.Year, data.Month, data.Day, 23, 59, 59);
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }

        public static DataTable ToDataTable<T>(this IList<T> listaDados)
        {
            try
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
                DataTable table = new DataTable();

                for (int i = 0; i < props.Count; i++)
                {
                    PropertyDescriptor prop = props[i];
                    // Nullable types are unwrapped because DataTable columns cannot be
                    // Nullable<T>; int? becomes an int column that holds DBNull for null.
                    table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
                }

                foreach (T item in listaDados)
                {
                    DataRow row = table.NewRow();

                    foreach (PropertyDescriptor prop in props)
                    {
                        // Null property values are stored as DBNull.Value, which every column
                        // accepts.
                        row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                    }

                    table.Rows.Add(row);
                }

                return table;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }




    }
}
