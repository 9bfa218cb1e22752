/*
 * Stand-in for Microsoft.WindowsMobile.PocketOutlook, the device's Outlook, which can't be had:
 * the members that frmMain calls, on the same "device" folder as the MAPIdotnet stand-in. The
 * store SMS is the SMS account and every other store an e-mail account. Sending writes the mail
 * into the account's Outbox as a file (To and Subject lines, a blank line, the body) and copies
 * its attachments into a folder beside it, named by the mail and ".files"; synchronizing moves
 * the Outbox into Sent Items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MAPIdotnet;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class OutlookSession
    {
        public Account SmsAccount
        {
            get { return new Account(Path.Combine(Device.Root, "SMS")); }
        }

        public EmailAccountCollection EmailAccounts
        {
            get
            {
                EmailAccountCollection accounts = new EmailAccountCollection();
                accounts.AddRange(Device.Stores().Where(store => Path.GetFileName(store) != "SMS").Select(store => new EmailAccount(store)));
                return accounts;
            }
        }
    }

    public class Account
    {
        internal string Folder { get; private set; }

        internal Account(string folder)
        {
            this.Folder = folder;
        }

        public string Name
        {
            get { return Path.GetFileName(this.Folder); }
        }
    }

    public class EmailAccount : Account
    {
        internal EmailAccount(string folder) : base(folder)
        {
        }

        public void Send(EmailMessage mail)
        {
            string outbox = Path.Combine(this.Folder, "Outbox");
            string id = Guid.NewGuid().ToString("N");
            string files = Directory.CreateDirectory(Path.Combine(outbox, id + ".files")).FullName;
            StringBuilder text = new StringBuilder();
            foreach (Recipient recipient in mail.To)
            {
                text.AppendLine("To: " + recipient.Address);
            }
            text.AppendLine("Subject: " + mail.Subject).AppendLine().Append(mail.BodyText);
            foreach (Attachment attachment in mail.Attachments)
            {
                File.Copy(attachment.FileName, Path.Combine(files, Path.GetFileName(attachment.FileName)));
            }
            File.WriteAllText(Path.Combine(outbox, id), text.ToString());
        }
    }

    public class EmailAccountCollection : List<EmailAccount>
    {
        public EmailAccount this[string name]
        {
            get { return this.Find(account => account.Name == name); }
        }
    }

    public class EmailMessage
    {
        public EmailMessage()
        {
            this.To = new List<Recipient>();
            this.Attachments = new List<Attachment>();
        }

        public string Subject { get; set; }
        public string BodyText { get; set; }
        public List<Recipient> To { get; private set; }
        public List<Attachment> Attachments { get; private set; }
    }

    public class Recipient
    {
        public Recipient(string address)
        {
            this.Address = address;
        }

        public string Address { get; private set; }
    }

    public class Attachment
    {
        public Attachment(string fileName)
        {
            this.FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public static class MessagingApplication
    {
        public static void SwitchToAccount(Account account)
        {
        }

        /// <summary>
        /// The account's mails leave: its Outbox moves into Sent Items.
        /// </summary>
        public static void Synchronize(EmailAccount account)
        {
            string sent = Directory.CreateDirectory(Path.Combine(account.Folder, "Sent Items")).FullName;
            foreach (string entry in Directory.GetFileSystemEntries(Path.Combine(account.Folder, "Outbox")))
            {
                Directory.Move(entry, Path.Combine(sent, Path.GetFileName(entry)));
            }
        }
    }
}
