// Stand-in for ODP.NET's OracleConnection: no Oracle server runs here, so the database is the
// SQLite file named by the connection string's Data Source, created from schema.sql and seed.sql
// when it is absent.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection
    {
        private readonly string file;
        internal SQLiteConnection Db;
        // DBMS_OUTPUT's buffer of this session, filled only after DBMS_OUTPUT.ENABLE.
        internal bool OutputEnabled;
        internal readonly List<string> Output = new List<string>();

        public OracleConnection(string connectionString)
        {
            // Only Data Source is read, and user and password are ignored. ODP.NET uses them to
            // log on to the Oracle server the string names.
            file = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"];
        }

        public void Open()
        {
            bool created = !File.Exists(file);
            Db = new SQLiteConnection("Data Source=" + file);
            Db.Open();
            Db.BindFunction(new SQLiteFunctionAttribute("decode", -1, FunctionType.Scalar), new Function(Decode));
            Db.BindFunction(new SQLiteFunctionAttribute("nvl", 2, FunctionType.Scalar), new Function(a => a[0] is DBNull ? a[1] : a[0]));
            Db.BindFunction(new SQLiteFunctionAttribute("to_char", -1, FunctionType.Scalar), new Function(ToChar));
            if (created)
            {
                foreach (string script in new[] { "schema.sql", "seed.sql" })
                {
                    using (StreamReader r = new StreamReader(typeof(OracleConnection).Assembly.GetManifestResourceStream(script)))
                    {
                        new SQLiteCommand(r.ReadToEnd(), Db).ExecuteNonQuery();
                    }
                }
            }
        }

        public void Close()
        {
            Db.Close();
        }

        // decode(expr, search1, result1, ..., default): NULL matches NULL, numbers match by value.
        private static object Decode(object[] a)
        {
            for (int i = 1; i + 1 < a.Length; i += 2)
            {
                if (Equals(a[0], a[i]) || (IsNumber(a[0]) && IsNumber(a[i]) && Convert.ToDouble(a[0]) == Convert.ToDouble(a[i])))
                {
                    return a[i + 1];
                }
            }
            return a.Length % 2 == 0 ? a[a.Length - 1] : DBNull.Value;
        }

        private static bool IsNumber(object x) => x is long || x is double;

        // Oracle's date format elements and .NET's.
        private static readonly Dictionary<string, string> DateFormats = new Dictionary<string, string> { { "YYYY", "yyyy" }, { "MM", "MM" }, { "DD", "dd" }, { "HH24", "HH" }, { "MI", "mm" }, { "SS", "ss" } };

        // to_char(value) and to_char(date, 'YYYY-MM-DD hh24:mi:ss').
        private static object ToChar(object[] a)
        {
            if (a[0] is DBNull || a.Length == 1)
            {
                return a[0] is DBNull ? a[0] : Convert.ToString(a[0], CultureInfo.InvariantCulture);
            }
            // Only YYYY, MM, DD, HH24, MI and SS are mapped. Any other Oracle format text is
            // handed to .NET's date format unchanged, unlike Oracle's to_char.
            string format = Regex.Replace((string)a[1], "YYYY|MM|DD|HH24|MI|SS", m => DateFormats[m.Value.ToUpperInvariant()], RegexOptions.IgnoreCase);
            return DateTime.Parse(Convert.ToString(a[0], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture).ToString(format, CultureInfo.InvariantCulture);
        }

        private class Function : SQLiteFunction
        {
            private readonly Func<object[], object> body;

            public Function(Func<object[], object> body)
            {
                this.body = body;
            }

            public override object Invoke(object[] args) => body(args);
        }
    }

    /// <summary>An Oracle error, ORA-number: message.</summary>
    internal class OracleError : Exception
    {
        public readonly int Number;

        /// <summary>
        /// The stub's errors are this internal exception type, whereas ODP.NET raises
        /// OracleException, so catch blocks written for OracleException will not see them here.
        /// </summary>
        public OracleError(int number, string message) : base("ORA-" + number.ToString("D5") + ": " + message)
        {
            Number = number;
        }
    }
}
