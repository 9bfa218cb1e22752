/*
 * Stand-in for MAPIdotnet, the device's message stores, which can't be had: the members that
 * frmMain calls, kept in the folder "device" beside the program. Each folder in it is one store,
 * named by the folder, with Inbox, Sent Items and Deleted Items folders of one file per message:
 *
 *   Time: 2026-12-15 09:30
 *   From: "Ann Lee" <+15550100>
 *   To: Ann Lee <+15550100>
 *
 *   the text of the message
 *
 * A header line "Key: value" each (To may repeat), a blank line, then the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MAPIdotnet
{
    public interface IMAPIMessageID
    {
    }

    public interface IMAPIContact
    {
        string Name { get; }
        string FullAddress { get; }
    }

    public interface IMAPIMessage
    {
        IMAPIMessageID MessageID { get; }
        DateTime LocalDeliveryTime { get; }
        string Subject { get; }
        IMAPIContact Sender { get; }
        IMAPIContact[] Recipients { get; }
    }

    public interface IMAPIFolder
    {
        int NumSubItems { get; }
        IMAPIMessage[] GetNextMessages(int count);
        void DeleteMessage(IMAPIMessageID id);
        void EmptyFolder();
    }

    public interface IMAPIFolderID
    {
        IMAPIFolder OpenFolder();
    }

    public interface IMAPIMsgStore
    {
        string DisplayName { get; }
        IMAPIFolderID ReceiveFolder { get; }
        IMAPIFolderID SentMailFolder { get; }
        IMAPIFolderID TrashFolder { get; }
    }

    /// <summary>
    /// The device's folder, shared with the Outlook stand-in.
    /// </summary>
    internal static class Device
    {
        public static string Root
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device"); }
        }

        public static string[] Stores()
        {
            return Directory.Exists(Root) ? Directory.GetDirectories(Root).OrderBy(store => store).ToArray() : new string[0];
        }
    }

    public class MAPI
    {
        public IMAPIMsgStore[] MessageStores
        {
            get { return Device.Stores().Select(store => (IMAPIMsgStore)new MsgStore(store)).ToArray(); }
        }
    }

    internal class MsgStore : IMAPIMsgStore
    {
        private string path;

        public MsgStore(string path)
        {
            this.path = path;
        }

        public string DisplayName
        {
            get { return Path.GetFileName(this.path); }
        }

        public IMAPIFolderID ReceiveFolder
        {
            get { return new Folder(Path.Combine(this.path, "Inbox")); }
        }

        public IMAPIFolderID SentMailFolder
        {
            get { return new Folder(Path.Combine(this.path, "Sent Items")); }
        }

        public IMAPIFolderID TrashFolder
        {
            get { return new Folder(Path.Combine(this.path, "Deleted Items")); }
        }
    }

    internal class Folder : IMAPIFolderID, IMAPIFolder
    {
        private string path;

        public Folder(string path)
        {
            this.path = path;
        }

        public IMAPIFolder OpenFolder()
        {
            Directory.CreateDirectory(this.path);
            return this;
        }

        public int NumSubItems
        {
            get { return Directory.GetFiles(this.path).Length; }
        }

        public IMAPIMessage[] GetNextMessages(int count)
        {
            return Directory.GetFiles(this.path).OrderBy(file => file).Take(count).Select(file => (IMAPIMessage)new MessageFile(file)).ToArray();
        }

        public void DeleteMessage(IMAPIMessageID id)
        {
            File.Delete(Path.Combine(this.path, ((MessageFile)id).FileName));
        }

        public void EmptyFolder()
        {
            foreach (string file in Directory.GetFiles(this.path))
            {
                File.Delete(file);
            }
        }
    }

    internal class Contact : IMAPIContact
    {
        public string Name { get; set; }
        public string FullAddress { get; set; }
    }

    internal class MessageFile : IMAPIMessage, IMAPIMessageID
    {
        public string FileName { get; private set; }
        public DateTime LocalDeliveryTime { get; private set; }
        public string Subject { get; private set; }
        public IMAPIContact Sender { get; private set; }
        public IMAPIContact[] Recipients { get; private set; }

        public IMAPIMessageID MessageID
        {
            get { return this; }
        }

        public MessageFile(string file)
        {
            this.FileName = Path.GetFileName(file);
            List<string> lines = File.ReadAllLines(file).ToList();
            int blank = lines.IndexOf("");
            if (blank < 0)
            {
                blank = lines.Count;
            }
            List<IMAPIContact> recipients = new List<IMAPIContact>();
            foreach (string line in lines.Take(blank))
            {
                int colon = line.IndexOf(':');
                string value = line.Substring(colon + 1).Trim();
                switch (line.Substring(0, colon))
                {
                    case "Time":
                        this.LocalDeliveryTime = DateTime.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "From":
                        this.Sender = new Contact { Name = value, FullAddress = value };
                        break;
                    case "To":
                        // "Ann Lee <+15550100>" is the name Ann Lee at the address +15550100.
                        int open = value.IndexOf('<');
                        recipients.Add(open < 0 ? new Contact { Name = value, FullAddress = value } : new Contact { Name = value.Substring(0, open).Trim(), FullAddress = value.Substring(open + 1).TrimEnd('>') });
                        break;
                }
            }
            this.Recipients = recipients.ToArray();
            this.Subject = string.Join(Environment.NewLine, lines.Skip(blank + 1));
        }
    }
}
