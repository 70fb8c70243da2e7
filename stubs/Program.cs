// Starts the stand-ins that stubs/run.sh runs the tests and the example against. The arguments are the
// schema file that the SQL Server stand-in runs at start, the folder that the mail stand-in writes each
// message into, and the file that it writes its certificate to.
using Stubs;

SqlServerStandIn Sql = new SqlServerStandIn(args[0]);
Task Mail = new MailStandIn(args[1]).Run(args[2]);
new Thread(Sql.Run).Start();
Console.WriteLine("Stand-ins listening: SQL Server on 127.0.0.1:1433, mail on 127.0.0.1:587");
await Mail;
