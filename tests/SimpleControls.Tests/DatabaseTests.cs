/*
 * Runs Db and DbTable against a Firebird database from the FirebirdDatabase fixture, which all
 * tests of the class share. Each test works in its own ID range of PERSON and clears or overwrites
 * those rows first, so reruns and test order don't disturb the results. The tests cover plain and
 * parameterized SQL, how each overload leaves a connection, stored procedures and a function,
 * schema reading, and DbTable's transactional writes with their key rules.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Linq;
using SimpleControls.SimpleDatabase;
using Xunit;

namespace SimpleControls.Tests
{
    public class DatabaseTests : IClassFixture<FirebirdDatabase>
    {
        readonly Db _db;

        public DatabaseTests(FirebirdDatabase database)
        {
            _db = database.Db;
        }

        [Fact]
        public void SqlRunsWithParameters()
        {
            Assert.Equal(Db.DbTypes.Firebird, _db.DbType);
            // Clears the 100–199 range so the inserts below don't collide with rows from an
            // earlier run.
            _db.ExecUpdate("DELETE FROM PERSON WHERE ID BETWEEN 100 AND 199");
            // Values are bound by name with the @ marker, and the apostrophe in the name travels
            // as a parameter, not as SQL text; ExecUpdate returns the rows affected, 1 here.
            Assert.Equal(1, _db.ExecUpdate("INSERT INTO PERSON (ID, NAME, AGE) VALUES (@ID, @NAME, @AGE)",
                new[] { _db.GetParameter("ID", 100), _db.GetParameter("NAME", "O'Neil"), _db.GetParameter("AGE", 40, DbType.Int32) }));
            // GetDbString turns the string into an SQL literal that keeps its apostrophe, as the
            // read-back below checks.
            _db.ExecUpdate(string.Format("INSERT INTO PERSON (ID, NAME, AGE) VALUES (101, {0}, 12)", _db.GetDbString((object)"it's")));

            Assert.Equal("O'Neil", _db.ExecScalar("SELECT NAME FROM PERSON WHERE ID = " + _db.GetParameterMarker("ID"),
                new[] { _db.GetParameter("ID", 100) }));
            Assert.Equal("it's", _db.ExecScalar("SELECT NAME FROM PERSON WHERE ID = 101"));
            // ADULTS is a view filtering AGE >= 18; of ID 100 (age 40) and ID 101 (age 12) only
            // 100 passes.
            DataTable adults = _db.ExecQuery("SELECT ID FROM ADULTS WHERE ID BETWEEN @LOW AND @HIGH",
                new[] { _db.GetParameter("LOW", 100), _db.GetParameter("HIGH", 199) });
            Assert.Equal(new[] { 100 }, adults.Rows.Cast<DataRow>().Select(r => (int)r["ID"]));
            Assert.Equal(2, _db.ExecQueryEx("SELECT * FROM PERSON WHERE ID BETWEEN 100 AND 199").Tables[0].Rows.Count);
            Assert.Equal(1, _db.ExecQueryEx("SELECT * FROM PERSON WHERE ID = @ID", new[] { _db.GetParameter("ID", 101) }).Tables[0].Rows.Count);
            // GetMaxId returns an unsigned long and gives 0 for a table with no rows.
            Assert.True(_db.GetMaxId("PERSON", "ID") >= 101UL);
            Assert.Equal(0UL, _db.GetMaxId("EMPTY_TABLE", "ID"));
            // DBNull becomes the SQL literal null.
            Assert.Equal("null", _db.GetDbString((object)DBNull.Value));
        }

        [Fact]
        public void ConnectionIsLeftAsEachOverloadPromises()
        {
            using (DbConnection cn = _db.DbFactory.CreateConnection())
            {
                cn.ConnectionString = _db.ConnectionString;
                // A closed connection passed in is opened for the call and closed again
                // afterwards.
                Assert.Equal(1, _db.ExecScalar("SELECT 1 FROM RDB$DATABASE", cn));
                Assert.Equal(ConnectionState.Closed, cn.State);

                // A connection that is already open stays open after the call.
                cn.Open();
                _db.ExecQuery("SELECT 1 FROM RDB$DATABASE", cn);
                Assert.Equal(ConnectionState.Open, cn.State);
                cn.Close();

                // ExecReader opens the closed connection and leaves it open, since the reader
                // still reads through it; the check after the using block shows disposing the
                // reader doesn't close it.
                using (DbDataReader reader = _db.ExecReader("SELECT 7 FROM RDB$DATABASE WHERE 1 = @ONE", new[] { _db.GetParameter("ONE", 1) }, cn))
                {
                    Assert.True(reader.Read());
                    Assert.Equal(7, reader.GetInt32(0));
                }
                Assert.Equal(ConnectionState.Open, cn.State);
            }

            // GetCommand returns a command on an already open connection with a 300 second
            // timeout; it stays open until CloseConnection.
            DbCommand cm = _db.GetCommand();
            Assert.Equal(ConnectionState.Open, cm.Connection.State);
            Assert.Equal(300, cm.CommandTimeout);
            // One command serves several calls, each with its own parameters.
            Assert.Equal(1, _db.ExecScalar("SELECT 1 FROM RDB$DATABASE WHERE 1 = @ONE", new[] { _db.GetParameter("ONE", 1) }, cm));
            Assert.Equal(2, _db.ExecScalar("SELECT 2 FROM RDB$DATABASE WHERE 2 = @ONE", new[] { _db.GetParameter("ONE", 2) }, cm));
            _db.CloseConnection(cm);
            Assert.Equal(ConnectionState.Closed, cm.Connection.State);
        }

        [Fact]
        public void StoredProceduresRunWithInAndOutParameters()
        {
            // An output parameter starts with no value but a declared DbType so the provider knows
            // its type; after the call it holds 2 + 3 = 5.
            DbParameter total = _db.GetParameter("TOTAL", null, DbType.Int32);
            total.Direction = ParameterDirection.Output;
            DbParameter[] p = { _db.GetParameter("A", 2), _db.GetParameter("B", 3), total };
            _db.ExecProcedureNonQuery("ADD_NUMBERS", p);
            Assert.Equal(5, total.Value);

            // Run as a query, the same procedure returns its output as a row: 4 + 5 = 9 in the
            // first column.
            DataTable dt = _db.ExecProcedure("ADD_NUMBERS", new[] { _db.GetParameter("A", 4), _db.GetParameter("B", 5) });
            Assert.Equal(9, dt.Rows[0][0]);
            DataSet ds = _db.ExecProcedureEx("ADD_NUMBERS", new[] { _db.GetParameter("A", 1), _db.GetParameter("B", 1) });
            Assert.Equal(2, ds.Tables[0].Rows[0][0]);

            // UPDATE OR INSERT with MATCHING makes row 300 exist whether or not an earlier run
            // left it there.
            _db.ExecUpdate("UPDATE OR INSERT INTO PERSON (ID, NAME, AGE) VALUES (300, 'Proc', 1) MATCHING (ID)");
            _db.ExecProcedureNonQuery("SET_AGE", new[] { _db.GetParameter("PID", 300), _db.GetParameter("NEWAGE", 33) });
            Assert.Equal(33, _db.ExecScalar("SELECT AGE FROM PERSON WHERE ID = 300"));
            // TWICE is a stored function called from SQL; 4 doubled is 8.
            Assert.Equal(8, _db.ExecScalar("SELECT TWICE(4) FROM RDB$DATABASE"));
        }

        [Fact]
        public void DataSourceInformationAndSchemaTable()
        {
            DataSourceInfo info = _db.DataSourceInformation;
            Assert.Equal("Firebird", info.DataSourceProductName);
            // The format alone is {0}, yet the marker for ID comes out as @ID, not the bare name.
            Assert.Equal("{0}", info.ParameterMarkerFormat);
            Assert.Equal("@ID", _db.GetParameterMarker("ID"));

            // The schema table lists the columns in the table's order.
            DataTable schema = _db.GetSchemaTable("PERSON");
            Assert.Equal(new[] { "ID", "NAME", "AGE" }, schema.Rows.Cast<DataRow>().Select(r => (string)r["ColumnName"]));
        }
        /// <summary>
        /// Builds a row as a Hashtable keyed by upper-case column name, the form DbTable's write
        /// methods take.
        /// </summary>
        static Hashtable Person(int id, string name, int age)
        {
            return new Hashtable { { "ID", id }, { "NAME", name }, { "AGE", age } };
        }

        [Fact]
        public void TableRowsAreWrittenInTransactions()
        {
            // A lower-case table name still finds PERSON, and ID is read from its schema as the
            // only primary key.
            var table = new DbTable(_db, "person");
            Assert.Equal(new[] { "ID" }, table.PrimaryKeys);
            table.BeginTransaction();
            table.Delete("ID BETWEEN 200 AND 299");
            table.Insert(Person(200, "Ann", 30));
            // InsertOrUpdate inserts 201, which doesn't exist yet, then updates 200, which Insert
            // created above, so 200 ends with the second name and age 31.
            table.InsertOrUpdate(Person(201, "Bob", 17));
            table.InsertOrUpdate(Person(200, "Ann B", 31));
            // RowExists goes by the key: the empty name and age 0 given here differ from the
            // stored row, yet it is found.
            Assert.True(table.RowExists(Person(201, "", 0)));
            table.CommitTransaction();

            // After commit the changes are read back: SelectRow finds by key, SelectCount and
            // Select filter with a WHERE text, and Select orders by ID.
            DataRow ann = table.SelectRow(new Hashtable { { "ID", 200 } });
            Assert.Equal("Ann B", ann["NAME"]);
            Assert.Equal(31, ann["AGE"]);
            Assert.Equal(2, table.SelectCount("ID BETWEEN 200 AND 299"));
            Assert.Equal(new[] { "Ann B", "Bob" }, table.Select("ID BETWEEN 200 AND 299", "ID").Rows.Cast<DataRow>().Select(r => (string)r["NAME"]));

            table.BeginTransaction();
            // A DataRow from SelectRow can be changed and passed to Update, or passed to Delete,
            // and both find the row by its key.
            ann["AGE"] = 50;
            table.Update(ann);
            table.Delete(table.SelectRow(new Hashtable { { "ID", 201 } }));
            table.CommitTransaction();
            Assert.Equal(50, table.SelectRow(ann)["AGE"]);
            Assert.False(table.RowExists(Person(201, "", 0)));
            // GetHashtable gives the row's values in the Hashtable form, with the updated age.
            Assert.Equal(50, table.GetHashtable(ann)["AGE"]);
        }

        [Fact]
        public void RolledBackRowsAreGone()
        {
            var table = new DbTable(_db, "PERSON");
            table.BeginTransaction();
            table.Insert(Person(250, "Temp", 5));
            Assert.NotNull(table.SelectRow(new Hashtable { { "ID", 250 } }));
            // The inserted row is visible inside the transaction and gone after rollback.
            table.RollbackTransaction();
            Assert.Null(table.SelectRow(new Hashtable { { "ID", 250 } }));
        }

        [Fact]
        public void KeySetAndMatchedInOneUpdateWithStringsAsLiterals()
        {
            // KeyUpdatable makes Update also SET the key while matching it through the separate W_
            // parameter of DbField; HandleStringAsParameter = false writes strings as literals, so
            // the apostrophe in the name must come through quoted.
            var table = new DbTable(_db, "PERSON") { KeyUpdatable = true, HandleStringAsParameter = false };
            table.BeginTransaction();
            table.Delete("ID = 260");
            table.Insert(Person(260, "Key's", 1));
            DataRow row = table.SelectRow(new Hashtable { { "ID", 260 } });
            row["NAME"] = "Key's too";
            table.Update(row);
            table.CommitTransaction();
            Assert.Equal("Key's too", table.SelectRow(new Hashtable { { "ID", 260 } })["NAME"]);
        }

        [Fact]
        public void ChangedKeyMovesTheRowWhenKeyUpdatable()
        {
            var table = new DbTable(_db, "PERSON") { KeyUpdatable = true };
            table.BeginTransaction();
            table.Delete("ID IN (270, 271)");
            table.Insert(Person(270, "Moved", 1));
            table.CommitTransaction();
            DataRow row = table.SelectRow(new Hashtable { { "ID", 270 } });
            // The DataRow keeps its original key 270 besides the new 271; Update matches on 270
            // and writes 271, so no row 270 remains afterwards.
            row["ID"] = 271;
            table.BeginTransaction();
            table.Update(row);
            table.CommitTransaction();
            Assert.Null(table.SelectRow(new Hashtable { { "ID", 270 } }));
            Assert.Equal("Moved", table.SelectRow(new Hashtable { { "ID", 271 } })["NAME"]);
        }

        [Fact]
        public void NewAndClearedRows()
        {
            var table = new DbTable(_db, "PERSON");
            // NewRow gives an empty row with the table's columns in schema order.
            DataRow row = table.NewRow();
            Assert.Equal(new[] { "ID", "NAME", "AGE" }, row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            row["ID"] = 5;
            row["NAME"] = "x";
            row["AGE"] = 9;
            // With true, ID goes back to 0 and NAME keeps its value; with false every column is
            // reset, NAME to DBNull and AGE, a column that takes no null, to its zero value 0.
            table.ClearDataRow(row, true);
            Assert.Equal(0, row["ID"]);
            Assert.Equal("x", row["NAME"]);
            table.ClearDataRow(row, false);
            Assert.Equal(DBNull.Value, row["NAME"]);
            Assert.Equal(0, row["AGE"]);
        }

        [Fact]
        public void FieldsAreFoundByNameAfterTheListChanges()
        {
            // Lookup by name must keep working after Remove, Insert, Clear and Add; Same checks
            // the very same objects come back, and a name no longer in the list gives null.
            DbFieldCollection fields = new DbTable(_db, "PERSON").Fields;
            DbField id = fields["ID"], name = fields["NAME"], age = fields["AGE"];
            fields.Remove(id);
            Assert.Same(age, fields["AGE"]);
            fields.Insert(0, id);
            Assert.Same(name, fields["NAME"]);
            Assert.Same(age, fields["AGE"]);
            fields.Clear();
            fields.Add(age);
            Assert.Same(age, fields["AGE"]);
            Assert.Null(fields["ID"]);
        }

        [Fact]
        public void WritesNeedATransactionAndAKey()
        {
            var table = new DbTable(_db, "PERSON");
            // Insert and InsertOrUpdate outside a transaction throw TransactionException.
            Assert.Throws<DbTable.TransactionException>(() => table.Insert(Person(1, "a", 1)));
            Assert.Throws<DbTable.TransactionException>(() => table.InsertOrUpdate(Person(1, "a", 1)));

            table.BeginTransaction();
            // An Update whose Hashtable has no value for the key ID throws
            // MissingPrimaryKeyValueException.
            Assert.Throws<DbTable.MissingPrimaryKeyValueException>(() => table.Update(new Hashtable { { "NAME", "a" } }));
            table.RollbackTransaction();

            // NOKEY has no primary key, so a Delete that must find the row by key throws
            // MissingPrimaryKeyException.
            var noKey = new DbTable(_db, "NOKEY");
            noKey.BeginTransaction();
            Assert.Throws<DbTable.MissingPrimaryKeyException>(() => noKey.Delete(new Hashtable { { "A", 1 } }));
            noKey.RollbackTransaction();
        }

        [Fact]
        public void SchemaIsListed()
        {
            // SchemaInformation lists tables marked USER or SYSTEM, views with their definition
            // text, columns, indexes and their columns, procedures and functions; users and
            // databases come back empty for this database.
            SchemaInfo schema = _db.SchemaInformation;
            Assert.Contains(schema.GetTables().Rows.Cast<DataRow>(), r => (string)r["NAME"] == "PERSON" && (string)r["TYPE"] == "USER");
            Assert.Contains(schema.GetTables().Rows.Cast<DataRow>(), r => (string)r["TYPE"] == "SYSTEM");
            Assert.Contains(schema.GetViews().Rows.Cast<DataRow>(), r => (string)r["NAME"] == "ADULTS" && r["DEFINITION"].ToString().Contains("AGE >= 18"));
            Assert.Equal(new[] { "ID", "NAME", "AGE" }, schema.GetColumns(null, "PERSON").Rows.Cast<DataRow>().Select(r => (string)r["COLUMN_NAME"]));
            Assert.Contains(schema.GetIndexes(null, "PERSON").Rows.Cast<DataRow>(), r => (string)r["INDEX_NAME"] == "IDX_PERSON_NAME");
            Assert.Equal("NAME", schema.GetIndexColumns(null, "PERSON", "IDX_PERSON_NAME").Rows[0]["COLUMN_NAME"]);
            Assert.Contains(schema.GetProcedures().Rows.Cast<DataRow>(), r => (string)r["NAME"] == "ADD_NUMBERS");
            Assert.Contains(schema.GetFunctions().Rows.Cast<DataRow>(), r => (string)r["NAME"] == "TWICE");
            Assert.Empty(schema.GetUsers().Rows);
            Assert.Empty(schema.GetDatabases().Rows);
        }
    }
}
