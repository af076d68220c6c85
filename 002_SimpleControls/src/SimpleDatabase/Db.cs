/*
 * Wraps one ADO.NET provider, chosen by its invariant name, behind helpers that open connections,
 * build commands and parameters, and run text or stored-procedure commands. Results come back as
 * scalars, readers, row counts, DataTables or DataSets. The constructor resolves the provider
 * factory and detects a database kind, which later decides parameter-name prefixes. Most Exec
 * methods come in layers. A command overload sets text and type and runs. A connection overload
 * opens the connection only if it is closed, and closes only what it opened. A parameter-only
 * overload gets a fresh connection from GetConnection and closes it in finally. Parameters are
 * cloned onto each command, and output values are copied back to the caller's array by position.
 */
namespace SimpleControls.SimpleDatabase
{
    using System;
    using System.Data.Common;
    using System.Data;
    using System.Windows.Forms;
    using System.Management;
    using System.Data.SqlClient;
    using System.Data.OleDb;
    using System.Data.OracleClient;
    using System.Data.Odbc;

    public class Db
    {
        /// <summary>
        /// Kinds the constructor can detect; Unknown is both the starting value and the result of
        /// any failed probe.
        /// </summary>
        public enum DbTypes { Firebird, MSAccess, MSSql, MySql, Oracle, Unknown }

        /// <summary>
        /// Set only in the constructor; GetParameterName reads it through DbType to choose a
        /// prefix.
        /// </summary>
        DbTypes _dbType = DbTypes.Unknown;

        public DbTypes DbType { get { return _dbType; } }

        /// <summary>
        /// CommandTimeout is in seconds in ADO.NET: 300 s by default, at least 30 s.
        /// </summary>
        const int DefaultCommandTimeout = 300;
        const int MinCommandTimeout = 30;

        /// <summary>
        /// Set only in the constructor and given to every connection that GetConnection creates.
        /// </summary>
        string _connectionString;
        public string ConnectionString { get { return _connectionString; } }

        string _providerInvariantName;
        public string ProviderInvariantName { get { return _providerInvariantName; } }

        /// <summary>
        /// Source of every connection, data adapter and parameter this class creates, so all of
        /// them belong to the same provider.
        /// </summary>
        DbProviderFactory _dbFactory;
        public DbProviderFactory DbFactory { get { return _dbFactory; } }

        /// <summary>
        /// Copied onto each command by GetCommand(DbConnection) when the command is created, so
        /// changing it later does not affect commands already made.
        /// </summary>
        int _commandTimeOut = DefaultCommandTimeout;
        public int CommandTimeOut
        {
            get { return _commandTimeOut; }
            // Values at or below the minimum, including zero and negatives, are raised to 30.
            // So zero can never be used for "wait without limit".
            set { _commandTimeOut = value <= Db.MinCommandTimeout ? Db.MinCommandTimeout : value; }
        }

        /// <summary>
        /// The factory lookup sits before the try, so an unregistered provider name makes the
        /// constructor throw instead of falling back to Unknown. The provider name, connection
        /// string and factory are stored first because the fallback probe reads
        /// DataSourceInformation, which is built from this instance.
        /// </summary>
        public Db(string providerInvariantName, string connectionString)
        {
            _providerInvariantName = providerInvariantName;
            _connectionString = connectionString;

            _dbFactory = DbProviderFactories.GetFactory(_providerInvariantName);

            //  probe for db type from provider invariant name
            try
            {
                // Matching is case-insensitive: "System.Data.SqlClient" gives MSSql without
                // touching the database.
                switch (_providerInvariantName.ToLower())
                {
                    case "system.data.sqlclient":
                        _dbType = DbTypes.MSSql;
                        break;
                    case "system.data.oracleclient":
                        _dbType = DbTypes.Oracle;
                        break;
                    case "mysql.data.mysqlclient":
                        _dbType = DbTypes.MySql;
                        break;
                    case "firebirdsql.data.firebirdclient":
                        _dbType = DbTypes.Firebird;
                        break;
                    // Providers not named above, such as OLE DB or ODBC, are identified by the
                    // product name reported through DataSourceInformation. That read also creates
                    // and caches the DataSourceInfo object.
                    default:
                        //  probe for db type from database product name
                        switch (DataSourceInformation.DataSourceProductName.ToLower())
                        {
                            case "microsoft sql server":
                                _dbType = DbTypes.MSSql;
                                break;
                            case "oracle":
                                _dbType = DbTypes.Oracle;
                                break;
                            case "ms jet":
                                _dbType = DbTypes.MSAccess;
                                break;
                            case "firebird":
                                _dbType = DbTypes.Firebird;
                                break;
                            case "mysql":
                                _dbType = DbTypes.MySql;
                                break;
                            default:
                                _dbType = DbTypes.Unknown;
                                break;
                        }
                        break;
                }
            }
            catch
            {
                // Any error in either probe leaves the kind as Unknown, so GetParameterName will
                // then return bare field names.
                _dbType = DbTypes.Unknown;
            }
        }

