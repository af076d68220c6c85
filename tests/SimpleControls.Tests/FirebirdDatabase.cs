/*
 * Creates a throwaway Firebird database in the temp folder, fills it with a fixed schema for the
 * database tests, and drops it again on Dispose. The constructor needs ISC_PASSWORD and builds a
 * single connection string, which the Db wrapper and the drop step both reuse. It creates the file
 * and then runs the DDL in order through Db.ExecUpdate. Dispose clears the connection pools before
 * it drops the database, so no pooled connection still holds the file open at that moment.
 */
using System;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using SimpleControls.SimpleDatabase;

namespace SimpleControls.Tests
{
    /// <summary>
    /// A database file of its own on the Firebird server at 127.0.0.1, made for the database tests
    /// and dropped after them. SYSDBA's password comes from ISC_PASSWORD, as Debian's
    /// /etc/firebird/3.0/SYSDBA.password sets it.
    /// </summary>
    public class FirebirdDatabase : IDisposable
    {
        public readonly string ConnectionString;
        public readonly Db Db;

        public FirebirdDatabase()
        {
            string password = Environment.GetEnvironmentVariable("ISC_PASSWORD");
            // Only the password is required; when ISC_USER is unset, the connection string below
            // falls back to SYSDBA.
            if (string.IsNullOrEmpty(password))
                throw new InvalidOperationException("Set ISC_USER and ISC_PASSWORD for the Firebird server (see README).");
            // A new GUID in "N" form (32 hex digits, no dashes) gives every instance its own file,
            // so separate fixtures never share a database.
            string file = Path.Combine(Path.GetTempPath(), "sc-" + Guid.NewGuid().ToString("N") + ".fdb");
            ConnectionString = string.Format("DataSource=127.0.0.1;Port=3050;Database={0};User={1};Password={2};Charset=UTF8",
                file, Environment.GetEnvironmentVariable("ISC_USER") ?? "SYSDBA", password);
            // Page size 4096, forced writes on, and no overwriting of an existing file, which the
            // GUID name already rules out in practice.
            FbConnection.CreateDatabase(ConnectionString, 4096, true, false);

            Db = new Db("FirebirdSql.Data.FirebirdClient", ConnectionString);
            // The statements create a keyed table, a table with no primary key, a table left
            // empty, an index, a view, a procedure that returns a row through SUSPEND, one with no
            // outputs, and a stored function. The index and the view depend on PERSON, so PERSON
            // must come first.
            foreach (string sql in new[] {
                "CREATE TABLE PERSON (ID INTEGER NOT NULL PRIMARY KEY, NAME VARCHAR(50), AGE INTEGER NOT NULL)",
                "CREATE TABLE NOKEY (A INTEGER)",
                "CREATE TABLE EMPTY_TABLE (ID INTEGER)",
                "CREATE INDEX IDX_PERSON_NAME ON PERSON (NAME)",
                "CREATE VIEW ADULTS AS SELECT ID, NAME FROM PERSON WHERE AGE >= 18",
                "CREATE PROCEDURE ADD_NUMBERS (A INTEGER, B INTEGER) RETURNS (TOTAL INTEGER) AS BEGIN TOTAL = A + B; SUSPEND; END",
                "CREATE PROCEDURE SET_AGE (PID INTEGER, NEWAGE INTEGER) AS BEGIN UPDATE PERSON SET AGE = :NEWAGE WHERE ID = :PID; END",
                "CREATE FUNCTION TWICE (X INTEGER) RETURNS INTEGER AS BEGIN RETURN X * 2; END" })
                Db.ExecUpdate(sql);
        }

        public void Dispose()
        {
            // Pooled connections to this database are closed first; DropDatabase can't remove a
            // database that open connections still use.
            FbConnection.ClearAllPools();
            FbConnection.DropDatabase(ConnectionString);
        }
    }
}
