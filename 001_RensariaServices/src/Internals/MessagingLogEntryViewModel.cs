/*
 * Records one message between two users: the sender and receiver ids, whether it was incoming, the
 * payload, and the time it was sent.
 */
using System;

namespace Rensaria.Services.Internals
{
    public class MessagingLogEntryViewModel
    {
        public string FromUserId { get; set; }
        public string ToUserId { get; set; }
        public bool Incoming { get; set; }
        public string Payload { get; set; }
        public DateTime SendDateTimeUtc { get; set; }
    }
}
