// Replacement for OpenPop.NET that hands on to MailKit: a received message (MimeKit's) and its parts.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace OpenPop.Mime
{
    public class Message
    {
        private readonly MimeMessage _message;

        internal Message(MimeMessage message)
        {
            _message = message;
        }

        // As OpenPop: parts that are not text, and any part marked as attachment.
        public List<MessagePart> FindAllAttachments()
        {
            return _message.BodyParts.OfType<MimePart>()
                .Where(p => p.IsAttachment || !(p is TextPart))
                .Select(p => new MessagePart(p))
                .ToList();
        }
    }

    public class MessagePart
    {
        internal MessagePart(MimePart part)
        {
            using (var body = new MemoryStream())
            {
                part.Content?.DecodeTo(body);
                Body = body.ToArray();
            }

            FileName = part.FileName ?? string.Empty;
            try
            {
                ContentType = new System.Net.Mime.ContentType(part.ContentType.MimeType);
            }
            catch (System.FormatException)
            {
                ContentType = new System.Net.Mime.ContentType("application/octet-stream");
            }
        }

        public byte[] Body { get; }

        public System.Net.Mime.ContentType ContentType { get; }

        public string FileName { get; }
    }
}
