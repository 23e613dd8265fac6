// Stand-in for ODP.NET's OracleDataReader: a DbDataReader over the rows that the stand-in read.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleDataReader : DbDataReader
    {
        private readonly DataTableReader rows;

        /// <summary>
        /// Every row is read into this table before the reader exists. ODP.NET fetches rows from
        /// the server as Read advances.
        /// </summary>
        internal OracleDataReader(DataTable table)
        {
            rows = table.CreateDataReader();
        }

        public override int Depth => rows.Depth;
        public override int FieldCount => rows.FieldCount;
        public override bool HasRows => rows.HasRows;
        public override bool IsClosed => rows.IsClosed;
        public override int RecordsAffected => rows.RecordsAffected;
        public override object this[int ordinal] => rows[ordinal];
        public override object this[string name] => rows[name];
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(rows[ordinal]);
        public override byte GetByte(int ordinal) => Convert.ToByte(rows[ordinal]);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => rows.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => Convert.ToChar(rows[ordinal]);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => rows.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => rows.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(rows[ordinal]);
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(rows[ordinal]);
        public override double GetDouble(int ordinal) => Convert.ToDouble(rows[ordinal]);
        public override IEnumerator GetEnumerator() => rows.GetEnumerator();
        public override Type GetFieldType(int ordinal) => rows.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => Convert.ToSingle(rows[ordinal]);
        public override Guid GetGuid(int ordinal) => rows.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => Convert.ToInt16(rows[ordinal]);
        public override int GetInt32(int ordinal) => Convert.ToInt32(rows[ordinal]);
        public override long GetInt64(int ordinal) => Convert.ToInt64(rows[ordinal]);
        public override string GetName(int ordinal) => rows.GetName(ordinal);
        public override int GetOrdinal(string name) => rows.GetOrdinal(name);
        public override DataTable GetSchemaTable() => rows.GetSchemaTable();
        public override string GetString(int ordinal) => rows.GetString(ordinal);
        public override object GetValue(int ordinal) => rows.GetValue(ordinal);
        public override int GetValues(object[] values) => rows.GetValues(values);
        public override bool IsDBNull(int ordinal) => rows.IsDBNull(ordinal);
        public override bool NextResult() => rows.NextResult();
        public override bool Read() => rows.Read();
        public override void Close() => rows.Close();
    }
}
