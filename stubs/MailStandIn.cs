// Stand-in for the mail provider smtp.gmail.com, for the tests and the example only: the SmtpServer
// package does the SMTP work on 127.0.0.1:587, offering STARTTLS with a self-signed certificate for
// smtp.gmail.com made at start, and AUTH that takes any user: it does no sign-in. Each message it
// receives is written as an .eml file into a folder, and it prints from, to and subject.
using System.Buffers;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace Stubs
{
    public class MailStandIn : MessageStore
    {
        private readonly string Folder;

        public MailStandIn(string Folder)
        {
            this.Folder = Folder;
            Directory.CreateDirectory(Folder);
        }

        // Makes the certificate, writes it as PEM to CertificateFile, and listens until the process ends.
        public Task Run(string CertificateFile)
        {
            CertificateRequest Request = new CertificateRequest("CN=smtp.gmail.com", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder Names = new SubjectAlternativeNameBuilder();
            Names.AddDnsName("smtp.gmail.com");
            Request.CertificateExtensions.Add(Names.Build());
            X509Certificate2 Certificate = Request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            File.WriteAllText(CertificateFile, Certificate.ExportCertificatePem());
            ISmtpServerOptions Options = new SmtpServerOptionsBuilder()
                .ServerName("smtp.gmail.com")
                .Endpoint(B => B.Endpoint(new IPEndPoint(IPAddress.Loopback, 587)).Certificate(Certificate))
                .Build();
            ServiceProvider Services = new ServiceProvider();
            Services.Add(this);
            Services.Add(new DelegatingUserAuthenticator((User, Password) => true));
            return new SmtpServer.SmtpServer(Options, Services).StartAsync(CancellationToken.None);
        }

        public override async Task<SmtpResponse> SaveAsync(ISessionContext Context, IMessageTransaction Transaction, ReadOnlySequence<byte> Buffer, CancellationToken Token)
        {
            byte[] Message = Buffer.ToArray();
            await File.WriteAllBytesAsync(Path.Combine(Folder, Guid.NewGuid() + ".eml"), Message, Token);
            string Subject = Regex.Match(Encoding.UTF8.GetString(Message), @"^Subject: (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value;
            Console.WriteLine("Mail from " + Transaction.From.AsAddress() + " to " + string.Join(", ", Transaction.To.Select(To => To.AsAddress())) + ": " + Subject);
            return SmtpResponse.Ok;
        }
    }
}