        /// <summary>
        /// Returns a connection that is already open. The caller owns it and must close it, for
        /// example through CloseConnection. The method is virtual, so a subclass can change how
        /// connections are made.
        /// </summary>
        public virtual DbConnection GetConnection()
        {
            DbConnection cn = _dbFactory.CreateConnection();
            cn.ConnectionString = _connectionString;
            cn.Open();

            return cn;
        }

        /// <summary>
        /// The command is created from the given connection, so it is bound to that connection, and
        /// it takes the current CommandTimeOut.
        /// </summary>
        public DbCommand GetCommand(DbConnection cn)
        {
            DbCommand cm = cn.CreateCommand();
            cm.CommandTimeout = CommandTimeOut;

            return cm;
        }

        /// <summary>
        /// Opens a new connection just for this command. Nothing here closes it, so call
        /// CloseConnection(DbCommand) when done.
        /// </summary>
        public DbCommand GetCommand()
        {
            DbConnection cn = GetConnection();
            DbCommand cm = GetCommand(cn);
            return cm;
        }

        /// <summary>
        /// Returns an adapter with no select command; the query and procedure methods assign one
        /// before filling.
        /// </summary>
        public DbDataAdapter GetDataAdapter()
        {
            DbDataAdapter da = _dbFactory.CreateDataAdapter();

            return da;
        }

        /// <summary>
        /// Gives a parameter with no name and a null value; CloneParameters uses it as the blank
        /// target for each copy.
        /// </summary>
        public DbParameter GetParameter()
        {
            return GetParameter(null, null);
        }

        public DbParameter GetParameter(string fieldName)
        {
            return GetParameter(fieldName, null);
        }

        /// <summary>
        /// The name is prefixed for the detected database kind only when one is given, so a null or
        /// empty name leaves ParameterName unset. The value is stored as given, including null.
        /// </summary>
        public DbParameter GetParameter(string fieldName, object value)
        {
            DbParameter p = _dbFactory.CreateParameter();

            if (!string.IsNullOrEmpty(fieldName))
                p.ParameterName = GetParameterName(fieldName);

            p.Value = value;

            // For a byte array, Size is set to its length, so a 16-byte value gets Size 16.
            if (value is byte[])
            {
                var v = value as byte[];
                p.Size = v.Length;
            }

            return p;
        }

        /// <summary>
        /// DbType is assigned after GetParameter has set the value, so the explicit type is the
        /// last one set.
        /// </summary>
        public DbParameter GetParameter(string fieldName, object value, DbType dbt)
        {
            DbParameter p = GetParameter(fieldName, value);
            p.DbType = dbt;

            return p;
        }

        public string GetParameterName(string fieldName)
        {
            string paramName;

            switch (DbType)
            {
                case DbTypes.MSSql:
                case DbTypes.Firebird:
                    paramName = string.Format("@{0}", fieldName);
                    break;
                case DbTypes.MySql:
                    paramName = string.Format("?{0}", fieldName);
                    break;
                default:
                    paramName = fieldName;
                    break;
            }

            return paramName;
        }

