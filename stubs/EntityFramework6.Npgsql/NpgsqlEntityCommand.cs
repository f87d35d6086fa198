// Stand-in for EntityFramework6.Npgsql: the command EF runs, all Npgsql's, but reading timestamptz as DateTimeOffset (EF reads it via GetValue).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;

namespace Npgsql
{
    internal class NpgsqlCommandDefinition : DbCommandDefinition
    {
        readonly NpgsqlCommand _prototype;

        public NpgsqlCommandDefinition(NpgsqlCommand prototype) { _prototype = prototype; }

        public override DbCommand CreateCommand() => new NpgsqlEntityCommand(_prototype.Clone());
    }

    internal class NpgsqlEntityCommand : DbCommand
    {
        readonly NpgsqlCommand _command;

        public NpgsqlEntityCommand(NpgsqlCommand command) { _command = command; }

        public override string CommandText { get => _command.CommandText; set => _command.CommandText = value; }
        public override int CommandTimeout { get => _command.CommandTimeout; set => _command.CommandTimeout = value; }
        public override CommandType CommandType { get => _command.CommandType; set => _command.CommandType = value; }
        public override bool DesignTimeVisible { get => _command.DesignTimeVisible; set => _command.DesignTimeVisible = value; }
        public override UpdateRowSource UpdatedRowSource { get => _command.UpdatedRowSource; set => _command.UpdatedRowSource = value; }
        protected override DbConnection DbConnection { get => _command.Connection; set => _command.Connection = (NpgsqlConnection)value; }
        protected override DbParameterCollection DbParameterCollection => _command.Parameters;
        protected override DbTransaction DbTransaction { get => _command.Transaction; set => _command.Transaction = (NpgsqlTransaction)value; }
        public override void Cancel() => _command.Cancel();
        public override int ExecuteNonQuery() => _command.ExecuteNonQuery();
        public override object ExecuteScalar() => _command.ExecuteScalar();
        public override void Prepare() => _command.Prepare();
        protected override DbParameter CreateDbParameter() => _command.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new Reader(_command.ExecuteReader(behavior));
        protected override void Dispose(bool disposing) { if (disposing) _command.Dispose(); base.Dispose(disposing); }

        class Reader : DbDataReader
        {
            readonly NpgsqlDataReader _r;

            public Reader(NpgsqlDataReader reader) { _r = reader; }

            /// <summary>
            /// Npgsql's own GetValue gives a timestamptz column as DateTime; here it comes back as
            /// DateTimeOffset. The IsDBNull test keeps a NULL going to Npgsql's GetValue, which
            /// returns DBNull.
            /// </summary>
            public override object GetValue(int i) =>
                _r.GetDataTypeName(i) == "timestamp with time zone" && !_r.IsDBNull(i) ? _r.GetFieldValue<DateTimeOffset>(i) : _r.GetValue(i);
            /// <summary>
            /// Kept in step with GetValue for timestamptz columns.
            /// </summary>
            public override Type GetFieldType(int i) => _r.GetDataTypeName(i) == "timestamp with time zone" ? typeof(DateTimeOffset) : _r.GetFieldType(i);
            public override int GetValues(object[] values)
            {
                var n = Math.Min(values.Length, FieldCount);
                for (var i = 0; i < n; i++) values[i] = GetValue(i);
                return n;
            }
            public override object this[int i] => GetValue(i);
            public override object this[string name] => GetValue(GetOrdinal(name));
            public override int Depth => _r.Depth;
            public override int FieldCount => _r.FieldCount;
            public override bool HasRows => _r.HasRows;
            public override bool IsClosed => _r.IsClosed;
            public override int RecordsAffected => _r.RecordsAffected;
            public override bool GetBoolean(int i) => _r.GetBoolean(i);
            public override byte GetByte(int i) => _r.GetByte(i);
            public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) => _r.GetBytes(i, offset, buffer, bufferOffset, length);
            public override char GetChar(int i) => _r.GetChar(i);
            public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) => _r.GetChars(i, offset, buffer, bufferOffset, length);
            public override string GetDataTypeName(int i) => _r.GetDataTypeName(i);
            public override DateTime GetDateTime(int i) => _r.GetDateTime(i);
            public override decimal GetDecimal(int i) => _r.GetDecimal(i);
            public override double GetDouble(int i) => _r.GetDouble(i);
            public override float GetFloat(int i) => _r.GetFloat(i);
            public override Guid GetGuid(int i) => _r.GetGuid(i);
            public override short GetInt16(int i) => _r.GetInt16(i);
            public override int GetInt32(int i) => _r.GetInt32(i);
            public override long GetInt64(int i) => _r.GetInt64(i);
            public override string GetName(int i) => _r.GetName(i);
            public override int GetOrdinal(string name) => _r.GetOrdinal(name);
            public override string GetString(int i) => _r.GetString(i);
            public override bool IsDBNull(int i) => _r.IsDBNull(i);
            public override bool NextResult() => _r.NextResult();
            public override bool Read() => _r.Read();
            public override IEnumerator GetEnumerator() => _r.GetEnumerator();
            public override DataTable GetSchemaTable() => _r.GetSchemaTable();
            public override void Close() => _r.Close();
            protected override void Dispose(bool disposing) { if (disposing) _r.Dispose(); base.Dispose(disposing); }
        }
    }
}
