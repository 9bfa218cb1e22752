/*
 * Backs up the phone's SMS messages by e-mail. The form gathers a sending account, a destination
 * address and three on/off choices, and saves them. The Backup item then queues startBackup on a
 * pool thread. That thread reads the SMS inbox and sent folders through MAPI, sorts them into
 * conversations and writes a backup file. It then mails each conversation through the chosen
 * Outlook account and can delete the originals. The account names, address and flags are set on
 * the UI thread before the worker is queued. The message ID lists link consolidateMessages to
 * deleteMessages. Progress returns to the UI through Invoke and UpdateStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using StedySoft.SenseSDK;
using StedySoft.SenseSDK.DrawingCE;
using MAPIdotnet;


namespace CloudSMSBackup
{
    public class frmMain : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem itemBack;
        private System.Windows.Forms.MenuItem itemBackup;

        /// <summary>
        /// Outlook session used for three things: listing e-mail accounts, sending mail, and
        /// reading the SMS account's name.
        /// </summary>
        OutlookSession session = new OutlookSession();

        /// <summary>
        /// Filled in itemBackup_Click just before the worker starts, then matched against MAPI
        /// store display names in getMessages and deleteMessages.
        /// </summary>
        string strSmsAccount = "";
        string strAccountFrom = "";
        string strEmailTo = "";
        SenseListControl snsMainList = new SenseListControl();
        SensePanelTextboxItem snsTxtEmail = new SensePanelTextboxItem();
        SenseHeaderControl snsHeader = new SenseHeaderControl();
        SensePanelOnOffItem snsOOSendBackupFile = new SensePanelOnOffItem();
        SensePanelOnOffItem snsOOSyncNow = new SensePanelOnOffItem();
        SensePanelComboItem snsCmbEmails = new SensePanelComboItem();
        SensePanelOnOffItem snsOODeleteMessages = new SensePanelOnOffItem();
        SensePanelTrackbarItem snsProgress = new SensePanelTrackbarItem();
        /// <summary>
        /// Ends in a backslash, so file names such as "error.txt" and "app.config" are appended
        /// directly.
        /// </summary>
        private readonly string dataPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + @"\data\";
        /// <summary>
        /// Set by startBackup from SerializeData.Serialize and read later by createEmails for the
        /// attachment and its subject, so serialization must run before createEmails.
        /// </summary>
        private string backupFileName = "";
        /// <summary>
        /// Opened in frmMain_Load and closed in CleanUpAndExit; every catch block in the form logs
        /// here instead of showing the error.
        /// </summary>
        StreamWriter errorWriter;


        MAPI mapi = new MAPI();
        /// <summary>
        /// Filled by consolidateMessages with the IDs of the messages actually backed up, so
        /// deleteMessages removes only those and not messages that arrive during the backup.
        /// </summary>
        List<IMAPIMessageID> inboxMessageID = new List<IMAPIMessageID>();
        List<IMAPIMessageID> sentMessageID = new List<IMAPIMessageID>();

        /// <summary>
        /// Copied from the switches on the UI thread, so the worker thread reads plain fields
        /// instead of touching controls.
        /// </summary>
        bool bSendBackupFile = false;
        bool bSyncNow = false;
        bool bDeleteMessages = false;

        /// <summary>
        /// Matches UpdateStatus so the worker thread can marshal progress reports onto the UI
        /// thread with Invoke.
        /// </summary>
        public delegate void StatusDelegate(int progress, string text);

        public frmMain()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.itemBack = new System.Windows.Forms.MenuItem();
            this.itemBackup = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.itemBack);
            this.mainMenu.MenuItems.Add(this.itemBackup);
            // 
            // itemBack
            // 
            this.itemBack.Text = "Exit";
            this.itemBack.Click += new System.EventHandler(this.itemBack_Click);
            // 
            // itemBackup
            // 
            this.itemBackup.Text = "Backup";
            this.itemBackup.Click += new System.EventHandler(this.itemBackup_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu;
            this.Name = "frmMain";
            this.Text = "SMS Cloud Backup";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Closed += new System.EventHandler(this.frmMain_Closed);
            this.ResumeLayout(false);
        }

        #region Form Events

        /// <summary>
        /// Builds the list between BeginUpdate and EndUpdate. The data folder is created first
        /// because the StreamWriter needs it to exist. The combo is filled before loadSettings so a
        /// saved account can be selected by its text.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            if (!Directory.Exists(dataPath))
                Directory.CreateDirectory(dataPath);

            // The StreamWriter(string) constructor overwrites, so the log holds only errors from
            // the current run.
            errorWriter = new StreamWriter(dataPath + "error.txt");

            snsMainList.BeginUpdate();
            snsMainList.Dock = DockStyle.Fill;
            snsMainList.Velocity = 0.85f;
            this.Controls.Add(snsMainList);
            
            snsHeader.Dock = DockStyle.Top;
            snsHeader.Text = "Cloud SMS Backup";
            this.Controls.Add(snsHeader);

            snsCmbEmails.LabelText = "Send email from the following account";
            snsMainList.AddItem(snsCmbEmails);
            loadEmailAccounts(); 

            snsTxtEmail.LabelText = "Send backup to (email)";
            snsMainList.AddItem(snsTxtEmail);

            snsOOSendBackupFile.PrimaryText = "Send backup file as attachment";
            snsOOSendBackupFile.SecondaryText = "The file can be used to restore you SMS acccount in the future.";
            // The extra 40 pixels make room for the two-line secondary text.
            snsOOSendBackupFile.Height = snsOOSendBackupFile.Height + 40;
            snsMainList.AddItem(snsOOSendBackupFile);

            snsOODeleteMessages.PrimaryText = "Clear SMS account after backup";
            snsOODeleteMessages.SecondaryText = "Deletes all messages from the SMS account";
            snsOODeleteMessages.Height = snsOODeleteMessages.Height + 40;
            snsMainList.AddItem(snsOODeleteMessages);

            snsOOSyncNow.PrimaryText = "Send email immediately";
            snsOOSyncNow.SecondaryText = "Sends email immediately without waiting for the next Send\\Receive cycle";
            snsOOSyncNow.Height = snsOOSyncNow.Height + 40;
            snsMainList.AddItem(snsOOSyncNow);

            //Add progress bar item and set it to invisible
            snsProgress.Visible = false;
            snsProgress.Enabled = false;
            snsProgress.Value = 0;
            snsProgress.Text = "Progress";
            snsMainList.AddItem(snsProgress);

            // Runs after every item exists, because it sets values on all of them.
            loadSettings();

            snsMainList.EndUpdate();
        }

        private void itemBack_Click(object sender, EventArgs e)
        {
            CleanUpAndExit();
        }

        #endregion

        /// <summary>
        /// Adds one combo entry per Outlook e-mail account, using the account's Name; sendEmails
        /// later uses that same text as the key into session.EmailAccounts.
        /// </summary>
        private void loadEmailAccounts()
        {
            EmailAccountCollection accounts = session.EmailAccounts;
            foreach (EmailAccount ea in accounts)
            {
                SensePanelComboItem.Item item = new SensePanelComboItem.Item();
                item.Text = ea.Name;
                snsCmbEmails.Items.Add(item);
            }
        }

        private void itemBackup_Click(object sender, EventArgs e)
        {
            bool flag = true;

            if (snsCmbEmails.SelectedText.Trim().Length > 0)
                strAccountFrom = snsCmbEmails.SelectedText;
            else
            {
                SenseAPIs.SenseMessageBox.Show("Please select the account you want to send the backup from.",
                    "Invalid Email Account", SenseMessageBoxButtons.OK);
                flag = false;
                return;
            }

            if (snsTxtEmail.Text.Trim().Length >= 5)
            {
                // The dialog shows the address as typed, but the trimmed form is what gets stored
                // and mailed to.
                DialogResult res = SenseAPIs.SenseMessageBox.Show("Please ensure that you've entered an email address you trust:\n\n" + snsTxtEmail.Text + "\n\nWould you like to continue?",
                    "***CAUTION***", SenseMessageBoxButtons.YesNo);
                if (res == System.Windows.Forms.DialogResult.Yes)
                    strEmailTo = snsTxtEmail.Text.Trim();
                else
                {
                    flag = false;
                    return;
                }
            }
            else
            {
                SenseAPIs.SenseMessageBox.Show("Please enter a valid email address to send backup to.",
                    "Invalid Email Address", SenseMessageBoxButtons.OK);
                flag = false;
                return;
            }

            // Snapshot the three switches into fields so the worker thread never reads the
            // controls.
            if (snsOOSendBackupFile.Status == ItemStatus.ON)
                bSendBackupFile = true;
            else
                bSendBackupFile = false;

            if (snsOODeleteMessages.Status == ItemStatus.ON)
                bDeleteMessages = true;
            else
                bDeleteMessages = false;

            if (snsOOSyncNow.Status == ItemStatus.ON)
                bSyncNow = true;
            else
                bSyncNow = false;

            if (flag)
            {
                // Saved only after validation passes, so a cancelled or invalid attempt leaves
                // app.config unchanged.
                saveSettings();

                // Read on the UI thread before queuing the worker, which needs it to find the SMS
                // store.
                strSmsAccount = session.SmsAccount.Name;

                //Disable controls 
                disableControls();
                snsProgress.Visible = true;
                snsMainList.ScrollIntoView(snsProgress);

                //Start thread so that other properties of list below don't show through
                ThreadPool.QueueUserWorkItem(new WaitCallback(startBackup));
            }
        }

        /// <summary>
        /// Writes the current control values to app.config with protobuf-net, replacing any earlier
        /// file. A failure is only logged, and the backup still proceeds.
        /// </summary>
        private void saveSettings()
        {
            try
            {
                AppConfigurationData settings = new AppConfigurationData();
                settings.EmailAccount = snsCmbEmails.SelectedText;
                settings.EmailAddress = snsTxtEmail.Text;
                settings.SendBackupFile = snsOOSendBackupFile.Status;
                settings.DeleteMessages = snsOODeleteMessages.Status;
                settings.SyncNow = snsOOSyncNow.Status;

                ProtoBuf.Serializer.PrepareSerializer<AppConfigurationData>();
                using (Stream s = File.Create(dataPath + "app.config"))
                {
                    ProtoBuf.Serializer.Serialize<AppConfigurationData>(s, settings);
                    s.Close();
                }
            }
            catch (Exception ex)
            {
                errorWriter.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Restores the controls from app.config when it exists and otherwise resets them to
        /// defaults. A failed read is logged and leaves the controls as they were.
        /// </summary>
        private void loadSettings()
        {
            try
            {
                if (File.Exists(dataPath + "app.config"))
                {
                    AppConfigurationData settings = new AppConfigurationData();
                    using (Stream s = File.OpenRead(dataPath + "app.config"))
                    {
                        settings = ProtoBuf.Serializer.Deserialize<AppConfigurationData>(s);
                    }
                    snsCmbEmails.SelectedText = settings.EmailAccount;
                    snsTxtEmail.Text = settings.EmailAddress;
                    snsOOSendBackupFile.Status = settings.SendBackupFile;
                    snsOODeleteMessages.Status = settings.DeleteMessages;
                    snsOOSyncNow.Status = settings.SyncNow;
                }
                else
                {
                    // An index of -1 means no account is chosen, so a first Backup asks the user
                    // to pick one.
                    snsCmbEmails.SelectedIndex = -1;
                    snsTxtEmail.Text = "";
                    snsOOSendBackupFile.Status = ItemStatus.OFF;
                    snsOODeleteMessages.Status = ItemStatus.OFF;
                    snsOOSyncNow.Status = ItemStatus.OFF;
                }
            }
            catch (Exception ex)
            {
                errorWriter.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Mirror of disableControls; it must touch the same controls so a finished or failed
        /// backup restores every input.
        /// </summary>
        private void enableControls()
        {
            snsTxtEmail.Enabled = true;
            snsOOSendBackupFile.Enabled = true;
            snsOOSyncNow.Enabled = true;
            snsCmbEmails.Enabled = true;
            snsOODeleteMessages.Enabled = true;
            itemBack.Enabled = true;
            itemBackup.Enabled = true;
        }

        private void disableControls()
        {
            snsTxtEmail.Enabled = false;
            snsOOSendBackupFile.Enabled = false;
            snsOOSyncNow.Enabled = false;
            snsCmbEmails.Enabled = false;
            snsOODeleteMessages.Enabled = false;
            itemBack.Enabled = false;
            itemBackup.Enabled = false;
        }

        /// <summary>
        /// Always runs on the UI thread through Invoke. Only 100 (success) and 0 (failure)
        /// re-enable the controls; the intermediate values 5 to 99 leave them disabled.
        /// </summary>
        private void UpdateStatus(int progress, string text)
        {
            snsProgress.AnimateValueTo(progress);

            snsProgress.Text = text;

            if (progress == 100 || progress == 0)
                enableControls();
        }

        private void frmMain_Closed(object sender, EventArgs e)
        {
            CleanUpAndExit();
        }

        /// <summary>
        /// Reached from both the Exit item and the Closed event. The finally block closes the log
        /// and exits even when disposing the list throws.
        /// </summary>
        private void CleanUpAndExit()
        {
            try
            {
                snsMainList.Clear();
                snsMainList.Dispose();
            }
            catch (Exception ex)
            {
                errorWriter.WriteLine(ex.ToString());
            }
            finally
            {
                errorWriter.Close();
                Application.Exit();
            }   
        }

        #region Backup Functions

        /// <summary>
        /// Runs on a pool thread, and each stage is wrapped in blocking Invoke status calls. Order
        /// matters: consolidateMessages fills the ID lists that deleteMessages uses, and Serialize
        /// sets backupFileName before createEmails. Mail is queued before any SMS is deleted. The
        /// first exception skips all later stages, so a failure before deletion leaves the SMS
        /// folders untouched. It is logged and reported as 0, which re-enables the form.
        /// </summary>
        private void startBackup(object o)
        {
            Dictionary<string, IMAPIMessage[]> allMessages = new Dictionary<string,IMAPIMessage[]>();
            List<Message> messages = new List<Message>();
            Dictionary<string, StringBuilder> emailBody = new Dictionary<string,StringBuilder>();
            List<EmailMessage> emails = new List<EmailMessage>();

            try
            {
                Invoke(new StatusDelegate(UpdateStatus), 5, "Retreiving messages");
                allMessages = getMessages();
                Invoke(new StatusDelegate(UpdateStatus), 10, "Messages retrieved");

                Invoke(new StatusDelegate(UpdateStatus), 15, "Sorting messages");
                messages = consolidateMessages(allMessages);
                Invoke(new StatusDelegate(UpdateStatus), 20, "Messages sorted");

                Invoke(new StatusDelegate(UpdateStatus), 25, "Creating backup");
                backupFileName = SerializeData.Serialize(messages, dataPath);
                Invoke(new StatusDelegate(UpdateStatus), 30, "Backup created");

                Invoke(new StatusDelegate(UpdateStatus), 35, "Creating email body");
                emailBody = createBody(messages);
                Invoke(new StatusDelegate(UpdateStatus), 40, "Email text created");

                Invoke(new StatusDelegate(UpdateStatus), 45, "Creating email");
                emails = createEmails(emailBody);
                Invoke(new StatusDelegate(UpdateStatus), 50, "Email created");

                Invoke(new StatusDelegate(UpdateStatus), 55, "Adding messages to outbox");
                sendEmails(emails);
                Invoke(new StatusDelegate(UpdateStatus), 60, "Messages added");

                // With deletion off, progress jumps straight from 60 to 100.
                if (bDeleteMessages)
                {
                    Invoke(new StatusDelegate(UpdateStatus), 65, "Deleting Messages");
                    deleteMessages();

                    Invoke(new StatusDelegate(UpdateStatus), 99, "SMS account cleared");
                }

                Invoke(new StatusDelegate(UpdateStatus), 100, "Backup Completed Successfully");
            }
            catch (Exception ex)
            {
                errorWriter.WriteLine(ex.ToString());
                Invoke(new StatusDelegate(UpdateStatus), 0, "Backup Failed");
            }
        }

        /// <summary>
        /// Deletes the recorded inbox and sent IDs from the SMS store, then empties its trash
        /// folder completely, including items that were there before the backup. First throws if no
        /// store has the SMS account's name, and startBackup catches it.
        /// </summary>
        private void deleteMessages()
        {
            IMAPIMsgStore SmsAccount = mapi.MessageStores.Where(name => name.DisplayName == strSmsAccount).First();

            Invoke(new StatusDelegate(UpdateStatus), 70, "Deleting Inbox");
            foreach (IMAPIMessageID id in inboxMessageID)
            {
                SmsAccount.ReceiveFolder.OpenFolder().DeleteMessage(id);
            }
            Invoke(new StatusDelegate(UpdateStatus), 80, "Deleting Sent");
            foreach (IMAPIMessageID id in sentMessageID)
            {
                SmsAccount.SentMailFolder.OpenFolder().DeleteMessage(id);
            }

            Invoke(new StatusDelegate(UpdateStatus), 90, "Deleting Trash");
            SmsAccount.TrashFolder.OpenFolder().EmptyFolder();
        }

        /// <summary>
        /// Looks up the account by the name chosen in the combo and sends each mail. With bSyncNow
        /// set, it also switches to the account and synchronizes it instead of waiting for the next
        /// cycle.
        /// </summary>
        private void sendEmails(List<EmailMessage> emails)
        {
            EmailAccount account = session.EmailAccounts[strAccountFrom];
            foreach (EmailMessage message in emails)
            {
                account.Send(message);
            }

            if (bSyncNow)
            {
                MessagingApplication.SwitchToAccount(account);
                MessagingApplication.Synchronize(account);
            }
        }

        /// <summary>
        /// Builds one e-mail per conversation key, with the key in the subject and the conversation
        /// text as the body. When bSendBackupFile is set, it adds one more mail whose subject is
        /// the backup file's name and which carries that file as an attachment.
        /// </summary>
        private List<EmailMessage> createEmails(Dictionary<string, StringBuilder> body)
        {
            List<EmailMessage> emails = new List<EmailMessage>();

            foreach (KeyValuePair<string, StringBuilder> kv in body)
            {
                EmailMessage email = new EmailMessage();
                email.Subject = "Cloud SMS Backup: Conversation With " + kv.Key;
                email.BodyText = kv.Value.ToString();
                email.To.Add(new Recipient(strEmailTo));
                emails.Add(email);
            }

            if (bSendBackupFile)
            {
                string attachmentEmailBody = @"The attached file is a copy of your SMS messages.  You can use this file to restore you messages using SMS Cloud Backup.";
                EmailMessage email = new EmailMessage();
                email.Subject = Path.GetFileName(backupFileName);
                email.BodyText = attachmentEmailBody;
                email.To.Add(new Recipient(strEmailTo));
                email.Attachments.Add(new Attachment(backupFileName));
                emails.Add(email);
            }

            return emails;
        }

        /// <summary>
        /// Groups consecutive messages by Name, so it depends on consolidateMessages having sorted
        /// by Name. For sorted entries [X, X(sent), Y] it gives key X with two entries, the second
        /// labelled "Me", and key Y with one. An empty list makes sortedMessages[0] throw, which
        /// startBackup reports as a failed backup.
        /// </summary>
        private Dictionary<string, StringBuilder> createBody(List<Message> sortedMessages)
        {
            string name = "";
            Dictionary<string, StringBuilder> body = new Dictionary<string, StringBuilder>();
            StringBuilder sb = new StringBuilder();

            name = sortedMessages[0].Name;
            foreach (Message message in sortedMessages)
            {
                // Works on a clone so that renaming sent messages to "Me" leaves the entries in
                // the caller's list unchanged.
                Message m = (Message)message.Clone();

                // Compared before the "Me" rename, so sent messages still group under their
                // contact's key.
                if (!m.Name.Equals(name))
                {
                    body.Add(name, sb);
                    sb = new StringBuilder();
                    name = m.Name;
                }

                if (m.Sent)
                    m.Name = "Me";

                sb.AppendLine(m.Name);
                sb.AppendLine(m.Date.ToString());
                sb.AppendLine(m.Body);
                // Combined with AppendLine's own line ending, this leaves blank lines between
                // messages.
                sb.AppendLine("\n\n");
            }

            body.Add(name, sb);

            return body;
        }

        /// <summary>
        /// Converts both folders into Message objects whose Name is the conversation key. Inbox
        /// keys are the sender's FullAddress with quotes and spaces removed. Sent keys are the
        /// first recipient's name without spaces, then the address in angle brackets. A sender "\"A
        /// B\" &lt;123&gt;" and a recipient named "A B" at "123" both become "AB&lt;123&gt;", so
        /// the two sides of one conversation share a key. The message text comes from Subject.
        /// </summary>
        private List<Message> consolidateMessages(Dictionary<string, IMAPIMessage[]> messages)
        {
            List<Message> allMessages = new List<Message>();

            IMAPIMessage[] inbox = messages["inbox"];
            IMAPIMessage[] sent = messages["sent"];
            // Cleared so IDs from an earlier backup in the same session are not deleted again.
            inboxMessageID.Clear();
            sentMessageID.Clear();

            foreach (IMAPIMessage m in inbox)
            {
                inboxMessageID.Add(m.MessageID);
                Message msg = new Message();
                msg.Name = m.Sender.FullAddress.Trim().Replace("\"","").Replace(" ","");
                msg.Date = m.LocalDeliveryTime;
                msg.Body = m.Subject;
                msg.Sent = false;
                allMessages.Add(msg);
            }

            foreach (IMAPIMessage m in sent)
            {
                sentMessageID.Add(m.MessageID);
                Message msg = new Message();
                // Only the first recipient is used; a sent message with no recipients throws here
                // and fails the backup.
                string to = m.Recipients[0].Name.Trim().Replace(" ", "") + "<" + m.Recipients[0].FullAddress.Trim() + ">";
                msg.Name = to;
                msg.Date = m.LocalDeliveryTime;
                msg.Body = m.Subject;
                msg.Sent = true;
                allMessages.Add(msg);
            }

            // Sorting by Name puts each conversation's messages next to each other, which
            // createBody requires; the secondary sort by Date puts each conversation in time
            // order.
            List<Message> sortedMessages = allMessages.OrderBy(n => n.Name).ThenBy(d => d.Date).ToList();

            return sortedMessages;
        }

        /// <summary>
        /// Reads every message in the SMS store's inbox and sent folders. Passing NumSubItems as
        /// the count asks for the whole folder in one call. The "inbox" and "sent" keys are the
        /// ones consolidateMessages reads.
        /// </summary>
        private Dictionary<string, IMAPIMessage[]> getMessages()
        {
            Dictionary<string, IMAPIMessage[]> messages = new Dictionary<string, IMAPIMessage[]>();

            IMAPIMsgStore SmsAccount = mapi.MessageStores.Where(name => name.DisplayName == strSmsAccount).First();

            IMAPIFolder inbox = SmsAccount.ReceiveFolder.OpenFolder();
            IMAPIMessage[] inboxMsgs = inbox.GetNextMessages(inbox.NumSubItems);

            IMAPIFolder sendfolder = SmsAccount.SentMailFolder.OpenFolder();
            IMAPIMessage[] sentMsg = sendfolder.GetNextMessages(sendfolder.NumSubItems);

            messages.Add("inbox", inboxMsgs);
            messages.Add("sent", sentMsg);

            return messages;
        }

        #endregion
    }
}
