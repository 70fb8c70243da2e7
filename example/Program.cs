/*
 * Runs each DBManager member once and prints what it returns. The date, padding and
 * number-in-words helpers come first because they need no server. The connection, query and
 * tracking calls against the database follow, and the two mail calls come last. The database steps
 * depend on their order: Parameter is emptied and given one account before it is read back, and
 * that account is the one DoMail later sends from.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DAL;

DBManager Db = new DBManager();
Console.WriteLine("ConnString: " + Db.GetConnectionString);

Console.WriteLine("DateConvert(03/05/2024): " + Db.DateConvert("03/05/2024"));
Console.WriteLine("DayAdd(12/05/24): " + Db.DayAdd("12/05/24"));
Console.WriteLine("DateConvertMDY(25/03/2024): " + Db.DateConvertMDY("25/03/2024"));
Console.WriteLine("DateConvertDMY(03-25-2024): " + Db.DateConvertDMY("03-25-2024"));
Console.WriteLine("DateConvertMDYhhmm(2024-03-25T10:30): " + Db.DateConvertMDYhhmm("2024-03-25T10:30"));
Console.WriteLine("DateDiff(3 days 4 hours): " + Db.DateDiff(new DateTime(2024, 3, 1), new DateTime(2024, 3, 4, 4, 0, 0)));
Console.WriteLine("CompareDate(2024-03-25, 2024-03-26): " + Db.CompareDate("2024-03-25", "2024-03-26"));
Console.WriteLine("CompareDateToD(2024-03-25, 2024-03-26): " + Db.CompareDateToD("2024-03-25", "2024-03-26"));
Console.WriteLine("GenFixDegCode(42, 5, 0): " + Db.GenFixDegCode("42", 5, "0"));
Console.WriteLine("GetNoInWords(12345678.50): " + Db.GetNoInWords("12345678.50"));
Console.WriteLine("GetDigitInWords(45): " + Db.GetDigitInWords(45));

Db.New();
Db.OpenConnection();
Console.WriteLine("OpenConnection: " + Db.Con.State);
Db.CloseConnection();
// Emptying Parameter first leaves exactly one row after the insert below, so DT.Rows[0] is that
// row and DoMail has a single account to use.
Db.ExecuteNonQuery(CommandType.Text, "DELETE FROM Parameter");
Console.WriteLine("ExecuteNonQuery(INSERT with parameters): " + Db.ExecuteNonQuery(CommandType.Text, "INSERT INTO Parameter (usern, pwd) VALUES (@usern, @pwd)", new SqlParameter("@usern", "sender@mailer.example"), new SqlParameter("@pwd", "app-password")));
DataTable DT = Db.ExecuteDataTable(CommandType.Text, "SELECT usern, pwd FROM Parameter WHERE usern = @usern", new SqlParameter("@usern", "sender@mailer.example"));
Console.WriteLine("ExecuteDataTable: " + DT.Rows.Count + " row, usern = " + DT.Rows[0]["usern"]);
DataSet DS = Db.ExecuteDataSet(CommandType.Text, "SELECT usern FROM Parameter; SELECT COUNT(*) AS Tracked FROM UserOPTrack");
Console.WriteLine("ExecuteDataSet: " + DS.Tables.Count + " tables");
Db.InsertUserTrack(1, 42, "asha", "Sales", "Invoice", "Save", "Invoice 12 saved");
// This overload takes only the SQL text. Tables[0] holds the rows of its single SELECT, and
// ItemArray lists each row's column values in table order.
foreach (DataRow Row in Db.ExecuteDataSet("SELECT * FROM UserOPTrack").Tables[0].Rows)
    Console.WriteLine("UserOPTrack: " + string.Join(", ", Row.ItemArray));
// The overloads that take only SQL text give null when a query fails, while the ones taking a
// CommandType throw SqlException, as the tests check.
Console.WriteLine("ExecuteDataTable(bad query) is null: " + (Db.ExecuteDataTable("SELECT * FROM NoSuchTable") == null));

Console.WriteLine("DoMail: " + Db.DoMail("<p>Invoice 12 is paid.</p>", "Invoice 12", "ravi@client.example"));
Console.WriteLine("ErrorMail: " + Db.ErrorMail("Timeout expired", "asha", "frmInvoice", "SaveInvoice", "Sales"));
