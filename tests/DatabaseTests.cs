using System;
using System.Data;
using System.Data.SqlClient;
using DAL;
using Xunit;

namespace DAL.Tests
{
    // Jobs 1 to 6, against the SQL Server stand-in that stubs/run.sh starts. The tests share one
    // database, so they run serially and each clears the rows it relies on.
    [Collection("Database")]
    public class DatabaseTests
    {
        private readonly DBManager Db = new DBManager();

        /// <summary>
        /// Builds the seven inputs of RTO_UserOPTrack_Epsilon and appends the caller's output
        /// parameter last. New SqlParameter objects are made on each call, so no two commands are
        /// handed the same instances.
        /// </summary>
        private SqlParameter[] TrackParameters(SqlParameter ReturnValue)
        {
            return new SqlParameter[] { new SqlParameter("@COMPANYID", 7), new SqlParameter("@UserId", 3), new SqlParameter("@LogName", "asha"), new SqlParameter("@Mod", "Sales"), new SqlParameter("@Obj", "Invoice"), new SqlParameter("@Operation", "Save"), new SqlParameter("@Descr", "Invoice 12 saved"), ReturnValue };
        }

        [Fact]
        public void OpenAndCloseConnection()
        {
            Db.New();
            Db.OpenConnection();
            Assert.Equal(ConnectionState.Open, Db.Con.State);
            Db.CloseConnection();
            Assert.Equal(ConnectionState.Closed, Db.Con.State);
        }

        [Fact]
        public void ExecuteNonQuery_TextWithParameters_ReturnsRowsAffected()
        {
            Db.ExecuteNonQuery(CommandType.Text, "DELETE FROM Parameter");
            // Both inserts are expected to report exactly one affected row: the first binds its
            // values as parameters, the second has them written into the SQL text.
            Assert.Equal(1, Db.ExecuteNonQuery(CommandType.Text, "INSERT INTO Parameter (usern, pwd) VALUES (@usern, @pwd)", new SqlParameter("@usern", "a@x.example"), new SqlParameter("@pwd", "p")));
            Assert.Equal(1, Db.ExecuteNonQuery(CommandType.Text, "INSERT INTO Parameter (usern, pwd) VALUES ('b@x.example', 'q')"));
        }

        [Fact]
        public void ExecuteNonQuery_StoredProcedure_SetsOutputParameter()
        {
            // This output parameter is named without the @ prefix, unlike the one in
            // ExecuteDataTable_GivesTheFirstResultSetOnly. The test expects its value to come back
            // as 1 all the same.
            SqlParameter ReturnValue = new SqlParameter("ReturnValue", SqlDbType.Int);
            ReturnValue.Direction = ParameterDirection.Output;
            Assert.Equal(1, Db.ExecuteNonQuery(CommandType.StoredProcedure, "RTO_UserOPTrack_Epsilon", TrackParameters(ReturnValue)));
            Assert.Equal(1, ReturnValue.Value);
        }

        [Fact]
        public void ExecuteNonQuery_Refusals()
        {
            // A SELECT sent through ExecuteNonQuery still reaches the server, so the missing table
            // surfaces as a SqlException, and Con must be closed afterwards. Empty and null
            // command text are both expected to be refused with ArgumentNullException.
            Assert.Throws<SqlException>(() => Db.ExecuteNonQuery(CommandType.Text, "SELECT * FROM NoSuchTable"));
            Assert.Equal(ConnectionState.Closed, Db.Con.State);
            Assert.Throws<ArgumentNullException>(() => Db.ExecuteNonQuery(CommandType.Text, ""));
            Assert.Throws<ArgumentNullException>(() => Db.ExecuteNonQuery(CommandType.Text, null));
        }

        [Fact]
        public void ExecuteDataSet_GivesATableForEachResultSet()
        {
            DataSet DS = Db.ExecuteDataSet(CommandType.Text, "SELECT 1 AS One; SELECT 'a' AS Letter UNION ALL SELECT 'b'");
            Assert.Equal(2, DS.Tables.Count);
            Assert.Equal(1L, DS.Tables[0].Rows[0]["One"]);
            Assert.Equal(2, DS.Tables[1].Rows.Count);
            Assert.Throws<SqlException>(() => Db.ExecuteDataSet(CommandType.Text, "SELECT * FROM NoSuchTable"));
            Assert.Equal(ConnectionState.Closed, Db.Con.State);
        }

        [Fact]
        public void ExecuteDataTable_GivesTheFirstResultSetOnly()
        {
            Db.ExecuteNonQuery(CommandType.Text, "DELETE FROM UserOPTrack");
            Db.ExecuteNonQuery(CommandType.StoredProcedure, "RTO_UserOPTrack_Epsilon", TrackParameters(new SqlParameter("@ReturnValue", SqlDbType.Int) { Direction = ParameterDirection.Output }));
            // The second result set, SELECT 1, 2, must be dropped. DT should keep only the LogName
            // column and the one row that the procedure call above added for company 7.
            DataTable DT = Db.ExecuteDataTable(CommandType.Text, "SELECT LogName FROM UserOPTrack WHERE COMPANYID = @COMPANYID; SELECT 1, 2", new SqlParameter("@COMPANYID", 7));
            Assert.Single(DT.Columns);
            Assert.Equal(1, DT.Rows.Count);
            Assert.Equal("asha", DT.Rows[0]["LogName"]);
            Assert.Throws<SqlException>(() => Db.ExecuteDataTable(CommandType.Text, "SELECT * FROM NoSuchTable"));
            Assert.Equal(ConnectionState.Closed, Db.Con.State);
        }

        [Fact]
        public void QueriesOnTheirOwnConnection_GiveRowsOrNull()
        {
            Db.ExecuteNonQuery(CommandType.Text, "DELETE FROM Parameter");
            Db.ExecuteNonQuery(CommandType.Text, "INSERT INTO Parameter (usern, pwd) VALUES ('a@x.example', 'p')");
            Assert.Equal("a@x.example", Db.ExecuteDataSet("SELECT usern FROM Parameter").Tables[0].Rows[0][0]);
            Assert.Equal("p", Db.ExecuteDataTable("SELECT pwd FROM Parameter").Rows[0][0]);
            // The same missing table that makes the CommandType overloads throw is expected to
            // give null here.
            Assert.Null(Db.ExecuteDataSet("SELECT * FROM NoSuchTable"));
            Assert.Null(Db.ExecuteDataTable("SELECT * FROM NoSuchTable"));
        }

        [Fact]
        public void InsertUserTrack_RecordsTheOperation()
        {
            Db.ExecuteNonQuery(CommandType.Text, "DELETE FROM UserOPTrack");
            Db.InsertUserTrack(7, 3, "asha", "Sales", "Invoice", "Save", "Invoice 12 saved");
            DataTable DT = Db.ExecuteDataTable("SELECT * FROM UserOPTrack");
            Assert.Equal(1, DT.Rows.Count);
            Assert.Equal(new object[] { 7L, 3L, "asha", "Sales", "Invoice", "Save", "Invoice 12 saved" }, DT.Rows[0].ItemArray);
        }
    }
}
