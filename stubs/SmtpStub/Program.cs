// A stand-in for a real SMTP server, for trying and testing the library on this machine only.
// Usage: SmtpStub port username password. It listens on 127.0.0.1, requires AUTH on the plain
// connection, accepts only the given credentials and prints every message that it receives.
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Authentication;

namespace SmtpStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine($"Stand-in SMTP server listening on 127.0.0.1:{args[0]}");
            Start(int.Parse(args[0]), args[1], args[2], (from, recipients, message) =>
            {
                Console.WriteLine($"From: {from}");
                Console.WriteLine($"To: {string.Join(", ", recipients)}");
                Console.WriteLine(Encoding.UTF8.GetString(message));
            }).Wait();
        }

        public static Task Start(int port, string username, string password, Action<string, string[], byte[]> onMessage)
        {
            var options = new SmtpServerOptionsBuilder()
                .ServerName("localhost")
                .Endpoint(endpoint => endpoint
                    .Endpoint(new IPEndPoint(IPAddress.Loopback, port))
                    .AllowUnsecureAuthentication(true)
                    .AuthenticationRequired(true))
                .Build();
            var serviceProvider = new SmtpServer.ComponentModel.ServiceProvider();
            serviceProvider.Add(new MessageCallbackStore(onMessage));
            serviceProvider.Add(new DelegatingUserAuthenticator((user, pass) => user == username && pass == password));
            return new SmtpServer.SmtpServer(options, serviceProvider).StartAsync(CancellationToken.None);
        }
    }
}