        /// <summary>
        /// The prefixed name is placed into the provider's marker format string from
        /// DataSourceInformation, so the text used in SQL depends on that format.
        /// </summary>
        public string GetParameterMarker(string fieldName)
        {
            return string.Format(DataSourceInformation.ParameterMarkerFormat, GetParameterName(fieldName));
        }

        /// <summary>
        /// Table and field names go into the SQL text as given, without quoting, and the query runs
        /// on its own connection through ExecScalar.
        /// </summary>
        public object GetMax(string tableName, string field)
        {
            string sql = string.Format("SELECT MAX({0}) FROM {1}", field, tableName);
            object o = ExecScalar(sql);

            return o;
        }

        /// <summary>
        /// On an empty table SQL MAX yields NULL, so the value handed to SimpleUtils.IfNull is not
        /// a number; 0ul is passed as the fallback.
        /// </summary>
        public ulong GetMaxId(string tableName, string field)
        {
            object o = GetMax(tableName, field);
            ulong id = SimpleUtils.IfNull(o, 0ul);

            return id;
        }

        /// <summary>
        /// Core of the update path: sets text and type on the given command and returns the count
        /// from ExecuteNonQuery. It does not touch parameters or the connection.
        /// </summary>
        public int ExecUpdate(string sql, DbCommand cm)
        {
            cm.CommandText = sql;
            cm.CommandType = CommandType.Text;

            return cm.ExecuteNonQuery();
        }

