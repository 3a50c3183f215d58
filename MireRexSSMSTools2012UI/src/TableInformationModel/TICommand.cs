using System.Data;
using System.Data.SqlClient;

namespace MireRex.SSMSTools2012.UI.TableInformationModel
{
    /// <summary>
    /// The command of one table information script, which takes the schema and the table as the
    /// parameters @Schema and @Table.
    /// </summary>
    public static class TICommand
    {
        public static SqlCommand Create(string Script, SqlConnection Connection, string Schema, string Table)
        {
            SqlCommand command = new SqlCommand(Script, Connection);

            command.Parameters.Add("@Schema", SqlDbType.NVarChar, 128).Value = Schema;
            command.Parameters.Add("@Table", SqlDbType.NVarChar, 128).Value = Table;

            return command;
        }
    }
}
