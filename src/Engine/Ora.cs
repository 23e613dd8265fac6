/*
 * Reads the name, numeric id and unique name of the connected Oracle database from v$database
 * once, in the constructor, and keeps them in public fields that other code reads and PrintMe
 * writes to the console.
 */
using System;
using Oracle.ManagedDataAccess.Client;
using System.Text;

namespace OraGlance.Engine

{
    public class Ora
    {
        public string dbname;
        public Int64 dbid;
        public string dbuniquename;

        /// <summary>
        /// Runs the statement on the given connection, which must already be open, and hands the
        /// open reader to the caller, who must dispose it.
        /// </summary>
        public static OracleDataReader OraGetReader(OracleConnection ocn, String SqlStatement)

        {
            OracleCommand comm = new OracleCommand(SqlStatement, ocn);
            return comm.ExecuteReader();
        }

        public Ora(OracleConnection ocn)
        {
            // The reader is closed at the end of the using, also when a Get call throws.
            using (OracleDataReader reader = OraGetReader(ocn, "select name,dbid,DB_UNIQUE_NAME from v$database"))
            {
                reader.Read();
                dbname = reader.GetString(0);
                dbid = reader.GetInt64(1);
                dbuniquename = reader.GetString(2);
            }
        }

        public void PrintMe()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("dbname is " + this.dbname);
            sb.AppendLine("dbid is " + this.dbid.ToString());
            sb.AppendLine("dbuniquename is " + this.dbuniquename);
            Console.WriteLine(sb.ToString());

        }

    }

}
