/*
 * Maps one database table to a field list built from schema metadata and generates parameterized
 * SELECT, INSERT, UPDATE and DELETE statements. Rows are matched by their primary-key columns.
 * Rows can be DataRow, DataRowView or Hashtable; GetObjectType picks which of these accessors
 * ContainsField and GetValue use. The writes and InsertOrUpdate need a transaction held in the
 * shared _cn, _cm and _tr fields. That transaction is opened by BeginTransaction or adopted by
 * UseTransaction, and ended by CommitTransaction or RollbackTransaction. Reads run on the
 * transaction's connection when one exists; otherwise they use a fresh command from Db and close
 * its connection afterwards. Virtual On* hooks fire around each statement.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

namespace SimpleControls.SimpleDatabase
{
    public class DbTable
    {

        #region "Compulsory Field"
        protected Db _db;
        protected string _tableName;
        protected string _description;
        protected bool _isAudit;
        /// <summary>
        /// Null until InitTable finds a schema with at least one row, so FieldIndex, Fields and the
        /// SQL builders depend on that.
        /// </summary>
        protected DbFieldCollection _fieldCollection;
        /// <summary>
        /// Key column names in field order; stays null when the schema marks no key, and BuildWhere
        /// then throws MissingPrimaryKeyException.
        /// </summary>
        protected string[] _primaryKeys;

        #endregion

        #region "Properties"

        public Db Db
        {
            get
            {
                return _db;
            }
        }

        public virtual string TableName
        {
            get { return _tableName; }
            protected set { _tableName = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public bool IsAudit
        {
            get { return _isAudit; }
            set { _isAudit = value; }
        }

        public DbFieldCollection Fields
        {
            get { return _fieldCollection; }
        }

        public string[] PrimaryKeys
        {
            get { return _primaryKeys; }
        }

        public int FieldIndex(string fieldName)
        {
            return _fieldCollection.IndexOf(fieldName);
        }

        public bool FieldExists(string fieldName)
        {
            return FieldIndex(fieldName) >= 0;
        }
        #endregion

        /// <summary>
        /// When false, string columns are written into the SQL text through _db.GetDbString instead
        /// of being sent as parameters. This applies to Insert, Update and BuildWhere.
        /// </summary>
        private bool _handleStringAsParameter = true;
        public bool HandleStringAsParameter
        {
            get { return _handleStringAsParameter; }
            set { _handleStringAsParameter = value; }
        }

        /// <summary>
        /// When true, Update also sets the key columns and matches the WHERE clause on their
        /// Original values. This lets a DataRow change its own key.
        /// </summary>
        private bool _keyUpdatable;
        public bool KeyUpdatable
        {
            get { return _keyUpdatable; }
            set { _keyUpdatable = value; }
        }

        #region "Constructor"

        public DbTable(Db db, string tableName)
        {
            InitTable(db, tableName, null);
        }

        public DbTable(Db db, string tableName, DataTable schemaTable)
        {
            this.InitTable(db, tableName, schemaTable);
        }

        /// <summary>
        /// Static, so every DbTable shares it. The key is the hash code of the connection string
        /// joined with the table name, and the lock guards access across threads.
        /// </summary>
        private static Dictionary<int, DataTable> mSchemaTables = new Dictionary<int, DataTable>();

        /// <summary>
        /// Reads _db and _tableName, so InitTable must set both before calling it. The database
        /// query for a missing entry runs inside the lock, so concurrent first loads wait on each
        /// other.
        /// </summary>
        private DataTable GetSchemaTable()
        {
            int hvalue = (_db.ConnectionString + _tableName).GetHashCode();
			
            lock (mSchemaTables)
            {
                if (mSchemaTables.ContainsKey(hvalue))
                {
                    return mSchemaTables[hvalue];
                }
                else
                {
                    DataTable schemaTable = _db.GetSchemaTable(_tableName);
                    mSchemaTables.Add(hvalue, schemaTable);
                    return schemaTable;
                }
            }

        }

        protected void InitTable(Db db, string tableName)
        {
            InitTable(db, tableName, null);
        }

           /// <summary>
           /// Normalizes the name before anything else, so " orders " becomes "ORDERS". This
           /// uppercase name is the cache key and the name used in all generated SQL. A null or
           /// empty schema returns early and leaves Fields and PrimaryKeys null.
           /// </summary>
           protected virtual void InitTable(Db db, string tableName, DataTable schemaTable)
        {
            this.TableName = tableName.Trim().ToUpper();
            _description = this.TableName;
            _db = db;

            // utilize ADO.NET GetSchemaTable
            // the returned data table contain
            // columns or col meta

            DataTable schema;
            if (schemaTable == null)
            {
                schema = GetSchemaTable();
            }
            else
            {
                // A supplied schema bypasses the static cache in both directions: it is not
                // stored, and nothing is read from the cache.
                schema = schemaTable; //don't do cache when schema table is supplied
            }

            if (schema == null) return;
            if (schema.Rows.Count < 1) return;


            _fieldCollection = new DbFieldCollection();

            // now get the field specific metadata
            int primaryKeyFieldCount = 0;
            for (int i = 0; i < schema.Rows.Count; i++)
            {
                DbField dbField = new DbField();
                DataRow drow = schema.Rows[i];
                dbField.From(this, drow);
                // Fields with a name already added are skipped, so the first one wins. Keys are
                // counted only for fields that are added, so the count matches the array filled
                // below.
                if (_fieldCollection.IndexOf(dbField.FieldName) < 0)
                {
                    if (dbField.IsKey) primaryKeyFieldCount++;
                    _fieldCollection.Add(dbField);
                }
            }

            // A second pass over the kept fields collects key names in field order. For fields ID
            // (key), NAME and LINE (key), PrimaryKeys becomes {ID, LINE}.
            if (primaryKeyFieldCount > 0)
            {
                _primaryKeys = new string[primaryKeyFieldCount];
                int k = 0;
                for (int i = 0; i < this.Fields.Count; i++)
                {
                    if (this.Fields[i].IsKey)
                    {
                        _primaryKeys[k] = this.Fields[i].FieldName;
                        k++;
                    }
                }
            }
        }

        #endregion

        #region "GetObjectType"

        public enum ObjectTypes
        {
            DataRow,
            DataRowView,
            Hashtable,
            DataTable,
            Unknown
        }

        /// <summary>
        /// Matches the runtime type name case-insensitively against the enum names, so a Hashtable
        /// maps to Hashtable. For a subclass such as a typed-dataset row, the first parse fails.
        /// The loop then climbs to the base type just below object, such as DataRow, and tries that
        /// name. Anything else stays Unknown, and a null argument throws when GetType is called.
        /// </summary>
        public ObjectTypes GetObjectType(object o)
        {
            ObjectTypes ot = ObjectTypes.Unknown;

            Type t = o.GetType();

            try
            {
                ot = (ObjectTypes)Enum.Parse(typeof(ObjectTypes), t.Name, true);
            }
            catch (ArgumentException)
            {
                Type t0 = t;
                while (t0.BaseType != null && !t0.BaseType.Equals(typeof(object)))
                {
                    t0 = t0.BaseType;
                }

                if (t0 != null && !t0.Equals(t))
                {
                    try
                    {
                        ot = (ObjectTypes)Enum.Parse(typeof(ObjectTypes), t0.Name, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }

            return ot;
        }

        #endregion

        #region "Db Customization"

        #region "Transaction"

        public class TransactionException : ApplicationException
        {
            const string msg = "Transaction not started";
            public TransactionException()
                : base(msg)
            {
            }
        }

        public class TransactionExistException : ApplicationException
        {
            const string msg = "Transaction already exist";
            public TransactionExistException()
                : base(msg)
            {
            }
        }

        #endregion

        /// <summary>
        /// Transaction state shared by all write methods. Commit and Rollback clear _cm and _tr,
        /// but _cn is kept so the next BeginTransaction reuses it.
        /// </summary>
        DbConnection _cn = null;
        DbCommand _cm = null;
        DbTransaction _tr = null;

        public DbConnection InternalConnection
        {
            get { return _cn; }
        }

        /// <summary>
        /// Builds a new command on each access, bound to the current transaction. Returns null
        /// outside a transaction.
        /// </summary>
        public DbCommand InternalCommand
        {
            get
            {
                if (!this.IsTransactionReady)
                {
                    return null;
                }

                DbCommand ret = _cn.CreateCommand();
                ret.Transaction = _tr;

                return ret;
            }
        }

        public DbTransaction InternalTransaction
        {
            get { return _tr; }
        }

        #endregion

        #region "Transaction"

        /// <summary>
        /// Joins a transaction started elsewhere and takes its connection. A later
        /// CommitTransaction or RollbackTransaction on this table ends that transaction and closes
        /// its connection.
        /// </summary>
        public void UseTransaction(DbTransaction tr)
        {
            _tr = tr;
            _cn = tr.Connection;
            _cm = _cn.CreateCommand();
            _cm.Transaction = _tr;
        }


        /// <summary>
        /// Returns without effect if a transaction is already open. Otherwise it opens the
        /// connection if needed and starts the transaction. _cm is null after any Commit or
        /// Rollback, so it is recreated here bound to the new transaction.
        /// </summary>
        public void BeginTransaction()
        {
            if (this.IsTransactionReady) return;
            if (_cn == null) _cn = this.Db.GetConnection();
            if (_cn.State != ConnectionState.Open) _cn.Open();
            _tr = _cn.BeginTransaction();
            if (_cm == null)
            {
                _cm = _cn.CreateCommand();
                _cm.Transaction = _tr;
            }
        }

        /// <summary>
        /// InvalidOperationException, such as a transaction that is already completed, is rethrown
        /// without a rollback attempt. Any other failure rolls back before rethrowing. In all cases
        /// the finally block clears the transaction and command and closes the connection.
        /// </summary>
        public void CommitTransaction()
        {
            if (_tr == null) return;
            else
            {
                try
                {
                    _tr.Commit();
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _tr.Rollback();
                    throw ex;
                }
                finally
                {
                    _cm = null;
                    _tr = null;
                    if (_cn.State == ConnectionState.Open) _cn.Close();
                }
            }
        }

        /// <summary>
        /// Follows the same cleanup rules as CommitTransaction: the command and transaction are
        /// cleared and the connection is closed whether or not the rollback succeeds.
        /// </summary>
        public void RollbackTransaction()
        {
            if (_tr == null) return;
            else
            {
                try
                {
                    _tr.Rollback();
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    _cm = null;
                    _tr = null;
                    if (_cn.State == ConnectionState.Open) _cn.Close();
                }
            }
        }

        #endregion

        #region "CRUD"

        public bool IsTransactionReady
        {
            get { return !(_tr == null); }
        }

        /// <summary>
        /// Lists every known field in field order. For fields A and B of table T, with where "X=1"
        /// and order "A", it returns "SELECT A,B FROM T WHERE X=1 ORDER BY A". Only null omits a
        /// clause here; an empty string still appends the keyword.
        /// </summary>
        public string BuildSelectSql(string where, string order)
        {
            // build the selection sql
            System.Text.StringBuilder o = new System.Text.StringBuilder("SELECT ");
            int flen = _fieldCollection.Count - 1;
            for (int i = 0; i <= flen; i++)
            {
                o.Append(_fieldCollection[i].FieldName);
                if (i < flen) o.Append(",");
            }
            o.AppendFormat(" FROM {0}", _tableName);
            if (where != null) o.AppendFormat(" WHERE {0}", where);
            if (order != null) o.AppendFormat(" ORDER BY {0}", order);
            return o.ToString();
        }

        /// <summary>
        /// The fields text is used verbatim, so "COUNT(*)" gives "SELECT COUNT(*) FROM T". Null or
        /// empty where and order omit their clauses.
        /// </summary>
        public string BuildSelectSql(string fields, string @where, string order)
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder(string.Format("SELECT {0} FROM {1}", fields, _tableName));
            if (!string.IsNullOrEmpty(@where)) sql.AppendFormat(" WHERE {0}", @where);
            if (!string.IsNullOrEmpty(order)) sql.AppendFormat(" ORDER BY {0}", order);
            return sql.ToString();
        }

        #region "Event Trigger"

        /// <summary>
        /// The hooks do nothing by default. The string overloads receive the SQL text; the object
        /// overloads receive the row, the result DataTable from Select, or null from SelectRow when
        /// nothing matched.
        /// </summary>
        public virtual void OnSelecting(string sql)
        {
        }

        public virtual void OnSelecting(object row)
        {
        }

        public virtual void OnSelected(object row)
        {
        }

        public virtual void OnInserting(string sql)
        {
        }

        public virtual void OnInserting(object row)
        {
        }

        public virtual void OnInserted(object row)
        {
        }

        public virtual void OnUpdating(string sql)
        {
        }

        public virtual void OnUpdating(object row)
        {
        }

        public virtual void OnUpdated(object row)
        {
        }

        public virtual void OnDeleting(string sql)
        {
        }

        public virtual void OnDeleting(object row)
        {
        }

        public virtual void OnDeleted(object row)
        {
        }

        #endregion

        #region "Select"

        /// <summary>
        /// A deleted row only has its Original version, and reading Current would throw. So the key
        /// values come from Original for deleted rows.
        /// </summary>
        public DataRow SelectRow(DataRowView keys)
        {
            object o = keys;
            return SelectRow(o, keys.Row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current);
        }

        public DataRow SelectRow(DataRow keys)
        {
            object o = keys;
            return SelectRow(o, keys.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current);
        }

        /// <summary>
        /// Hashtable lookups ignore the row version, so the Default passed on has no effect.
        /// </summary>
        public DataRow SelectRow(Hashtable keys)
        {
            object o = keys;
            return SelectRow(o);
        }

        protected DataRow SelectRow(object keys)
        {
            return SelectRow(keys, DataRowVersion.Default);
        }

        /// <summary>
        /// Builds "SELECT * FROM table WHERE" plus the key conditions from BuildWhere and runs it.
        /// Outside a transaction the command's connection is closed afterwards. Returns the first
        /// matching row, or null when none matches.
        /// </summary>
        protected DataRow SelectRow(object keys, DataRowVersion drv)
        {
            DbCommand cm = this.GetProperCommand();
            cm.CommandType = CommandType.Text;
            cm.Parameters.Clear();

            // build the selection sql
            System.Text.StringBuilder sql = new System.Text.StringBuilder(string.Format("SELECT * FROM {0} WHERE ", _tableName));
            BuildWhere(keys, sql, cm, drv);
            string q = sql.ToString();
            cm.CommandText = q;
            OnSelecting(q);

            OnSelecting(keys);
            DataTable dt = _db.ExecQuery(q, cm);

            if (!this.IsTransactionReady)
            {
                cm.Connection.Close();
                cm.Connection = null;
                cm = null;
            }

            DataRow ret = null;
            if (dt.Rows.Count > 0) ret = dt.Rows[0];
            OnSelected(ret);
            return ret;
        }

        #endregion

        #region "Delete, Update, Insert"

        /// <summary>
        /// Matches the key on Original values, so a DataRow whose key was edited after loading
        /// still deletes the database row it was loaded from.
        /// </summary>
        public virtual void Delete(object row)
        {
            if (!IsTransactionReady)
            {
                throw new TransactionException();
            }
            else
            {
                _cm.CommandType = CommandType.Text;
                _cm.Parameters.Clear();

                System.Text.StringBuilder sql = new System.Text.StringBuilder(string.Format("DELETE FROM {0} WHERE ", _tableName));
                BuildWhere(row, sql, _cm, DataRowVersion.Original);
                string q = sql.ToString();
                _cm.CommandText = q;

                OnDeleting(q);
                OnDeleting(row);
                _cm.ExecuteNonQuery();
                OnDeleted(row);
            }
        }

        public void Delete(Hashtable row)
        {
            object o = row;
            Delete(o);
        }

        public void Delete(DataRow row)
        {
            object o = row;
            Delete(o);
        }

        /// <summary>
        /// The where text goes into the SQL unchanged, with no parameters. Only OnDeleting(string)
        /// fires; there is no row to pass to the other hooks.
        /// </summary>
        public virtual void Delete(string where)
        {
            if (!IsTransactionReady)
            {
                throw new TransactionException();
            }
            else
            {
                string sql = string.Format("DELETE FROM {0} WHERE {1}", _tableName, where);
                OnDeleting(sql);
                _cm.Parameters.Clear();
                _cm.CommandText = sql;
                _cm.CommandType = CommandType.Text;

                _cm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sets only columns that the row actually contains, so a partial Hashtable updates only
        /// those columns. For a table T with key ID and a Hashtable {ID=1, NAME="x"}, the text is
        /// "UPDATE T SET NAME=&lt;marker&gt; WHERE ID=&lt;where marker&gt;", with one parameter for
        /// each marker.
        /// </summary>
        public virtual void Update(object row)
        {
            if (!IsTransactionReady)
            {
                throw new TransactionException();
            }
            else
            {
                _cm.CommandType = CommandType.Text;
                _cm.Parameters.Clear();

                var sql = new System.Text.StringBuilder(string.Format("UPDATE {0} SET ", _tableName));
                var l = _fieldCollection.Count;

                for (int i = 0; i < l; i++)
                {
                    DbField fld = _fieldCollection[i];
                    // Key columns stay out of SET unless KeyUpdatable is on.
                    if (fld.IsKey && !_keyUpdatable) continue;
                    string fldname = fld.FieldName;
                    if (!ContainsField(row, fldname)) continue;
                    var o = GetValue(row, fldname);
                    if (!_handleStringAsParameter && fld.DataType == "System.String")
                    {
                        sql.AppendFormat("{0}={1},", fldname, _db.GetDbString(o));
                    }
                    else
                    {
                        sql.AppendFormat("{0}={1},", fldname, fld.ParameterMarker);
                        System.Data.Common.DbParameter parm = _db.GetParameter(fldname, o, fld.DbType);
                        _cm.Parameters.Add(parm);
                    }
                }

                // Drops the trailing comma after the last SET pair.
                if (sql.Length > 0) sql.Remove(sql.Length - 1, 1);
                sql.Append(" WHERE ");

                // With KeyUpdatable on, SET carries the new key values and WHERE uses the Original
                // ones. Otherwise WHERE uses Current values, which equal the SET-free keys.
                BuildWhere(row, sql, _cm, _keyUpdatable ? DataRowVersion.Original : DataRowVersion.Current);
                string q = sql.ToString();
                _cm.CommandText = q;

                OnUpdating(q);
                OnUpdating(row);
                _cm.ExecuteNonQuery();
                OnUpdated(row);
            }
        }

        public void Update(Hashtable row)
        {
            object o = row;
            Update(o);
        }

        public void Update(DataRow row)
        {
            object o = row;
            Update(o);
        }

        /// <summary>
        /// Appends "KEY=value" conditions joined by AND for every primary key; two keys give
        /// "ID=&lt;m1&gt; AND LINE=&lt;m2&gt;". The parameters are named by WhereFieldName, not
        /// FieldName, and use WhereParameterMarker. It throws if the table has no key or if the row
        /// lacks any key column.
        /// </summary>
        protected void BuildWhere(object row, System.Text.StringBuilder sql, DbCommand cm, DataRowVersion dataRowVersion)
        {
            //where condition
            if (this.PrimaryKeys == null || this.PrimaryKeys.Length < 1)
            {
                throw new MissingPrimaryKeyException();
            }

            int plen = this.PrimaryKeys.Length - 1;
            for (int i = 0; i <= plen; i++)
            {
                string key = this.PrimaryKeys[i];
                if (!ContainsField(row, key)) throw new MissingPrimaryKeyValueException(key);
                DbField fld = this.Fields[key];
                object val = GetValue(row, key, dataRowVersion);
                if (!_handleStringAsParameter && fld.DataType == "System.String")
                {
                    sql.AppendFormat("{0}={1}", key, _db.GetDbString(val));
                }
                else
                {
                    sql.AppendFormat("{0}={1}", key, fld.WhereParameterMarker);
                    System.Data.Common.DbParameter parm = _db.GetParameter(fld.WhereFieldName, val, fld.DbType);
                    cm.Parameters.Add(parm);
                }
                if (i < plen) sql.Append(" AND ");
            }
        }

        /// <summary>
        /// Unknown row types return false, so Insert and Update skip every field and BuildWhere
        /// throws for the first key. Hashtable keys use the default case-sensitive comparison, so
        /// they must match FieldName exactly.
        /// </summary>
        protected bool ContainsField(object row, string fieldName)
        {
            var result = false;
            switch (GetObjectType(row))
            {
                case ObjectTypes.DataRow:
                    DataRow dataRow = (DataRow)row;
                    result = dataRow.Table.Columns.IndexOf(fieldName) >= 0;
                    break;
                case ObjectTypes.DataRowView:
                    DataRowView dataRowView = (DataRowView)row;
                    result = dataRowView.Row.Table.Columns.IndexOf(fieldName) >= 0;
                    break;
                case ObjectTypes.Hashtable:
                    Hashtable hashRow = (Hashtable)row;
                    result = hashRow.ContainsKey(fieldName);
                    break;
            }
            return result;
        }

        protected object GetValue(object row, string fieldName)
        {
            return GetValue(row, fieldName, DataRowVersion.Default);
        }

        /// <summary>
        /// Hashtable rows ignore rowVersion, and a missing key gives null. For a DataRow, asking
        /// for a version the row lacks throws.
        /// </summary>
        protected object GetValue(object row, string fieldName, DataRowVersion rowVersion)
        {
            object result = null;
            switch (GetObjectType(row))
            {
                case ObjectTypes.DataRow:
                    DataRow dataRow = (DataRow)row;
                    result = dataRow[fieldName, rowVersion];
                    break;
                case ObjectTypes.DataRowView:
                    DataRowView dataRowView = (DataRowView)row;
                    result = dataRowView.Row[fieldName, rowVersion];
                    break;
                case ObjectTypes.Hashtable:
                    Hashtable hashRow = (Hashtable)row;
                    result = hashRow[fieldName];
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds the column list and the value list in step, skipping auto-increment fields and
        /// fields the row does not contain. A Hashtable {NAME="x", AGE=3} gives "INSERT INTO T
        /// (NAME,AGE) VALUES (&lt;m1&gt;,&lt;m2&gt;)".
        /// </summary>
        public virtual void Insert(object row)
        {
            if (!IsTransactionReady)
            {
                throw new TransactionException();
            }
            else
            {
                System.Text.StringBuilder coll = new System.Text.StringBuilder();
                System.Text.StringBuilder val = new System.Text.StringBuilder();

                _cm.CommandType = CommandType.Text;
                _cm.Parameters.Clear();

                int len = _fieldCollection.Count - 1;
                for (int i = 0; i <= len; i++)
                {
                    DbField fld = _fieldCollection[i];
                    if (fld.IsAutoIncrement) continue;
                    string fldname = fld.FieldName;

                    // check whether is contain the field
                    if (!ContainsField(row, fldname)) continue;

                    coll.Append(fldname);
                    coll.Append(",");

                    object o = GetValue(row, fldname);
                    if (!_handleStringAsParameter && fld.DataType == "System.String")
                    {
                        val.Append(_db.GetDbString(o));
                    }
                    else
                    {
                        val.Append(fld.ParameterMarker);
                        System.Data.Common.DbParameter parm = _db.GetParameter(fldname, o, fld.DbType);
                        _cm.Parameters.Add(parm);
                    }
                    val.Append(",");

                }

                // Both builders gain one trailing comma per column, so one check trims both.
                if (coll.Length > 0)
                {
                    coll.Remove(coll.Length - 1, 1);
                    val.Remove(val.Length - 1, 1);
                }

                string q = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", _tableName, coll.ToString(), val.ToString());
                _cm.CommandText = q;

                OnInserting(q);
                OnInserting(row);
                _cm.ExecuteNonQuery();
                OnInserted(row);
            }

        }

        public void Insert(Hashtable row)
        {
            object o = row;
            Insert(o);
        }

        public void Insert(DataRow row)
        {
            object o = row;
            Insert(o);
        }

        #endregion

        #region "Finder"

        /// <summary>
        /// Inside a transaction it returns a command bound to that transaction. Otherwise it
        /// returns a command from Db, and the caller closes that command's connection when done.
        /// </summary>
        protected DbCommand GetProperCommand()
        {
            DbCommand cm;
            if (IsTransactionReady)
            {
                cm = this.InternalCommand;
            }
            else
            {
                cm = _db.GetCommand();
            }
            return cm;
        }

        /// <summary>
        /// Counts rows matching the row's key values; a nonzero count means the row exists.
        /// </summary>
        protected bool RowExists(object row)
        {
            DbCommand cm = this.GetProperCommand();

            cm.CommandType = CommandType.Text;
            cm.Parameters.Clear();

            System.Text.StringBuilder sql = new System.Text.StringBuilder(string.Format("SELECT COUNT(*) FROM {0} WHERE ", _tableName));
            BuildWhere(row, sql, cm, DataRowVersion.Default);
            string q = sql.ToString();
            cm.CommandText = q;

            object o = cm.ExecuteScalar();
            var rc = SimpleUtils.IfNull(o, 0u);

            if (!IsTransactionReady)
            {
                cm.Connection.Close();
                cm.Connection = null;
                cm = null;
            }

            return rc != 0;
        }

        public bool RowExists(DataRow row)
        {
            object o = row;
            return RowExists(o);
        }

        public bool RowExists(Hashtable row)
        {
            object o = row;
            return RowExists(o);
        }

        #endregion

        #region "InsertOrUpate"

        /// <summary>
        /// Requires a transaction, so the existence check and the following Insert or Update run on
        /// the same connection and transaction.
        /// </summary>
        public void InsertOrUpdate(Hashtable row)
        {
            if (!IsTransactionReady)
            {
                throw new TransactionException();
            }
            else
            {
                if (RowExists(row))
                {
                    Update(row);
                }
                else
                {
                    Insert(row);
                }
            }
        }

        public void InsertOrUpdate(DataRow row)
        {
            if (!IsTransactionReady)
            {
                throw new TransactionException();
            }
            else
            {
                if (RowExists(row))
                {
                    Update(row);
                }
                else
                {
                    Insert(row);
                }
            }

        }

        #endregion

        #region "Select One or Many Rows / Count"

        public class MissingPrimaryKeyException : ApplicationException
        {
            const string msg = "Primary key is missing";
            public MissingPrimaryKeyException()
                : base(msg)
            {
            }
        }

        public class MissingPrimaryKeyValueException : ApplicationException
        {
            const string msg = "Primary key value is missing";
            public MissingPrimaryKeyValueException()
                : base(msg)
            {
            }
            public MissingPrimaryKeyValueException(string fieldName)
                : base(string.Format("{0}: {1}", msg, fieldName))
            {
            }
        }

        public DataTable Select()
        {
            return Select("*", null, null);
        }

        public DataTable Select(string where)
        {
            return Select("*", where, null);
        }

        public DataTable Select(string where, string order)
        {
            return Select("*", where, order);
        }

        /// <summary>
        /// The where and order text go into the SQL verbatim. Outside a transaction the connection
        /// is closed after the query.
        /// </summary>
        public DataTable Select(string fields, string where, string order)
        {
            string sql = BuildSelectSql(fields, where, order);
            OnSelecting(sql);
            DbCommand dc = this.GetProperCommand();
            DataTable dt = _db.ExecQuery(sql, dc);
            OnSelected(dt);

            if (!this.IsTransactionReady)
            {
                dc.Connection.Close();
                dc.Connection = null;
                dc = null;
            }
            return dt;
        }

        /// <summary>
        /// Runs "SELECT COUNT(*) FROM table", plus the WHERE clause when given, and converts the
        /// scalar result through SimpleUtils.IfNull.
        /// </summary>
        public int SelectCount(string where)
        {
            string sql = BuildSelectSql("COUNT(*)", where, null);
            DbCommand dc = this.GetProperCommand();
            Object obj = _db.ExecScalar(sql, dc);

            if (!this.IsTransactionReady)
            {
                dc.Connection.Close();
                dc.Connection = null;
                dc = null;
            }

            return SimpleUtils.IfNull(obj, 0);
        }

        #endregion

        #region "Convenient Functions"
        //convert datarow to hashtable
        public Hashtable GetHashtable(DataRow dr)
        {
            DataColumnCollection cols = dr.Table.Columns;
            var ht = new Hashtable();
            for (int i = 0; i < cols.Count; i++)
            {
                // Keys are column names in uppercase. Two names that uppercase to the same text
                // make Hashtable.Add throw.
                ht.Add(cols[i].ColumnName.ToUpper(), dr[i]);
            }
            return ht;
        }

        //create a new DataRow which all the properly filled (with default values)
        public DataRow NewRow()
        {
            // "0=1" matches no row but still returns the table's columns. The new row gets each
            // column's DataColumn default and is added to that table, so its RowState is Added.
            DataTable dt = this.Select("0=1"); //SELECT NoRow
            var dr = dt.NewRow();
            dt.Rows.Add(dr);
            return dr;
        }

        //Copy Data from one DataRow to another DataRow (by Column Names)
        public void CopyDataRow(DataRow s, DataRow d)
        {
            // Walks the destination columns and copies values by name from the source. Destination
            // columns missing from the source keep their values.
            var dtcSource = s.Table.Columns;
            var dtcDest = d.Table.Columns;

            for (int i = 0; i < dtcDest.Count; i++)
            {
                var j = dtcSource.IndexOf(dtcDest[i].ColumnName);
                if (j >= 0) //if column found
                {
                    d[i] = s[j]; //copy the value by order
                }
            }
        }

        /// <summary>
        /// Resets columns to their DbField default; with primaryKeyOnly only the key columns are
        /// reset. Columns with no matching DbField are left as they are.
        /// </summary>
        public void ClearDataRow(DataRow dr, bool primaryKeyOnly)
        {
            var dtc = dr.Table.Columns;
            for (int i = 0; i < dtc.Count; i++)
            {
                var cn = dtc[i].ColumnName;
                DbField f = this.Fields[cn];
                if (f != null)
                {
                    if (primaryKeyOnly)
                    {
                        if (f.IsKey) dr[i] = f.DefaultValue;
                    }
                    else
                    {
                        dr[i] = f.DefaultValue;
                    }
                }
            }
        }

        #endregion

        #endregion
    }

}
