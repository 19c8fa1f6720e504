// Replacement for OpenPop.NET that hands on to MailKit: the POP3 client (messages numbered from 1, as OpenPop).
using System;
using System.Collections.Generic;
using System.Linq;
using MailKit.Security;
using OpenPop.Mime;
using OpenPop.Pop3.Exceptions;

namespace OpenPop.Pop3
{
    public class Pop3Client : IDisposable
    {
        private readonly MailKit.Net.Pop3.Pop3Client _client = new MailKit.Net.Pop3.Pop3Client();

        public void Connect(string hostname, int port, bool useSsl)
        {
            _client.Connect(hostname, port, useSsl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        public void Authenticate(string username, string password)
        {
            // Only a refused login is turned into InvalidLoginException; any other server or
            // connection failure reaches the caller as a MailKit exception rather than as one of
            // OpenPop's own exception types.
            try
            {
                _client.Authenticate(username, password);
            }
            catch (AuthenticationException e)
            {
                throw new InvalidLoginException(e);
            }
        }

        public List<string> GetMessageUids()
        {
            return _client.GetMessageUids().ToList();
        }

        public List<MessageInfo> GetMessageInfos()
        {
            var uids = _client.GetMessageUids();
            var sizes = _client.GetMessageSizes();
            return uids.Select((uid, i) => new MessageInfo(i + 1, uid, sizes[i])).ToList();
        }

        public Message GetMessage(int messageNumber)
        {
            return new Message(_client.GetMessage(messageNumber - 1));
        }

        public void Dispose()
        {
            if (_client.IsConnected)
            {
                _client.Disconnect(true);
            }

            _client.Dispose();
        }
    }

    public class MessageInfo
    {
        public MessageInfo(int number, string identifier, int size)
        {
            Number = number;
            Identifier = identifier;
            Size = size;
        }

        public int Number { get; }

        public string Identifier { get; }

        public int Size { get; }
    }
}
