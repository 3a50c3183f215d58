/*
 * Shows one table's details read straight from the database. StartWindow opens a single
 * connection, runs the main script and fills the labels from its first row, then runs the seven
 * list scripts through ReadRows, which maps each row onto a new model object by column name, and
 * binds each list to its grid. The connection is closed before the window is shown, so the window
 * works only on data already read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows;
using MireRex.SSMSTools2012.UI.Support;
using MireRex.SSMSTools2012.UI.TableInformationModel;

namespace MireRex.SSMSTools2012.UI
{
    /// <summary>
    /// Interaction logic for frmTableInformation.xaml
    /// </summary>
    public partial class frmTableInformation : Window
    {
        private Microsoft.VisualStudio.Shell.Package _package;

        public frmTableInformation()
        {
            InitializeComponent();
        }

        private IServiceProvider ServiceProvider { get { return _package; } }

        /// <summary>
        /// Runs the eight scripts for the table and shows their rows; the scripts take the names
        /// as the parameters @Schema and @Table. An unknown table throws before the window opens.
        /// </summary>
        public void StartWindow(Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon, string ConnectionString, string Schema, string Table, string MainTableInformation, string Columns, string PrimaryKey, string ForeignKeys, string CheckConstraints, string Indexes, string IndexesColumns, string Triggers)
        {
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon, ServiceProvider);

            // One connection serves every script; each reader is disposed before the next command
            // runs, which a single SqlConnection needs since it allows only one open reader at a
            // time unless MARS is on.
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (SqlCommand command = TICommand.Create(MainTableInformation, connection, Schema, Table))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Only the first row is used; any further rows are ignored.
                    if (!reader.Read())
                    {
                        throw new Exception(string.Format("The table [{0}].[{1}] was not found.", Schema, Table));
                    }

                    // The labels get the raw values; a column name missing from the result makes
                    // the reader indexer throw.
                    lblTableSchema.Content = reader["TableSchema"];
                    lblTableName.Content = reader["TableName"];
                    lblTableType.Content = reader["TableType"];
                    lblCreateDate.Content = reader["CreateDate"];
                    lblModifyDate.Content = reader["ModifyDate"];
                    lblRowCount.Content = reader["RowCount"];
                }

                // Each call finishes reading before the next starts, so the order of the grids
                // does not matter to the connection.
                grdColumns.ItemsSource = ReadRows<TIColumns>(connection, Columns, Schema, Table);
                grdPrimaryKey.ItemsSource = ReadRows<TIPrimaryKey>(connection, PrimaryKey, Schema, Table);
                grdForeignKeys.ItemsSource = ReadRows<TIForeignKeys>(connection, ForeignKeys, Schema, Table);
                grdCheckConstraints.ItemsSource = ReadRows<TICheckConstraints>(connection, CheckConstraints, Schema, Table);
                grdIndexes.ItemsSource = ReadRows<TIIndexes>(connection, Indexes, Schema, Table);
                grdIndexesColumns.ItemsSource = ReadRows<TIIndexesColumns>(connection, IndexesColumns, Schema, Table);
                grdTriggers.ItemsSource = ReadRows<TITriggers>(connection, Triggers, Schema, Table);
            }

            this.ShowDialog();
        }

        /// <summary>
        /// One T per row, each result column set on the property of the same name; NULL leaves
        /// the property's default.
        /// </summary>
        private static List<T> ReadRows<T>(SqlConnection Connection, string Script, string Schema, string Table) where T : new()
        {
            List<T> result = new List<T>();
            PropertyInfo property = null;

            using (SqlCommand command = TICommand.Create(Script, Connection, Schema, Table))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(new T());
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // GetProperty looks for a public property whose name matches the column
                        // exactly, case included; a column with no such property is skipped.
                        property = typeof(T).GetProperty(reader.GetName(i));
                        if (property != null && !reader.IsDBNull(i))
                        {
                            // Convert.ChangeType turns the value into the property's type, e.g. an
                            // int column into a long property gives a long; the target must be a
                            // type ChangeType can build.
                            property.SetValue(result[result.Count - 1], Convert.ChangeType(reader.GetValue(i), property.PropertyType), null);
                        }
                    }
                }
            }

            return result;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
