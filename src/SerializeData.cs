/*
 * Writes a message list to a newly named protobuf file inside a directory and returns that file's
 * path; Deserialize reads such a file back into a list.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.IO;

namespace CloudSMSBackup
{
    class SerializeData
    {
        public static string Serialize(List<Message> messages, string path)
        {
            // hh is a 12-hour clock, so tt is needed to tell AM from PM; two saves within the same
            // second get the same name, and File.Create overwrites the first.
            string fileName = String.Format("SMS Cloud Backup-{0:yyyy-MM-dd_hh-mm-ss-tt}.bin", DateTime.Now);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Plain concatenation, so path must end with a directory separator or the file name is
            // joined onto the folder name.
            path = path + fileName;
            Serializer.PrepareSerializer<Message>();
            using (Stream s = File.Create(path))
            {
                Serializer.Serialize<List<Message>>(s, messages);
                s.Close();
            }
            return path;
        }

        public static List<Message> Deserialize(string path)
        {
            List<Message> messages = new List<Message>();
            using (Stream s = File.OpenRead(path))
            {
                messages = Serializer.Deserialize<List<Message>>(s);
            }
            return messages;
        }
    }
}
