// Part of the stand-in SMTP server: hands each received message, with its envelope, to a callback.
using System;
using System.Buffers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace SmtpStub
{
    public class MessageCallbackStore : MessageStore
    {
        private readonly Action<string, string[], byte[]> _onMessage;

        public MessageCallbackStore(Action<string, string[], byte[]> onMessage)
        {
            _onMessage = onMessage;
        }

        public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            // Answers Ok and only hands messages to the callback; real SMTP servers deliver them.
            _onMessage(transaction.From.AsAddress(), transaction.To.Select(mailbox => mailbox.AsAddress()).ToArray(), buffer.ToArray());
            return Task.FromResult(SmtpResponse.Ok);
        }
    }
}