        /// <summary>
        /// Opens its own connection and closes it in finally, also when the update throws.
        /// </summary>
        public int ExecUpdate(string sql)
        {
            int rowsAffected = -1;
            DbConnection cn = null;

            try
            {
                cn = GetConnection();
                rowsAffected = ExecUpdate(sql, cn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return rowsAffected;
        }

        /// <summary>
        /// When the caller passes an open connection, for example one holding a transaction, it
        /// stays open afterwards.
        /// </summary>
        public int ExecUpdate(string sql, DbConnection cn)
        {
            int rowsAffected = -1;
            bool isConnected = false;

            // isConnected records that this call opened the connection, so the finally block
            // closes that connection and no caller-opened one.
            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            try
            {
                DbCommand cm = GetCommand(cn);
                rowsAffected = ExecUpdate(sql, cm);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isConnected)
                    cn.Close();
            }

            return rowsAffected;
        }

        public int ExecUpdate(string sql, DbParameter[] p)
        {
            int rowsAffected = -1;
            DbConnection cn = null;

            try
            {
                cn = GetConnection();
                rowsAffected = ExecUpdate(sql, p, cn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return rowsAffected;
        }

        /// <summary>
        /// Order matters: parameters are attached before execution, and output values are copied
        /// back only afterwards, once the provider has filled them.
        /// </summary>
        public int ExecUpdate(string sql, DbParameter[] p, DbConnection cn)
        {
            int rowsAffected = -1;
            bool isConnected = false;

            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            try
            {
                DbCommand cm = GetCommand(cn);
                AddParameters(cm, p);
                rowsAffected = ExecUpdate(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isConnected)
                    cn.Close();
            }

            return rowsAffected;
        }

        /// <summary>
        /// Uses the caller's command and its connection as they are. That connection must already
        /// be open, and nothing is closed here.
        /// </summary>
        public int ExecUpdate(string sql, DbParameter[] p, DbCommand cm)
        {
            int rowsAffected = -1;

            try
            {
                AddParameters(cm, p);
                rowsAffected = ExecUpdate(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return rowsAffected;
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, or null when there are no rows.
        /// </summary>
        public object ExecScalar(string sql, DbCommand cm)
        {
            cm.CommandText = sql;
            cm.CommandType = CommandType.Text;

            return cm.ExecuteScalar();
        }

        /// <summary>
        /// The typed null local selects the DbParameter[] overload; a bare null argument would be
        /// ambiguous among the DbCommand, DbParameter[] and DbConnection overloads.
        /// </summary>
        public object ExecScalar(string sql)
        {
            DbParameter[] dp = null;

            return ExecScalar(sql, dp);
        }

        /// <summary>
        /// Same connection lifecycle as ExecUpdate(string, DbParameter[]): a fresh connection,
        /// closed in finally.
        /// </summary>
        public object ExecScalar(string sql, DbParameter[] p)
        {
            DbConnection cn = null;
            object value = null;

            try
            {
                cn = GetConnection();
                value = ExecScalar(sql, p, cn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return value;
        }

        public object ExecScalar(string sql, DbConnection cn)
        {
            DbParameter[] dp = null;

            return ExecScalar(sql, dp, cn);
        }

        public object ExecScalar(string sql, DbParameter[] p, DbConnection cn)
        {
            bool isConnected = false;

            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            object value = null;

            try
            {
                DbCommand cm = GetCommand(cn);
                AddParameters(cm, p);
                value = ExecScalar(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isConnected)
                    cn.Close();
            }

            return value;
        }

        public object ExecScalar(string sql, DbParameter[] p, DbCommand cm)
        {
            object value = null;

            try
            {
                AddParameters(cm, p);
                value = ExecScalar(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return value;
        }

        /// <summary>
        /// The reader is returned still open and still using its command's connection.
        /// </summary>
        public DbDataReader ExecReader(string sql, DbCommand cm)
        {
            cm.CommandText = sql;
            cm.CommandType = CommandType.Text;

            DbDataReader dr = cm.ExecuteReader();

            return dr;
        }

        public DbDataReader ExecReader(string sql, DbConnection cn)
        {
            DbParameter[] dp = null;

            return ExecReader(sql, dp, cn);
        }

        public DbDataReader ExecReader(string sql, DbParameter[] p, DbConnection cn)
        {
            // The connection is left open here, because the returned reader still needs it. The
            // caller must close the reader and the connection. Only a failure closes a connection
            // that this method opened.
            bool isConnected = false;

            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            DbDataReader dr = null;

            try
            {
                DbCommand cm = GetCommand(cn);
                AddParameters(cm, p);
                dr = ExecReader(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                if (isConnected)
                    cn.Close();
                throw ex;
            }

            return dr;
        }

        /// <summary>
        /// Fill with a DataTable loads the first result set only; ExecQueryEx fills a DataSet with
        /// one table per result set.
        /// </summary>
        public DataTable ExecQuery(string sql, DbCommand cm)
        {
            cm.CommandText = sql;
            cm.CommandType = CommandType.Text;

            DbDataAdapter da = GetDataAdapter();
            da.SelectCommand = cm;
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }

        public DataTable ExecQuery(string sql)
        {
            DbParameter[] dp = null;

            return ExecQuery(sql, dp);
        }

        /// <summary>
        /// The DataTable is fully loaded before finally closes the connection, so it can be used
        /// after return without a connection.
        /// </summary>
        public DataTable ExecQuery(string sql, DbParameter[] p)
        {
            DbConnection cn = null;
            DataTable dt = null;

            try
            {
                cn = GetConnection();
                dt = ExecQuery(sql, p, cn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return dt;
        }

        public DataTable ExecQuery(string sql, DbConnection cn)
        {
            DbParameter[] dp = null;

            return ExecQuery(sql, dp, cn);
        }

        public DataTable ExecQuery(string sql, DbParameter[] p, DbConnection cn)
        {
            bool isConnected = false;

            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            DataTable dt = null;

            try
            {
                DbCommand cm = GetCommand(cn);
                AddParameters(cm, p);
                dt = ExecQuery(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isConnected)
                    cn.Close();
            }

            return dt;
        }

        public DataTable ExecQuery(string sql, DbParameter[] p, DbCommand cm)
        {
            DataTable dt = null;

            try
            {
                AddParameters(cm, p);
                dt = ExecQuery(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Each result set becomes its own table in the DataSet, named by the adapter as Table,
        /// Table1 and so on.
        /// </summary>
        public DataSet ExecQueryEx(string sql, DbCommand cm)
        {
            cm.CommandText = sql;
            cm.CommandType = CommandType.Text;

            DbDataAdapter da = GetDataAdapter();
            da.SelectCommand = cm;
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds;
        }

        public DataSet ExecQueryEx(string sql)
        {
            DbParameter[] dp = null;

            return ExecQueryEx(sql, dp);
        }

        /// <summary>
        /// As with ExecQuery, the DataSet is fully loaded before the connection this method opened
        /// is closed.
        /// </summary>
        public DataSet ExecQueryEx(string sql, DbParameter[] p)
        {
            DbConnection cn = null;
            DataSet ds = null;

            try
            {
                cn = GetConnection();
                ds = ExecQueryEx(sql, p, cn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return ds;
        }

        public DataSet ExecQueryEx(string sql, DbConnection cn)
        {
            DbParameter[] dp = null;

            return ExecQueryEx(sql, dp, cn);
        }

        public DataSet ExecQueryEx(string sql, DbParameter[] p, DbConnection cn)
        {
            bool isConnected = false;

            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            DataSet ds = null;

            try
            {
                DbCommand cm = GetCommand(cn);
                AddParameters(cm, p);
                ds = ExecQueryEx(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isConnected)
                    cn.Close();
            }

            return ds;
        }

        public DataSet ExecQueryEx(string sql, DbParameter[] p, DbCommand cm)
        {
            DataSet ds = null;

            try
            {
                AddParameters(cm, p);
                ds = ExecQueryEx(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        /// <summary>
        /// Here sql is a stored procedure name rather than a statement, because CommandType is
        /// StoredProcedure. The returned count is whatever ExecuteNonQuery reports for the
        /// procedure.
        /// </summary>
        public int ExecProcedureNonQuery(string sql, DbCommand cm)
        {
            cm.CommandText = sql;
            cm.CommandType = CommandType.StoredProcedure;

            return cm.ExecuteNonQuery();
        }

        public int ExecProcedureNonQuery(string sql)
        {
            DbParameter[] dp = null;

            return ExecProcedureNonQuery(sql, dp);
        }

        public int ExecProcedureNonQuery(string sql, DbParameter[] p)
        {
            int rowsAffected = -1;
            DbConnection cn = null;

            try
            {
                cn = GetConnection();
                rowsAffected = ExecProcedureNonQuery(sql, p, cn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return rowsAffected;
        }

        public int ExecProcedureNonQuery(string sql, DbParameter[] p, DbConnection cn)
        {
            int rowsAffected = -1;
            bool isConnected = false;

            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            try
            {
                DbCommand cm = GetCommand(cn);
                AddParameters(cm, p);
                rowsAffected = ExecProcedureNonQuery(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isConnected)
                    cn.Close();
            }

            return rowsAffected;
        }

        public int ExecProcedureNonQuery(string sql, DbParameter[] p, DbCommand cm)
        {
            int rowsAffected = -1;

            try
            {
                AddParameters(cm, p);
                rowsAffected = ExecProcedureNonQuery(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Procedure counterpart of ExecQuery(string, DbCommand): the procedure's first result set
        /// fills one DataTable.
        /// </summary>
        public DataTable ExecProcedure(string sql, DbCommand cm)
        {
            cm.CommandText = sql;
            cm.CommandType = CommandType.StoredProcedure;

            DbDataAdapter da = GetDataAdapter();
            da.SelectCommand = cm;
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }

        public DataTable ExecProcedure(string sql)
        {
            DbParameter[] dp = null;

            return ExecProcedure(sql, dp);
        }

        public DataTable ExecProcedure(string sql, DbParameter[] p)
        {
            DbConnection cn = null;
            DataTable dt = null;

            try
            {
                cn = GetConnection();
                dt = ExecProcedure(sql, p, cn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return dt;
        }

        public DataTable ExecProcedure(string sql, DbParameter[] p, DbConnection cn)
        {
            bool isConnected = false;

            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            DataTable dt = null;

            try
            {
                DbCommand cm = GetCommand(cn);
                AddParameters(cm, p);
                dt = ExecProcedure(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isConnected)
                    cn.Close();
            }

            return dt;
        }

        public DataTable ExecProcedure(string sql, DbParameter[] p, DbCommand cm)
        {
            DataTable dt = null;

            try
            {
                AddParameters(cm, p);
                dt = ExecProcedure(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Procedure counterpart of ExecQueryEx(string, DbCommand): each result set of the
        /// procedure becomes a table in the DataSet.
        /// </summary>
        public DataSet ExecProcedureEx(string sql, DbCommand cm)
        {
            cm.CommandText = sql;
            cm.CommandType = CommandType.StoredProcedure;

            DbDataAdapter da = GetDataAdapter();
            da.SelectCommand = cm;
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds;
        }

        public DataSet ExecProcedureEx(string sql, DbParameter[] p)
        {
            DbConnection cn = null;
            DataSet ds = null;

            try
            {
                cn = GetConnection();
                ds = ExecProcedureEx(sql, p, cn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return ds;
        }

        public DataSet ExecProcedureEx(string sql, DbParameter[] p, DbConnection cn)
        {
            bool isConnected = false;

            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
                isConnected = true;
            }

            DataSet ds = null;

            try
            {
                DbCommand cm = GetCommand(cn);
                AddParameters(cm, p);
                ds = ExecProcedureEx(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isConnected)
                    cn.Close();
            }

            return ds;
        }

        public DataSet ExecProcedureEx(string sql, DbParameter[] p, DbCommand cm)
        {
            DataSet ds = null;

            try
            {
                AddParameters(cm, p);
                ds = ExecProcedureEx(sql, cm);
                SetOutputValue(cm, p);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        /// <summary>
        /// Does nothing for null or an already closed connection, so finally blocks can call it
        /// even when GetConnection threw and cn is still null.
        /// </summary>
        public void CloseConnection(DbConnection cn)
        {
            if (cn != null && cn.State != ConnectionState.Closed)
                cn.Close();
        }

        /// <summary>
        /// Closes the connection behind a command, such as one made by GetCommand().
        /// </summary>
        public void CloseConnection(DbCommand cm)
        {
            CloseConnection(cm.Connection);
        }

        protected void SetOutputValue(DbCommand cm, DbParameter[] p)
        {
            for (int i = 0; i < cm.Parameters.Count; i++)
                if (cm.Parameters[i].Direction != ParameterDirection.Input)
                    p[i].Value = cm.Parameters[i].Value;
        }

        /// <summary>
        /// When p is null, the command is left unchanged and keeps any parameters it already has.
        /// </summary>
        public void AddParameters(DbCommand cm, DbParameter[] p)
        {
            if (p == null)
                return;

            // The command takes exactly p, also when it is reused from an earlier call.
            cm.Parameters.Clear();

            // Clones are added instead of p itself, because an ADO.NET parameter can belong to
            // only one command's collection at a time. This lets the caller reuse p in later
            // calls.
            DbParameter[] dp = CloneParameters(p);

            if (dp != null && dp.Length > 0)
                for (int i = 0; i < dp.Length; i++)
                    cm.Parameters.Add(dp[i]);
        }

        /// <summary>
        /// Unlike the array overload, this neither clears the collection nor clones, so the listed
        /// objects themselves are attached and existing parameters stay.
        /// </summary>
        public void AddParameters(DbCommand cm, System.Collections.ArrayList al)
        {
            if (al == null || al.Count < 1)
                return;

            for (int i = 0; i < al.Count; i++)
                cm.Parameters.Add(al[i] as DbParameter);
        }

        /// <summary>
        /// Copies each parameter into a new one from this instance's factory. Null or empty input
        /// gives null, which AddParameters treats as nothing to add.
        /// </summary>
        public DbParameter[] CloneParameters(DbParameter[] p)
        {
            if (p == null || p.Length < 1)
                return null;

            DbParameter[] pCloned = new DbParameter[p.Length];

            for (int i = 0; i < p.Length; i++)
            {
                pCloned[i] = GetParameter();

                // For Oracle, SQL Server and OLE DB parameters, the provider-specific type is
                // copied after DbType, so it is the type that counts. These branches expect the
                // factory to create the same parameter class as the source.
                if (p[i] is OracleParameter)
                {
                    OracleParameter l_pSource = p[i] as OracleParameter;
                    OracleParameter l_pTarget = pCloned[i] as OracleParameter;

                    l_pTarget.DbType = l_pSource.DbType;
                    l_pTarget.OracleType = l_pSource.OracleType;
                }
                else if (p[i] is SqlParameter)
                {
                    SqlParameter l_pSource = p[i] as SqlParameter;
                    SqlParameter l_pTarget = pCloned[i] as SqlParameter;

                    l_pTarget.DbType = l_pSource.DbType;
                    l_pTarget.SqlDbType = l_pSource.SqlDbType;
                }
                else if (p[i] is OleDbParameter)
                {
                    OleDbParameter l_pSource = p[i] as OleDbParameter;
                    OleDbParameter l_pTarget = pCloned[i] as OleDbParameter;

                    l_pTarget.DbType = l_pSource.DbType;
                    l_pTarget.OleDbType = l_pSource.OleDbType;
                }
                else
                    pCloned[i].DbType = p[i].DbType;

                // Direction is copied so that SetOutputValue can tell which clones to read back.
                pCloned[i].Direction = p[i].Direction;
                pCloned[i].ParameterName = p[i].ParameterName;
                pCloned[i].Size = p[i].Size;
                pCloned[i].SourceColumn = p[i].SourceColumn;
                pCloned[i].SourceColumnNullMapping = p[i].SourceColumnNullMapping;
                pCloned[i].SourceVersion = p[i].SourceVersion;
                pCloned[i].Value = p[i].Value;
            }

            return pCloned;
        }

        /// <summary>
        /// Calls Clone on each element; an element whose clone is not ICloneable ends up null in
        /// the result. Null or empty input gives null.
        /// </summary>
        public static System.ICloneable[] CloneParameters(System.ICloneable[] p)
        {
            if (p == null || !(p.Length >= 1))
                return null;

            System.ICloneable[] clonedParameters = new System.ICloneable[p.Length];

            for (int i = 0; i < p.Length; i++)
            {
                clonedParameters[i] = p[i].Clone() as System.ICloneable;
            }

            return clonedParameters;
        }

        /// <summary>
        /// The always-false condition returns no rows, and SchemaOnly with KeyInfo asks only for
        /// column metadata including key columns, so no table data is read. The reader is closed
        /// before finally closes the connection.
        /// </summary>
        public DataTable GetSchemaTable(string tableName)
        {
            DbConnection cn = null;

            DataTable dtResult = null;

            try
            {
                cn = GetConnection();
                DbCommand cm = GetCommand(cn);
                cm.CommandText = string.Format("select * from {0} where 0=1", tableName);
                cm.CommandType = CommandType.Text;

                DbDataReader dr = cm.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
                dtResult = dr.GetSchemaTable();
                dr.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(cn);
            }

            return dtResult;
        }

        /// <summary>
        /// Turns a value into SQL literal text. Null or DBNull becomes unquoted null, and anything
        /// else is converted with ToString and quoted, so 42 becomes '42'.
        /// </summary>
        public string GetDbString(object text)
        {
            if (text == null || Convert.IsDBNull(text))
                return "null";
            else
                return GetDbString(text.ToString());
        }

        /// <summary>
        /// Single quotes inside the text are doubled, so it's becomes 'it''s'.
        /// </summary>
        public string GetDbString(string text)
        {
            if (text == null || Convert.IsDBNull(text))
                return "null";
            else
                return string.Format("'{0}'", text.Replace("'", "''"));
        }

        /// <summary>
        /// Created on first read and reused afterwards; the constructor's fallback probe may be
        /// that first read.
        /// </summary>
        DataSourceInfo _dataSourceInfo;
        public DataSourceInfo DataSourceInformation
        {
            get
            {
                if (_dataSourceInfo == null)
                    _dataSourceInfo = new DataSourceInfo(this);

                return _dataSourceInfo;
            }
        }

        /// <summary>
        /// Created on first read and reused for the life of this instance.
        /// </summary>
        SchemaInfo _schemaInfo;
        public SchemaInfo SchemaInformation
        {
            get
            {
                if (_schemaInfo == null)
                    _schemaInfo = new SchemaInfo(this);

                return _schemaInfo;
            }
        }
    }
}
