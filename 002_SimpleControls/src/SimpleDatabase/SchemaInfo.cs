/*
 * Reads database catalog metadata (databases, tables, views, users, columns, routines, indexes and
 * package source) through the wrapped Db object and reshapes each provider's own schema output
 * into DataTables with fixed columns. Every public method first builds its empty result table,
 * takes a connection from _db.GetConnection and switches on _db.ProviderInvariantName, and for
 * OleDb often on _db.DbType. The chosen branch uses either a DbConnection.GetSchema collection or
 * a hand-written catalog query, copies the needed provider columns, and the method closes the
 * connection in a finally block. The protected helpers work on the caller's connection and target
 * table and only append rows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Data;

namespace SimpleControls.SimpleDatabase
{
    /// <summary>
    /// Summary description for SchemaInfo.
    /// </summary>
    public class SchemaInfo
    {
        // Constants
        private const String SQL_CLIENT = "System.Data.SqlClient";
        /// <summary>
        /// Together with SQL_CLIENT these are the provider invariant names every public method
        /// switches on; ODBC, and any name not listed here, reach no filling branch, so those
        /// callers get back an empty table that still has the expected columns.
        /// </summary>
        private const String ORACLE_CLIENT = "System.Data.OracleClient";
        private const String FIREBIRD_CLIENT = "FirebirdSql.Data.FirebirdClient";
        private const String OLEDB = "System.Data.OleDb";
        private const String ODBC = "System.Data.Odbc";
        
        // Fields
        private const String ID = "ID";
        /// <summary>
        /// These names serve twice: as column names of the result tables built here and, in several
        /// branches (OracleClient especially), as the column names read from the provider's own
        /// schema rows, so renaming one changes both sides.
        /// </summary>
        private const String OWNER = "OWNER";
        private const String NAME = "NAME";
        private const String TYPE = "TYPE";
        private const String SYSTEM = "SYSTEM";
        private const String USER = "USER";
        // View
        private const String UPDATABLE = "UPDATABLE";
        /// <summary>
        /// DEFINITION is also the column read from the Firebird Views collection, so it must match
        /// that provider's column name as well as name the output column.
        /// </summary>
        private const String DEFINITION = "DEFINITION";

        // Schemas
        private const String SCHEMA_DATABASES = "Databases";
        /// <summary>
        /// Tables, Views and Users are passed to GetSchema as collection names as well as naming
        /// the result tables; Databases only names the result table, since databases come from a
        /// direct query.
        /// </summary>
        private const String SCHEMA_TABLES = "Tables";
        private const String SCHEMA_VIEWS = "Views";
        private const String SCHEMA_USERS = "Users";
        // Columns
        private const String SCHEMA_COLUMNS = "Columns";
        /// <summary>
        /// TABLE_NAME and COLUMN_NAME name output columns and are also looked up verbatim in the
        /// OracleClient, OleDb and Firebird schema rows; the SqlClient branches read lower-case
        /// literals instead.
        /// </summary>
        private const String TABLE_NAME = "TABLE_NAME";
        private const String COLUMN_NAME = "COLUMN_NAME";
        private const String SEQUENCE = "SEQUENCE";
        private const String DATATYPE = "DATATYPE";
        private const String LENGTH = "LENGTH";
        private const String PRECISION = "PRECISION";
        private const String SCALE = "SCALE";
        private const String NULLABLE = "NULLABLE";
        private const String DEFAULT_VALUE = "DEFAULT_VALUE";
        // Procedures
        private const String SCHEMA_PROCEDURES = "Procedures";
        /// <summary>
        /// PROCEDURE and FUNCTION are inserted into the ROUTINE_TYPE filter of the
        /// INFORMATION_SCHEMA.ROUTINES query and the TYPE filter of the ALL_SOURCE query, so their
        /// text must match the values those catalogs hold.
        /// </summary>
        private const String PROCEDURE = "PROCEDURE";
        /// <summary>
        /// SCHEMA_FUNCTIONS names the functions result and is the Firebird collection name; the
        /// OleDb fallback for functions queries the Procedures collection instead.
        /// </summary>
        private const String SCHEMA_FUNCTIONS = "Functions";
        private const String FUNCTION = "FUNCTION";
        // Indexes
        private const String SCHEMA_INDEXES = "Indexes";
        private const String SCHEMA_INDEXCOLUMNS = "IndexColumns";
        /// <summary>
        /// INDEX_NAME, INDEX_OWNER and TABLE_OWNER are also read directly from OracleClient index
        /// rows, and INDEX_NAME from OleDb and Firebird rows.
        /// </summary>
        private const String INDEX_NAME = "INDEX_NAME";
        private const String INDEX_OWNER = "INDEX_OWNER";
        private const String TABLE_OWNER = "TABLE_OWNER";
        /// <summary>
        /// COLUMN_SORT is filled only by the OracleClient branch of GetIndexColumns; other
        /// providers leave it null.
        /// </summary>
        private const String COLUMN_SORT = "COLUMN_SORT";
        // Package
        private const String SCHEMA_PACKAGES = "Packages";
        /// <summary>
        /// Package tables are only ever filled from ALL_SOURCE through GetOracleSource.
        /// </summary>
        private const String SCHEMA_PACKAGEBODIES = "PackageBodies";

        #region Fields

        /// <summary>
        /// The only state. It supplies the provider name, the database type, a connection per
        /// public call and the query executor, and it is assigned only in the constructor.
        /// </summary>
        private Db _db;

        #endregion

        /// <summary>
        /// The reference is stored as given; every method dereferences it for the provider name and
        /// a connection, so it must be non-null before any call.
        /// </summary>
        public SchemaInfo(Db db)
        {
            _db = db;
        }


        /// <summary>
        /// Runs a direct query against master.dbo.sysdatabases on the caller's connection and
        /// appends one row per database, mapping dbid to ID and name to NAME. It leaves the
        /// connection open; GetDatabases closes it. Rows are appended, so calling it twice on the
        /// same table duplicates them.
        /// </summary>
        protected void GetMSSqlDatabases(DbConnection cn, DataTable databases)
        {
            string query = @"select name,dbid from master.dbo.sysdatabases";
            DataTable dtSys = _db.ExecQuery(query, cn);
            DataRowCollection rows = dtSys.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                // NewRow takes the target's schema, so the target must already have ID and NAME
                // columns, as GetDatabases sets up before calling.
                DataRow row = databases.NewRow();
                row[ID] = rows[i]["dbid"];
                row[NAME] = rows[i]["name"];
                databases.Rows.Add(row);
            }
        }


        /// <summary>
        /// Get a list of databases in a server.
        /// </summary>
        /// <returns> the result set with columns (ID,NAME)</returns>
        public DataTable GetDatabases()
        {
            // The table is built before any provider check so that unsupported providers still get
            // an empty table with ID and NAME columns.
            DataTable databases = new DataTable(SCHEMA_DATABASES);
            databases.Columns.Add(ID, typeof(int));
            databases.Columns.Add(NAME, typeof(String));

            // Every branch below uses this one connection, which the finally block closes whether
            // filling succeeds or throws.
            DbConnection cn = _db.GetConnection();
            try
            {
                // Only SqlClient, and OleDb when the Db reports an MSSql database, produce rows;
                // an OracleClient Db, for example, gets the empty table back.
                switch (_db.ProviderInvariantName)
                {
                    case SQL_CLIENT:
                        GetMSSqlDatabases(cn, databases);
                        break;
                    case OLEDB:
                        // For OleDb the invariant name does not identify the database behind it,
                        // so DbType decides whether the sysdatabases query applies.
                        if (_db.DbType == Db.DbTypes.MSSql)
                        {
                            GetMSSqlDatabases(cn, databases);
                        }
                        break;
                }
            }
            catch
            {
                // The bare throw rethrows the original exception with its stack trace unchanged;
                // the finally block below still runs first.
                throw;
            }
            finally
            {
                // Closing here, on success and failure alike, keeps the connection private to this
                // call; the null check skips Close when no connection object exists.
                if (cn != null) cn.Close();
            }
            // An empty table, not null, is returned when no branch matched.
            return databases;
        }

        /// <summary>
        /// Get a list of tables in the database.
        /// </summary>
        /// <returns> the result set with columns (OWNER, NAME, TYPE)</returns>
        public DataTable GetTables()
        {
            // Delegates with a null owner, which leaves the schema restriction unset so tables of
            // every owner are listed.
            return GetTables(null);
        }

        /// <summary>
        /// Get a list of tables in the database.
        /// </summary>
        /// <param name="owner"> filter the tables which are belong to this owner. It can be null to get all tables.</param>
        /// <returns> the result set with columns (OWNER, NAME, TYPE)</returns>
        public DataTable GetTables(String owner)
        {
            // TYPE is always one of the USER or SYSTEM constants, never the provider's own type
            // text.
            DataTable tables = new DataTable(SCHEMA_TABLES);
            tables.Columns.Add(OWNER, typeof(String));
            tables.Columns.Add(NAME, typeof(String));
            tables.Columns.Add(TYPE, typeof(String));

            DbConnection cn = _db.GetConnection();
            try
            {
                DataTable dtSys = null;
                DataRowCollection rows = null;
                // Dispatch is by exact invariant-name string; each provider needs its own branch
                // because both the column names and the restriction positions differ, for instance
                // table_schema here against OWNER_NAME for Firebird.
                switch (_db.ProviderInvariantName)
                {
                    // ODBC is listed only to return the empty table.
                    case ODBC:
                        break;
                    case SQL_CLIENT:
                        // SqlClient Tables restrictions start with catalog, schema and table;
                        // owner fills the schema slot, and null slots do not restrict.
                        dtSys = cn.GetSchema(SCHEMA_TABLES, new String[] { null, owner, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            // The collection also returns views, so only rows whose table_type is
                            // exactly BASE TABLE are kept, all marked USER; a row with table_type
                            // VIEW is skipped.
                            if (rows[i]["table_type"].Equals("BASE TABLE"))
                            {
                                DataRow row = tables.NewRow();
                                row[OWNER] = rows[i]["table_schema"];
                                row[NAME] = rows[i]["table_name"];
                                row[TYPE] = USER;
                                tables.Rows.Add(row);
                            }
                        }
                        break;
                    case ORACLE_CLIENT:
                        // OracleClient's first Tables restriction is the owner, so the owner goes
                        // in position one here.
                        dtSys = cn.GetSchema(SCHEMA_TABLES, new String[] { owner, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = tables.NewRow();
                            row[OWNER] = rows[i][OWNER];
                            row[NAME] = rows[i][TABLE_NAME];
                            // Oracle reports the table kind in its own TYPE column; only the exact
                            // text User maps to USER, and anything else, including a different
                            // case, maps to SYSTEM.
                            row[TYPE] = rows[i][TYPE].Equals("User") ? USER : SYSTEM;
                            tables.Rows.Add(row);
                        }
                        break;
                    case OLEDB:
                        // OleDb restricts on the schema in the second of four slots.
                        dtSys = cn.GetSchema(SCHEMA_TABLES, new String[] { null, owner, null, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            // type is a small code: 0 for TABLE, 1 for SYSTEM TABLE, 2 for ACCESS
                            // TABLE and -1 for anything else such as VIEW. Rows left at -1 are
                            // dropped and every other non-zero code becomes SYSTEM, so an ACCESS
                            // TABLE row appears with TYPE SYSTEM.
                            int type = -1;
                            if (rows[i]["TABLE_TYPE"].Equals("TABLE")) type = 0;
                            else if (rows[i]["TABLE_TYPE"].Equals("SYSTEM TABLE")) type = 1;
                            else if (rows[i]["TABLE_TYPE"].Equals("ACCESS TABLE")) type = 2;
                            if (type != -1)
                            {
                                DataRow row = tables.NewRow();
                                row[OWNER] = rows[i]["TABLE_SCHEMA"];
                                row[NAME] = rows[i][TABLE_NAME];
                                row[TYPE] = type == 0 ? USER : SYSTEM;
                                tables.Rows.Add(row);
                            }
                        }
                        break;
                    case FIREBIRD_CLIENT:
                        // Firebird uses the same restriction shape as OleDb here.
                        dtSys = cn.GetSchema(SCHEMA_TABLES, new String[] { null, owner, null, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            int type = -1;
                            // Firebird spells the system kind SYSTEM_TABLE with an underscore,
                            // unlike the OleDb branch; a row with any other TABLE_TYPE stays at -1
                            // and is skipped.
                            if (rows[i]["TABLE_TYPE"].Equals("TABLE")) type = 0;
                            else if (rows[i]["TABLE_TYPE"].Equals("SYSTEM_TABLE")) type = 1;
                            if (type != -1)
                            {
                                DataRow row = tables.NewRow();
                                // The owner comes from OWNER_NAME in this collection rather than
                                // from a schema column.
                                row[OWNER] = rows[i]["OWNER_NAME"];
                                row[NAME] = rows[i][TABLE_NAME];
                                row[TYPE] = type == 0 ? USER : SYSTEM;
                                tables.Rows.Add(row);
                            }
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return tables;
        }

        /// <summary>
        /// get a list of views in the database.
        /// </summary>
        /// <returns> the result set with columns (OWNER, NAME, UPDATABLE, DEFINITION)</returns>
        public DataTable GetViews()
        {
            // A null owner means views of every owner.
            return GetViews(null);
        }


        /// <summary>
        /// Reads INFORMATION_SCHEMA.VIEWS with a hand-built query and appends rows to the caller's
        /// table. IS_UPDATABLE becomes 1 only for the exact text YES and 0 otherwise, and
        /// VIEW_DEFINITION is copied as the definition. The connection is left open for the caller
        /// to close.
        /// </summary>
        protected void GetMSSqlViews(String owner, DbConnection cn, DataTable views)
        {
            // The owner is embedded as a literal with each single quote doubled, so a'b becomes
            // 'a''b'. A null owner becomes the text NULL, which makes 'NULL'='NULL' true and
            // returns views of every schema.
            string query = string.Format(@"SELECT * FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_SCHEMA='{0}' or '{0}'='NULL'", owner == null ? "NULL" : owner.Replace("'", "''"));
            DataTable dtSys = _db.ExecQuery(query, cn);
            DataRowCollection rows = dtSys.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                DataRow row = views.NewRow();
                row[OWNER] = rows[i]["TABLE_SCHEMA"];
                row[NAME] = rows[i][TABLE_NAME];
                row[UPDATABLE] = rows[i]["IS_UPDATABLE"].Equals("YES") ? 1 : 0;
                row[DEFINITION] = rows[i]["VIEW_DEFINITION"];
                views.Rows.Add(row);	
            }
        }

        /// <summary>
        /// get a list of views in the database.
        /// </summary>
        /// <param name="owner"> filter the views which are belong to this owner. It can be null to get all views.</param>
        /// <returns> the result set with columns (OWNER, NAME, UPDATABLE, DEFINITION)</returns>
        public DataTable GetViews(String owner)
        {
            // UPDATABLE is an int column holding 1 or 0 on the SqlClient path and fixed at 0 for
            // OracleClient and Firebird, where updatability is not read.
            DataTable views = new DataTable(SCHEMA_VIEWS);
            views.Columns.Add(OWNER, typeof(String));
            views.Columns.Add(NAME, typeof(String));
            views.Columns.Add(UPDATABLE, typeof(int));
            views.Columns.Add(DEFINITION, typeof(String));

            DbConnection cn = _db.GetConnection();
            try
            {
                DataTable dtSys = null;
                DataRowCollection rows = null;
                switch (_db.ProviderInvariantName)
                {
                    case ODBC:
                        break;
                    case SQL_CLIENT:
                        // SqlClient views come from the INFORMATION_SCHEMA query, which supplies
                        // IS_UPDATABLE and VIEW_DEFINITION.
                        GetMSSqlViews(owner, cn, views);
                        break;
                    case ORACLE_CLIENT:
                        // OracleClient's view restriction has the owner first; VIEW_NAME and TEXT
                        // supply name and source, and UPDATABLE is fixed at 0.
                        dtSys = cn.GetSchema(SCHEMA_VIEWS, new String[] { owner, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = views.NewRow();
                            row[OWNER] = rows[i][OWNER];
                            row[NAME] = rows[i]["VIEW_NAME"];
                            row[UPDATABLE] = 0;
                            row[DEFINITION] = rows[i]["TEXT"];
                            views.Rows.Add(row);
                        }
                        break;
                    case OLEDB:
                        // Through OleDb an MSSql database reuses the SqlClient query; any other
                        // database falls back to the OleDb Views collection.
                        switch (_db.DbType)
                        {
                            case Db.DbTypes.MSSql:
                                GetMSSqlViews(owner, cn, views);
                                break;
                            default:
                                dtSys = cn.GetSchema(SCHEMA_VIEWS, new String[] { null, owner, null });
                                rows = dtSys.Rows;
                                for (int i = 0; i < rows.Count; i++)
                                {
                                    DataRow row = views.NewRow();
                                    row[OWNER] = rows[i]["TABLE_SCHEMA"];
                                    row[NAME] = rows[i][TABLE_NAME];
                                    // IS_UPDATABLE is copied into the int column as the provider
                                    // returns it, with no YES test as in GetMSSqlViews.
                                    row[UPDATABLE] = rows[i]["IS_UPDATABLE"];
                                    row[DEFINITION] = rows[i]["VIEW_DEFINITION"];
                                    views.Rows.Add(row);
                                }
                                break;
                        }
                        break;
                    case FIREBIRD_CLIENT:
                        // Firebird names the owner VIEW_SCHEMA and the source DEFINITION, and
                        // UPDATABLE is fixed at 0.
                        dtSys = cn.GetSchema(SCHEMA_VIEWS, new String[] { null, owner, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = views.NewRow();
                            row[OWNER] = rows[i]["VIEW_SCHEMA"];
                            row[NAME] = rows[i]["VIEW_NAME"];
                            row[UPDATABLE] = 0;
                            row[DEFINITION] = rows[i][DEFINITION];
                            views.Rows.Add(row);
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return views;
        }

        /// <summary>
        /// get a list of users in the database.
        /// </summary>
        /// <returns> the result set with columns (ID, NAME)</returns>
        public DataTable GetUsers()
        {
            // Only SqlClient and OracleClient fill this table.
            DataTable users = new DataTable(SCHEMA_USERS);
            users.Columns.Add(ID, typeof(int));
            users.Columns.Add(NAME, typeof(String));

            DbConnection cn = _db.GetConnection();
            try
            {
                DataTable dtSys = null;
                DataRowCollection rows = null;
                switch (_db.ProviderInvariantName)
                {
                    // These providers fall through to an empty table.
                    case ODBC:
                    case OLEDB:
                    case FIREBIRD_CLIENT:
                        break;
                    case SQL_CLIENT:
                        // The Users collection is read without restrictions, so every user is
                        // listed; SqlClient's uid and user_name map onto ID and NAME.
                        dtSys = cn.GetSchema(SCHEMA_USERS);
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = users.NewRow();
                            row[ID] = rows[i]["uid"];
                            row[NAME] = rows[i]["user_name"];
                            users.Rows.Add(row);
                        }
                        break;
                    case ORACLE_CLIENT:
                        dtSys = cn.GetSchema(SCHEMA_USERS);
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = users.NewRow();
                            // OracleClient already uses ID and NAME as column names, so the
                            // constants index both sides.
                            row[ID] = rows[i][ID];
                            row[NAME] = rows[i][NAME];
                            users.Rows.Add(row);
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return users;
        }


        /// <summary>
        /// get the schema information of the columns of a table or a view specified.
        /// </summary>
        /// <param name="owner"> owner of the table or view</param>
        /// <param name="tableOrViewName"> the name of the table or view </param>
        /// <returns> the result set with columns (OWNER, TABLE_NAME, COLUMN_NAME, SEQUENCE, DATATYPE, LENGTH, PRECISION, SCALE, NULLABLE, DEFAULT_VALUE) </returns>
        public DataTable GetColumns(String owner, String tableOrViewName)
        {
            // SEQUENCE, LENGTH, PRECISION, SCALE and NULLABLE are int columns, so provider values
            // copied into them must convert to int when assigned.
            DataTable schemaColumns = new DataTable(SCHEMA_COLUMNS);
            schemaColumns.Columns.Add(OWNER, typeof(String));
            schemaColumns.Columns.Add(TABLE_NAME, typeof(String));
            schemaColumns.Columns.Add(COLUMN_NAME, typeof(String));
            schemaColumns.Columns.Add(SEQUENCE, typeof(int));
            schemaColumns.Columns.Add(DATATYPE, typeof(String));
            schemaColumns.Columns.Add(LENGTH, typeof(int));
            schemaColumns.Columns.Add(PRECISION, typeof(int));
            schemaColumns.Columns.Add(SCALE, typeof(int));
            schemaColumns.Columns.Add(NULLABLE, typeof(int));
            schemaColumns.Columns.Add(DEFAULT_VALUE, typeof(String));

            DbConnection cn = _db.GetConnection();
            try
            {
                DataTable dtSys = null;
                DataRowCollection rows = null;
                switch (_db.ProviderInvariantName)
                {
                    case ODBC:
                        break;
                    case SQL_CLIENT:
                        // SqlClient Columns restrictions are catalog, schema, table and column;
                        // owner and tableOrViewName narrow it, and a null in either leaves that
                        // part unrestricted.
                        dtSys = cn.GetSchema(SCHEMA_COLUMNS, new String[] { null, owner, tableOrViewName, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = schemaColumns.NewRow();
                            row[OWNER] = rows[i]["table_schema"];
                            row[TABLE_NAME] = rows[i]["table_name"];
                            row[COLUMN_NAME] = rows[i]["column_name"];
                            row[SEQUENCE] = rows[i]["ordinal_position"];
                            row[DATATYPE] = rows[i]["data_type"];
                            row[LENGTH] = rows[i]["character_maximum_length"];
                            row[PRECISION] = rows[i]["numeric_precision"];
                            row[SCALE] = rows[i]["numeric_scale"];
                            // is_nullable is text; YES becomes 1 and anything else 0.
                            row[NULLABLE] = rows[i]["is_nullable"].Equals("YES") ? 1 : 0;
                            row[DEFAULT_VALUE] = rows[i]["column_default"];
                            schemaColumns.Rows.Add(row);
                        }
                        break;
                    case ORACLE_CLIENT:
                        // OracleClient Columns restrictions start with the owner and then the
                        // table name, one slot fewer than the other branches.
                        dtSys = cn.GetSchema(SCHEMA_COLUMNS, new String[] { owner, tableOrViewName, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = schemaColumns.NewRow();
                            row[OWNER] = rows[i][OWNER];
                            row[TABLE_NAME] = rows[i][TABLE_NAME];
                            row[COLUMN_NAME] = rows[i][COLUMN_NAME];
                            // OracleClient's ID column supplies the column order. NULLABLE is Y
                            // for nullable columns, and DEFAULT_VALUE is not assigned, so it stays
                            // null in these rows.
                            row[SEQUENCE] = rows[i][ID];
                            row[DATATYPE] = rows[i][DATATYPE];
                            row[LENGTH] = rows[i][LENGTH];
                            row[PRECISION] = rows[i][PRECISION];
                            row[SCALE] = rows[i][SCALE];
                            row[NULLABLE] = rows[i][NULLABLE].Equals("Y") ? 1 : 0;
                            schemaColumns.Rows.Add(row);
                        }
                        break;
                    case OLEDB:
                        // OleDb uses the same restriction shape as SqlClient but returns
                        // upper-case column names.
                        dtSys = cn.GetSchema(SCHEMA_COLUMNS, new String[] { null, owner, tableOrViewName, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = schemaColumns.NewRow();
                            row[OWNER] = rows[i]["TABLE_SCHEMA"];
                            row[TABLE_NAME] = rows[i][TABLE_NAME];
                            row[COLUMN_NAME] = rows[i][COLUMN_NAME];
                            row[SEQUENCE] = rows[i]["ORDINAL_POSITION"];
                            row[DATATYPE] = rows[i]["DATA_TYPE"];
                            row[LENGTH] = rows[i]["CHARACTER_MAXIMUM_LENGTH"];
                            row[PRECISION] = rows[i]["NUMERIC_PRECISION"];
                            row[SCALE] = rows[i]["NUMERIC_SCALE"];
                            // IS_NULLABLE is copied unconverted here and in the Firebird branch,
                            // so NULLABLE gets whatever the provider returns rather than the 1/0
                            // mapping used for SqlClient and OracleClient.
                            row[NULLABLE] = rows[i]["IS_NULLABLE"];
                            row[DEFAULT_VALUE] = rows[i]["COLUMN_DEFAULT"];
                            schemaColumns.Rows.Add(row);
                        }
                        break;
                    case FIREBIRD_CLIENT:
                        dtSys = cn.GetSchema(SCHEMA_COLUMNS, new String[] { null, owner, tableOrViewName, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = schemaColumns.NewRow();
                            row[OWNER] = rows[i]["TABLE_SCHEMA"];
                            row[TABLE_NAME] = rows[i][TABLE_NAME];
                            row[COLUMN_NAME] = rows[i][COLUMN_NAME];
                            row[SEQUENCE] = rows[i]["ORDINAL_POSITION"];
                            // Firebird names the type COLUMN_DATA_TYPE and the length COLUMN_SIZE.
                            row[DATATYPE] = rows[i]["COLUMN_DATA_TYPE"];
                            row[LENGTH] = rows[i]["COLUMN_SIZE"];
                            row[PRECISION] = rows[i]["NUMERIC_PRECISION"];
                            row[SCALE] = rows[i]["NUMERIC_SCALE"];
                            row[NULLABLE] = rows[i]["IS_NULLABLE"];
                            row[DEFAULT_VALUE] = rows[i]["COLUMN_DEFAULT"];
                            schemaColumns.Rows.Add(row);
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return schemaColumns;
        }

        /// <summary>
        /// get the names of the stored prcedures in the database.
        /// </summary>
        /// <returns> the result set with columns (OWNER, NAME, DEFINITION) </returns>
        public DataTable GetProcedures()
        {
            // A null owner lists procedures of every owner.
            return GetProcedures(null);
        }

        /// <summary>
        /// Shared by GetProcedures and GetFunctions: queries INFORMATION_SCHEMA.ROUTINES for one
        /// routine type and appends schema, name and definition rows to the caller's table. It
        /// leaves the connection open.
        /// </summary>
        protected void GetMSSqlRoutines(String owner, String type, DbConnection cn, DataTable routines)
        {
            // Placeholder 1 is the routine type and 0 the owner. The owner gets its single quotes
            // doubled, and a null owner becomes NULL, making 'NULL'='NULL' true so the schema
            // filter has no effect. type is inserted unchanged, and the callers pass only the
            // PROCEDURE and FUNCTION constants.
            string query = string.Format(@"SELECT ROUTINE_SCHEMA,ROUTINE_NAME,ROUTINE_DEFINITION FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE='{1}' AND (ROUTINE_SCHEMA='{0}' OR '{0}'='NULL')", owner == null ? "NULL" : owner.Replace("'", "''"), type);
            DataTable dtSys = _db.ExecQuery(query, cn);
            DataRowCollection rows = dtSys.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                DataRow row = routines.NewRow();
                row[OWNER] = rows[i]["ROUTINE_SCHEMA"];
                row[NAME] = rows[i]["ROUTINE_NAME"];
                row[DEFINITION] = rows[i]["ROUTINE_DEFINITION"];
                routines.Rows.Add(row);
            }
        }


        /// <summary>
        /// Rebuilds whole source texts from ALL_SOURCE, which stores them one line per row. The
        /// loop concatenates the TEXT of consecutive rows and emits one output row each time owner
        /// or name changes, plus once after the loop. It serves procedures, functions, packages and
        /// package bodies, chosen by type.
        /// </summary>
        protected void GetOracleSource(String owner, String type, DbConnection cn, DataTable source)
        {
            // Owner handling matches GetMSSqlRoutines. The ORDER BY keeps each object's lines
            // together in line order, which the grouping below depends on; without it, one
            // object's lines could be split into several output rows.
            string query = string.Format(@"SELECT * FROM ALL_SOURCE WHERE TYPE='{1}' AND (OWNER='{0}' OR '{0}'='NULL') ORDER BY OWNER,NAME,LINE", owner == null ? "NULL" : owner.Replace("'", "''"), type);
            DataTable dtSys = _db.ExecQuery(query, cn);
            DataRowCollection rows = dtSys.Rows;
            StringBuilder sb = new StringBuilder();
            // preOwner and preName hold the object currently being built; both start null so the
            // first row always starts a new group.
            object preOwner = null;
            String preName = null;
            for (int i = 0; i < rows.Count; i++)
            {
                // A group ends when either owner or name differs from the previous row. Example:
                // rows (A, P1, 'x'), (A, P1, 'y'), (A, P2, 'z') produce (A, P1, 'xy') at the
                // change and then (A, P2, 'z') after the loop.
                if (!rows[i][OWNER].Equals(preOwner) || !rows[i][NAME].Equals(preName))
                {
                    // On the very first row preName is still null, so nothing is emitted; after
                    // that, each change flushes the finished group before the next begins.
                    if (!String.IsNullOrEmpty(preName))
                    {
                        DataRow row = source.NewRow();
                        row[OWNER] = preOwner;
                        row[NAME] = preName;
                        row[DEFINITION] = sb.ToString();
                        source.Rows.Add(row);
                    }
                    preOwner = rows[i][OWNER];
                    preName = rows[i][NAME].ToString();
                    // Clearing the builder starts the new object's text; this row's TEXT is then
                    // appended below as its first line.
                    sb.Remove(0, sb.Length);
                }
                // Lines are joined exactly as stored with no separator added, so any line breaks
                // come from the stored text itself.
                sb.Append(rows[i]["TEXT"].ToString());
            }
            // The last group never meets a change inside the loop, so it is flushed here; with
            // zero rows nothing is added and the table stays empty.
            if (rows.Count > 0)
            {
                DataRow row = source.NewRow();
                row[OWNER] = preOwner;
                row[NAME] = preName;
                row[DEFINITION] = sb.ToString();
                source.Rows.Add(row);
            }
        }

        /// <summary>
        /// get the names of the stored prcedures in the database.
        /// </summary>
        /// <param name="owner"> owner of the stored procedures</param>
        /// <returns> the result set with columns (OWNER, NAME, DEFINITION) </returns>
        public DataTable GetProcedures(String owner)
        {
            DataTable procedures = new DataTable(SCHEMA_PROCEDURES);
            procedures.Columns.Add(OWNER, typeof(String));
            procedures.Columns.Add(NAME, typeof(String));
            procedures.Columns.Add(DEFINITION, typeof(String));
            DbConnection cn = _db.GetConnection();
            try
            {
                DataTable dtSys = null;
                DataRowCollection rows = null;
                // SqlClient and OracleClient always use the hand-written catalog queries; OleDb
                // chooses by DbType.
                switch (_db.ProviderInvariantName)
                {
                    case ODBC:
                        break;
                    case SQL_CLIENT:
                        GetMSSqlRoutines(owner, PROCEDURE, cn, procedures);
                        break;
                    case ORACLE_CLIENT:
                        // OracleClient procedures come from ALL_SOURCE, so DEFINITION holds the
                        // full reassembled source.
                        GetOracleSource(owner,PROCEDURE,cn,procedures);
                        break;
                    case OLEDB:
                        switch( _db.DbType )
                        {
                            case Db.DbTypes.MSSql:
                                GetMSSqlRoutines(owner, PROCEDURE, cn, procedures);
                                break;
                            case Db.DbTypes.Oracle:
                                GetOracleSource(owner, PROCEDURE, cn, procedures);
                                break;
                            default:
                                // Other OleDb databases use the Procedures collection with "3" as
                                // the fourth restriction; GetFunctions makes the same call with
                                // "2", and that value is the only difference between the two lists
                                // on this path.
                                dtSys = cn.GetSchema(SCHEMA_PROCEDURES, new String[] { null, owner, null, "3" });
                                rows = dtSys.Rows;
                                for (int i = 0; i < rows.Count; i++)
                                {
                                    DataRow row = procedures.NewRow();
                                    row[OWNER] = rows[i]["PROCEDURE_SCHEMA"];
                                    row[NAME] = rows[i]["PROCEDURE_NAME"];
                                    row[DEFINITION] = rows[i]["PROCEDURE_DEFINITION"];
                                    procedures.Rows.Add(row);
                                }
                                break;
                        }
                        break;
                    case FIREBIRD_CLIENT:
                        // Firebird procedures come from its Procedures collection with the owner
                        // in the second slot, and SOURCE supplies the definition.
                        dtSys = cn.GetSchema(SCHEMA_PROCEDURES, new String[] { null, owner, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = procedures.NewRow();
                            row[OWNER] = rows[i]["PROCEDURE_SCHEMA"];
                            row[NAME] = rows[i]["PROCEDURE_NAME"];
                            row[DEFINITION] = rows[i]["SOURCE"];
                            procedures.Rows.Add(row);
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return procedures;
        }

        /// <summary>
        /// get the name of the functions in the database.
        /// </summary>
        /// <returns> the result set with columns (OWNER, NAME, DEFINITION) </returns>
        public DataTable GetFunctions()
        {
            // A null owner lists functions of every owner.
            return GetFunctions(null);
        }

        /// <summary>
        /// get the name of the functions in the database.
        /// </summary>
        /// <param name="owner"> owner of the functions</param>
        /// <returns> the result set with columns (OWNER, NAME, DEFINITION) </returns>
        public DataTable GetFunctions(String owner)
        {
            DataTable functions = new DataTable(SCHEMA_FUNCTIONS);
            functions.Columns.Add(OWNER, typeof(String));
            functions.Columns.Add(NAME, typeof(String));
            functions.Columns.Add(DEFINITION, typeof(String));

            DbConnection cn = _db.GetConnection();
            try
            {
                DataTable dtSys = null;
                DataRowCollection rows = null;

                switch (_db.ProviderInvariantName)
                {
                    case ODBC:
                        break;
                    case SQL_CLIENT:
                        GetMSSqlRoutines(owner, FUNCTION, cn, functions);
                        break;
                    case ORACLE_CLIENT:
                        GetOracleSource(owner, FUNCTION, cn, functions);
                        break;
                    case OLEDB:
                        switch (_db.DbType)
                        {
                            case Db.DbTypes.MSSql:
                                GetMSSqlRoutines(owner, FUNCTION, cn, functions);
                                break;
                            case Db.DbTypes.Oracle:
                                GetOracleSource(owner, FUNCTION, cn, functions);
                                break;
                            default:
                                // On this path functions are read from the Procedures collection,
                                // not a Functions collection, with "2" in the slot where
                                // GetProcedures passes "3".
                                dtSys = cn.GetSchema(SCHEMA_PROCEDURES, new String[] { null, owner, null, "2" });
                                rows = dtSys.Rows;
                                for (int i = 0; i < rows.Count; i++)
                                {
                                    DataRow row = functions.NewRow();
                                    row[OWNER] = rows[i]["PROCEDURE_SCHEMA"];
                                    row[NAME] = rows[i]["PROCEDURE_NAME"];
                                    row[DEFINITION] = rows[i]["PROCEDURE_DEFINITION"];
                                    functions.Rows.Add(row);
                                }
                                break;
                        }
                        break;
                    case FIREBIRD_CLIENT:
                        // Firebird has its own Functions collection; only schema and name are
                        // read, so DEFINITION stays null for these rows.
                        dtSys = cn.GetSchema(SCHEMA_FUNCTIONS, new String[] { null, owner, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = functions.NewRow();
                            row[OWNER] = rows[i]["FUNCTION_SCHEMA"];
                            row[NAME] = rows[i]["FUNCTION_NAME"];
                            functions.Rows.Add(row);
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return functions;
        }


        /// <summary>
        /// Reads the SqlClient IndexColumns collection, leaving the catalog open and restricting by
        /// owner, table and index, then copies constraint schema and name, table, position and
        /// column. With type null every row is copied. Otherwise type becomes the contents of a
        /// DataTable.Select IN list on keytype, and only matching rows are copied. GetIndexColumns
        /// passes null, so it takes every row.
        /// </summary>
        protected void GetMSSqlIndexColumns(String owner, String table, String index, String type, DbConnection cn, DataTable indexes)
        {
            DataTable tbl = cn.GetSchema(SCHEMA_INDEXCOLUMNS, new String[] { null, owner, table, index });
            if (type == null)
            {
                DataRowCollection rows = tbl.Rows;
                for (int i = 0; i < rows.Count; i++)
                {
                    DataRow row = indexes.NewRow();
                    row[INDEX_OWNER] = rows[i]["constraint_schema"];
                    row[INDEX_NAME] = rows[i]["constraint_name"];
                    row[TABLE_OWNER] = rows[i]["table_schema"];
                    row[TABLE_NAME] = rows[i]["table_name"];
                    row[SEQUENCE] = rows[i]["ordinal_position"];
                    row[COLUMN_NAME] = rows[i]["column_name"];
                    indexes.Rows.Add(row);
                }
                return;
            }
            // The filter text becomes keytype in (type), so type must already be valid DataTable
            // expression syntax, such as comma-separated values.
            DataRow[] keyRows = tbl.Select(string.Format("keytype in ({0})", type));

            for (int i = 0; i < keyRows.Length; i++)
            {
                DataRow row = indexes.NewRow();
                row[INDEX_OWNER] = keyRows[i]["constraint_schema"];
                row[INDEX_NAME] = keyRows[i]["constraint_name"];
                row[TABLE_OWNER] = keyRows[i]["table_schema"];
                row[TABLE_NAME] = keyRows[i]["table_name"];
                row[SEQUENCE] = keyRows[i]["ordinal_position"];
                row[COLUMN_NAME] = keyRows[i]["column_name"];
                indexes.Rows.Add(row);
            }

        }


        /// <summary>
        /// Get a list of columns in an index.
        /// </summary>
        /// <param name="owner"> owner of the index</param>
        /// <param name="table"> table name of the index</param>
        /// <param name="index"> name of the index</param>
        /// <returns> the result set with columns (INDEX_OWNER,INDEX_NAME,TABLE_OWNER,TABLE_NAME,SEQUENCE,COLUMN_NAME,COLUMN_SORT) </returns>
        public DataTable GetIndexColumns(String owner, String table, String index)
        {
            // COLUMN_SORT exists for every provider, but only OracleClient fills it.
            DataTable indexes = new DataTable(SCHEMA_INDEXCOLUMNS);
            indexes.Columns.Add(INDEX_OWNER, typeof(String));
            indexes.Columns.Add(INDEX_NAME, typeof(String));
            indexes.Columns.Add(TABLE_OWNER, typeof(String));
            indexes.Columns.Add(TABLE_NAME, typeof(String));
            indexes.Columns.Add(SEQUENCE, typeof(int));
            indexes.Columns.Add(COLUMN_NAME, typeof(String));
            indexes.Columns.Add(COLUMN_SORT, typeof(String));

            DbConnection cn = _db.GetConnection();
            try
            {
                DataTable dtSys = null;
                DataRowCollection rows = null;

                switch (_db.ProviderInvariantName)
                {
                    case ODBC:
                        break;
                    case SQL_CLIENT:
                        // The SqlClient path goes through the helper with no keytype filter.
                        GetMSSqlIndexColumns(owner, table, index, null, cn, indexes);
                        break;
                    case ORACLE_CLIENT:
                        // OracleClient IndexColumns restrictions are owner, index name, an open
                        // third slot and table name; COLUMN_POSITION and DESCEND supply sequence
                        // and sort.
                        dtSys = cn.GetSchema(SCHEMA_INDEXCOLUMNS, new String[] { owner, index, null, table });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = indexes.NewRow();
                            row[INDEX_OWNER] = rows[i][INDEX_OWNER];
                            row[INDEX_NAME] = rows[i][INDEX_NAME];
                            row[TABLE_OWNER] = rows[i][TABLE_OWNER];
                            row[TABLE_NAME] = rows[i][TABLE_NAME];
                            row[SEQUENCE] = rows[i]["COLUMN_POSITION"];
                            row[COLUMN_NAME] = rows[i][COLUMN_NAME];
                            row[COLUMN_SORT] = rows[i]["DESCEND"];
                            indexes.Rows.Add(row);
                        }
                        break;
                    case OLEDB:
                        // OleDb reads the Indexes collection, one row per index column, restricted
                        // by owner, index name and the table in the fifth slot; each row's
                        // ORDINAL_POSITION becomes SEQUENCE.
                        dtSys = cn.GetSchema(SCHEMA_INDEXES, new String[] { null, owner, index, null, table });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = indexes.NewRow();
                            row[INDEX_OWNER] = rows[i]["INDEX_SCHEMA"];
                            row[INDEX_NAME] = rows[i][INDEX_NAME];
                            row[TABLE_OWNER] = rows[i]["TABLE_SCHEMA"];
                            row[TABLE_NAME] = rows[i][TABLE_NAME];
                            row[SEQUENCE] = rows[i]["ORDINAL_POSITION"];
                            row[COLUMN_NAME] = rows[i][COLUMN_NAME];
                            indexes.Rows.Add(row);
                        }
                        break;
                    case FIREBIRD_CLIENT:
                        // Firebird restrictions put the table before the index, and the index
                        // owner is taken from TABLE_SCHEMA, the same as the table owner.
                        dtSys = cn.GetSchema(SCHEMA_INDEXCOLUMNS, new String[] { null, owner, table, index });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = indexes.NewRow();
                            row[INDEX_OWNER] = rows[i]["TABLE_SCHEMA"];
                            row[INDEX_NAME] = rows[i][INDEX_NAME];
                            row[TABLE_OWNER] = rows[i]["TABLE_SCHEMA"];
                            row[TABLE_NAME] = rows[i][TABLE_NAME];
                            row[SEQUENCE] = rows[i]["ORDINAL_POSITION"];
                            row[COLUMN_NAME] = rows[i][COLUMN_NAME];
                            indexes.Rows.Add(row);
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return indexes;
        }

        /// <summary>
        /// Get a list of indexes on the specified table.
        /// </summary>
        /// <param name="owner"> table owner</param>
        /// <param name="table"> table name</param>
        /// <returns> the result set with columns (INDEX_OWNER,INDEX_NAME,TABLE_OWNER,TABLE_NAME) </returns>
        public DataTable GetIndexes(String owner, String table)
        {
            // One row per index, with the owner and name of both the index and its table.
            DataTable indexes = new DataTable(SCHEMA_INDEXES);
            indexes.Columns.Add(INDEX_OWNER, typeof(String));
            indexes.Columns.Add(INDEX_NAME, typeof(String));
            indexes.Columns.Add(TABLE_OWNER, typeof(String));
            indexes.Columns.Add(TABLE_NAME, typeof(String));

            DbConnection cn = _db.GetConnection();
            try
            {
                DataTable dtSys = null;
                DataRowCollection rows = null;

                switch (_db.ProviderInvariantName)
                {
                    case ODBC:
                        break;
                    case SQL_CLIENT:
                        // SqlClient Indexes restrictions are catalog, schema and table; the
                        // constraint columns supply the index owner and name.
                        dtSys = cn.GetSchema(SCHEMA_INDEXES, new String[] { null, owner, table });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = indexes.NewRow();
                            row[INDEX_OWNER] = rows[i]["constraint_schema"];
                            row[INDEX_NAME] = rows[i]["constraint_name"];
                            row[TABLE_OWNER] = rows[i]["table_schema"];
                            row[TABLE_NAME] = rows[i]["table_name"];
                            indexes.Rows.Add(row);
                        }
                        break;
                    case ORACLE_CLIENT:
                        // OracleClient Indexes restrictions put the owner first and the table name
                        // fourth; the index owner comes from OWNER.
                        dtSys = cn.GetSchema(SCHEMA_INDEXES, new String[] { owner, null, null, table });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = indexes.NewRow();
                            row[INDEX_OWNER] = rows[i][OWNER];
                            row[INDEX_NAME] = rows[i][INDEX_NAME];
                            row[TABLE_OWNER] = rows[i][TABLE_OWNER];
                            row[TABLE_NAME] = rows[i][TABLE_NAME];
                            indexes.Rows.Add(row);
                        }
                        break;
                    case OLEDB:
                        // OleDb Indexes returns one row per indexed column, with the table in the
                        // fifth slot, so rows of the same index repeat and are collapsed below.
                        dtSys = cn.GetSchema(SCHEMA_INDEXES, new String[] { null, owner, null, null, table });
                        rows = dtSys.Rows;
                        // preSchema and preName remember the last index emitted; both start null
                        // so the first row is always added.
                        object preSchema = null;
                        object preName = null;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            // An index is added only when it differs from the immediately
                            // preceding row, so duplicates collapse only when one index's rows
                            // arrive together. Example: (dbo, IX1), (dbo, IX1), (dbo, IX2) yield
                            // IX1 and IX2, but (dbo, IX1), (dbo, IX2), (dbo, IX1) yield three
                            // rows.
                            if (!rows[i]["INDEX_SCHEMA"].Equals(preSchema) || !rows[i][INDEX_NAME].Equals(preName))
                            {
                                DataRow row = indexes.NewRow();
                                row[INDEX_OWNER] = rows[i]["INDEX_SCHEMA"];
                                row[INDEX_NAME] = rows[i][INDEX_NAME];
                                row[TABLE_OWNER] = rows[i]["TABLE_SCHEMA"];
                                row[TABLE_NAME] = rows[i][TABLE_NAME];
                                indexes.Rows.Add(row);
                                preSchema = rows[i]["INDEX_SCHEMA"];
                                preName = rows[i][INDEX_NAME];
                            }
                        }
                        break;
                    case FIREBIRD_CLIENT:
                        // Firebird restrictions put the table in the third slot and leave the
                        // index open; TABLE_SCHEMA fills both owner columns.
                        dtSys = cn.GetSchema(SCHEMA_INDEXES, new String[] { null, owner, table, null });
                        rows = dtSys.Rows;
                        for (int i = 0; i < rows.Count; i++)
                        {
                            DataRow row = indexes.NewRow();
                            row[INDEX_OWNER] = rows[i]["TABLE_SCHEMA"];
                            row[INDEX_NAME] = rows[i][INDEX_NAME];
                            row[TABLE_OWNER] = rows[i]["TABLE_SCHEMA"];
                            row[TABLE_NAME] = rows[i][TABLE_NAME];
                            indexes.Rows.Add(row);
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return indexes;
        }



        /// <summary>
        /// get the name of the packages in the database.
        /// </summary>
        /// <param name="owner"> owner of the packages</param>
        /// <returns> the result set with columns (OWNER, NAME, DEFINITION) </returns>
        public DataTable GetPackages(String owner)
        {
            // Packages are read only for OracleClient, or for OleDb reporting an Oracle database;
            // every other provider returns the empty table.
            DataTable packages = new DataTable(SCHEMA_PACKAGES);
            packages.Columns.Add(OWNER, typeof(String));
            packages.Columns.Add(NAME, typeof(String));
            packages.Columns.Add(DEFINITION, typeof(String));
            DbConnection cn = _db.GetConnection();
            try
            {
                switch (_db.ProviderInvariantName)
                {
                    case ORACLE_CLIENT:
                        // Selects ALL_SOURCE rows whose TYPE is exactly PACKAGE, reassembled into
                        // one row per package by GetOracleSource.
                        GetOracleSource(owner, "PACKAGE", cn, packages);
                        break;
                    case OLEDB:
                        switch (_db.DbType)
                        {
                            case Db.DbTypes.Oracle:
                                GetOracleSource(owner, "PACKAGE", cn, packages);
                                break;
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return packages;
        }

        /// <summary>
        /// Same flow as GetPackages, but selects ALL_SOURCE rows of type PACKAGE BODY, each
        /// reassembled into one row per body by GetOracleSource. Non-Oracle providers return the
        /// empty OWNER, NAME, DEFINITION table.
        /// </summary>
        public DataTable GetPackageBodies(String owner)
        {
            DataTable packageBodies = new DataTable(SCHEMA_PACKAGEBODIES);
            packageBodies.Columns.Add(OWNER, typeof(String));
            packageBodies.Columns.Add(NAME, typeof(String));
            packageBodies.Columns.Add(DEFINITION, typeof(String));
            DbConnection cn = _db.GetConnection();
            try
            {
                switch (_db.ProviderInvariantName)
                {
                    case ORACLE_CLIENT:
                        // The space inside PACKAGE BODY must match the stored TYPE value exactly,
                        // since the query filter is a plain equality.
                        GetOracleSource(owner, "PACKAGE BODY", cn, packageBodies);
                        break;
                    case OLEDB:
                        switch (_db.DbType)
                        {
                            case Db.DbTypes.Oracle:
                                GetOracleSource(owner, "PACKAGE BODY", cn, packageBodies);
                                break;
                        }
                        break;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return packageBodies;

        }
    }
}
