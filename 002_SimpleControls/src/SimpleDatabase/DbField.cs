using System;
using System.Data;

namespace SimpleControls.SimpleDatabase
{
    /// <summary>
    /// One column of a DbTable, filled from one row of Db.GetSchemaTable. A key column gets a
    /// second parameter name for the WHERE clause, so that it can also be SET in the same command.
    /// </summary>
    public class DbField
    {
        private string _fieldName;
        private bool _isKey;
        private bool _isAutoIncrement;
        private string _dataType;
        private DbType _dbType;
        private object _defaultValue;
        private string _parameterMarker;
        private string _whereFieldName;
        private string _whereParameterMarker;

        public string FieldName { get { return _fieldName; } }
        public bool IsKey { get { return _isKey; } }
        public bool IsAutoIncrement { get { return _isAutoIncrement; } }
        public string DataType { get { return _dataType; } }
        public DbType DbType { get { return _dbType; } }
        public object DefaultValue { get { return _defaultValue; } }
        public string ParameterMarker { get { return _parameterMarker; } }
        public string WhereFieldName { get { return _whereFieldName; } }
        public string WhereParameterMarker { get { return _whereParameterMarker; } }

        public void From(DbTable table, DataRow schemaRow)
        {
            Type type = (Type)schemaRow["DataType"];
            _fieldName = schemaRow["ColumnName"].ToString().ToUpper();
            _isKey = SimpleUtils.IfNull(schemaRow["IsKey"], false);
            _isAutoIncrement = SimpleUtils.IfNull(schemaRow["IsAutoIncrement"], false);
            _dataType = type.FullName;
            // DbType names the CLR types it maps to (Int32, String, DateTime ...); byte[] is Binary.
            _dbType = type == typeof(byte[]) ? DbType.Binary :
                (DbType)SimpleUtils.IfNull(type.Name, typeof(DbType), DbType.Object);
            // A column that takes no null is cleared to its type's zero value.
            _defaultValue = type.IsValueType && !SimpleUtils.IfNull(schemaRow["AllowDBNull"], true) ?
                Activator.CreateInstance(type) : DBNull.Value;
            _parameterMarker = table.Db.GetParameterMarker(_fieldName);
            _whereFieldName = "W_" + _fieldName;
            _whereParameterMarker = table.Db.GetParameterMarker(_whereFieldName);
        }
    }
}
