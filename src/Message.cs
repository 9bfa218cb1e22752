/*
 * Holds a message record whose four properties carry protobuf field numbers 1 to 4, so lists of
 * them serialize to binary; Clone returns a shallow copy.
 */
using System;
using ProtoBuf;

namespace CloudSMSBackup
{
    [ProtoContract]
    public class Message : ICloneable
    {
        /// <summary>
        /// Field numbers identify members in stored files, so renumbering breaks reading earlier
        /// backups.
        /// </summary>
        [ProtoMember(1)]
        public string Name
        {
            get;
            set;
        }

        [ProtoMember(2)]
        public DateTime Date
        {
            get;
            set;
        }

        [ProtoMember(3)]
        public string Body
        {
            get;
            set;
        }

        [ProtoMember(4)]
        public bool Sent
        {
            get;
            set;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
