// Stand-in for ODP.NET's parameter types: only what OraGlance calls.
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// Only five members, unlike ODP.NET's OracleDbType. Size, CollectionType and ArrayBindSize are
    /// stored, but the stub's command never reads them.
    /// </summary>
    public enum OracleDbType { Date, Int32, Int64, TimeStamp, Varchar2 }

    public enum OracleCollectionType { None, PLSQLAssociativeArray }

    public class OracleParameter
    {
        public string ParameterName { get; set; }
        public OracleDbType OracleDbType { get; set; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public OracleCollectionType CollectionType { get; set; }
        public int Size { get; set; }
        public int[] ArrayBindSize { get; set; }

        public OracleParameter() { }

        public OracleParameter(string name, OracleDbType type)
        {
            ParameterName = name;
            OracleDbType = type;
        }

        public OracleParameter(string name, OracleDbType type, int size, ParameterDirection direction) : this(name, type)
        {
            Size = size;
            Direction = direction;
        }
    }

    public class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter this[string name] => this.First(p => string.Equals(p.ParameterName, name, System.StringComparison.OrdinalIgnoreCase));

        public OracleParameter Add(string name, OracleDbType type, ParameterDirection direction)
        {
            OracleParameter p = new OracleParameter(name, type) { Direction = direction };
            Add(p);
            return p;
        }
    }
}

namespace Oracle.ManagedDataAccess.Types
{
    public struct OracleString
    {
        private readonly string value;

        public OracleString(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}
