// Stands in for SQL Server Compact's SqlCeDataReader: values come typed by the declared column type, as SQL CE gives them.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteCommand command;
        private readonly SqliteDataReader reader;

        internal SqlCeDataReader(SqliteCommand command)
        {
            this.command = command;
            reader = command.ExecuteReader();
        }

        public override int FieldCount => reader.FieldCount;

        public override bool HasRows => reader.HasRows;

        public override bool IsClosed => reader.IsClosed;

        public override int RecordsAffected => reader.RecordsAffected;

        public override int Depth => 0;

        public override object this[int ordinal] => GetValue(ordinal);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool Read() => reader.Read();

        public override bool NextResult() => reader.NextResult();

        public override string GetName(int ordinal) => reader.GetName(ordinal);

        public override int GetOrdinal(string name) => reader.GetOrdinal(name);

        public override string GetDataTypeName(int ordinal) => reader.GetDataTypeName(ordinal);

        public override Type GetFieldType(int ordinal) => ClrType(GetDataTypeName(ordinal)) ?? reader.GetFieldType(ordinal);

        public override bool IsDBNull(int ordinal) => reader.IsDBNull(ordinal);

        // SQLite gives Int64 and text where SQL CE gives Int32, Boolean, DateTime: the value gets its column's declared type.
        public override object GetValue(int ordinal)
        {
            var value = reader.GetValue(ordinal);
            var type = ClrType(reader.GetDataTypeName(ordinal));
            if (value == DBNull.Value || type == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            // An INT column value outside the Int32 range comes back as Int64 in this stub. A SQL
            // Server Compact INT cannot hold such a value.
            if (type == typeof(int) && value is long number && (number < int.MinValue || number > int.MaxValue))
            {
                return value;
            }

            if (type == typeof(DateTime) && value is string text)
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (type == typeof(Guid))
            {
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
            }

            if (type == typeof(bool) && value is string flag)
            {
                return flag == "1" || flag.Equals("true", StringComparison.OrdinalIgnoreCase);
            }

            return type == typeof(byte[]) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static Type ClrType(string declaredType)
        {
            var name = (declaredType ?? string.Empty).ToUpperInvariant();
            var bracket = name.IndexOf('(');
            switch (bracket < 0 ? name.Trim() : name.Substring(0, bracket).Trim())
            {
                // SMALLINT and TINYINT columns come back as Int32 in this stub, unlike SQL Server
                // Compact, which gives Int16 and Byte.
                case "INT":
                case "INTEGER":
                case "SMALLINT":
                case "TINYINT":
                    return typeof(int);
                case "BIGINT":
                    return typeof(long);
                case "BIT":
                    return typeof(bool);
                case "DATETIME":
                case "DATE":
                    return typeof(DateTime);
                // REAL comes back as Double here, where SQL Server Compact gives Single.
                case "FLOAT":
                case "REAL":
                    return typeof(double);
                case "NUMERIC":
                case "DECIMAL":
                case "MONEY":
                    return typeof(decimal);
                case "NVARCHAR":
                case "NCHAR":
                case "NTEXT":
                case "TEXT":
                    return typeof(string);
                case "UNIQUEIDENTIFIER":
                    return typeof(Guid);
                case "IMAGE":
                case "VARBINARY":
                case "BINARY":
                case "BLOB":
                    return typeof(byte[]);
                default:
                    return null;
            }
        }

        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }

            return count;
        }

        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));

        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

        public override char GetChar(int ordinal) => GetString(ordinal)[0];

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override Guid GetGuid(int ordinal) => (Guid)GetValue(ordinal);

        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture);

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override void Close()
        {
            reader.Dispose();
            command.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }

            base.Dispose(disposing);
        }
    }
}
