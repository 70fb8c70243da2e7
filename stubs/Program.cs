// Starts the stand-ins that stubs/run.sh runs the tests and the example against.
// The argument is the schema file that the SQL Server stand-in runs at start.
using Stubs;

SqlServerStandIn Sql = new SqlServerStandIn(args[0]);
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
Sql.Run();
