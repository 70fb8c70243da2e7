using System;
using System.Data;
using System.IO;
using System.Linq;
using DAL;
using MimeKit;
using Xunit;

namespace DAL.Tests
{
    // Jobs 7 and 8, against the mail stand-in that stubs/run.sh starts. It writes each message it
    // receives into the folder named by MAIL_FOLDER. DoMail reads the Parameter table, so these share
    // the database collection.
    [Collection("Database")]
    public class MailTests
    {
        private readonly DBManager Db = new DBManager();

        private static MimeMessage Received(string Subject)
        {
            return Directory.GetFiles(Environment.GetEnvironmentVariable("MAIL_FOLDER"), "*.eml").Select(File => MimeMessage.Load(File)).Single(Message => Message.Subject == Subject);
        }

        [Fact]
        public void DoMail_SendsFromTheAccountInParameter()
        {
            Db.ExecuteNonQuery(CommandType.Text, "DELETE FROM Parameter");
            // With Parameter emptied, DoMail has no sender account and is expected to return this
            // message.
            Assert.Equal("Mail Address Not found", Db.DoMail("<p>Invoice 11</p>", "Invoice 11", "ravi@client.example"));

            Db.ExecuteNonQuery(CommandType.Text, "INSERT INTO Parameter (usern, pwd) VALUES ('accounts@mailer.example', 'app-password')");
            // The sender must be the account just inserted into Parameter, and the HTML body must
            // arrive unchanged apart from trailing whitespace. The expected result string has no
            // space after "to".
            Assert.Equal("Mail Send toravi@client.example Successfully", Db.DoMail("<p>Invoice 12 = paid</p>", "Invoice 12", "ravi@client.example"));
            MimeMessage Message = Received("Invoice 12");
            Assert.Equal("accounts@mailer.example", Message.From.Mailboxes.Single().Address);
            Assert.Equal("ravi@client.example", Message.To.Mailboxes.Single().Address);
            Assert.Equal("<p>Invoice 12 = paid</p>", Message.HtmlBody.TrimEnd());
        }

        [Fact]
        public void ErrorMail_SendsTheReportToSupport()
        {
            Assert.Equal("Yes", Db.ErrorMail("Timeout expired", "asha", "frmInvoice", "SaveInvoice", "Sales"));
            // ErrorMail is expected to use the user name as the subject and send to the support
            // address, with the form, the function and the error text in the HTML body.
            MimeMessage Message = Received("asha");
            Assert.Equal("support@helpdesk.example", Message.To.Mailboxes.Single().Address);
            Assert.Equal("<b> From = </b>frmInvoice <br><b> Function Name = </b>SaveInvoice <br><b> Error messag = </b>Timeout expired", Message.HtmlBody.TrimEnd());
        }
    }
}
