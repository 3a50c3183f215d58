using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace MireRex.SSMSTools2012.DataAccess
{
    /// <summary>
    /// Runs select scripts on a SQL Server and turns their rows into objects.
    /// </summary>
    public class DbController : IDisposable
    {
        private SqlConnection _connection = null;
        private bool _isDisposed = false;

        public DbController(string ConnectionString)
        {
            this._connection = new SqlConnection(ConnectionString);
        }

        /// <summary>
        /// Runs the script and returns a new T for each row of the first result set that has
        /// columns (the scripts may fill temporary tables first). Values are passed to the script
        /// as the parameters @p0, @p1, ...
        /// </summary>
        public List<T> ToList<T>(string Sql, params object[] Values) where T : IDbDefault, new()
        {
            List<T> result = new List<T>();

            try
            {
                if (this._connection.State != ConnectionState.Open)
                {
                    this._connection.Open();
                }

                using (SqlCommand command = new SqlCommand(Sql, this._connection))
                {
                    command.CommandTimeout = 0;
                    for (int i = 0; Values != null && i < Values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, Values[i] ?? DBNull.Value);
                    }

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.FieldCount == 0 && reader.NextResult())
                        {
                        }

                        while (reader.FieldCount > 0 && reader.Read())
                        {
                            result.Add(DbController.ToItem<T>(reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Fills a new T from the current row through its SelectFields.
        /// </summary>
        private static T ToItem<T>(IDataRecord Record) where T : IDbDefault, new()
        {
            T item = new T();

            foreach (DbFieldAttribute field in ((IDbDefault)item).SelectFields)
            {
                PropertyInfo property = typeof(T).GetProperty(field.PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                object value = Record[field.FieldName];

                if (value == DBNull.Value)
                {
                    value = field.DefaultValue;
                }

                if (value != null && !property.PropertyType.IsInstanceOfType(value))
                {
                    value = Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                }

                property.SetValue(item, value, null);
            }

            return item;
        }

        public void Dispose()
        {
            if (!this._isDisposed)
            {
                this._isDisposed = true;
                this._connection.Dispose();
            }
        }
    }
}
