/*
 * Backs up the device's text messages by e-mail, driven from one settings screen. On load it reads
 * a key=value language file, builds the list of controls and restores saved choices. Pressing
 * Backup checks the inputs, saves them and starts startBackup on a thread-pool thread. That thread
 * reads the SMS store's inbox and sent folders, orders messages by contact and date, and writes
 * one text file per contact. It then sends the files one per mail or zipped into one mail, and can
 * clear the folders. Progress goes back to the UI thread through UpdateStatus, which unlocks the
 * controls at 0 or 100.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using MsgAttachment = Microsoft.WindowsMobile.PocketOutlook.Attachment;
using ProtoBuf;
using System.IO;
using MAPIdotnet;
using Microsoft.WindowsMobile.PocketOutlook;
using StedySoft.SenseSDK;
using StedySoft.SenseSDK.DrawingCE.SenseAPIs;
using System.Text.RegularExpressions;
using System.Threading;
using System.Reflection;
using System.Globalization;
using Ionic.Zip;

namespace CloudSMSBackup
{
    public class frmMain : Form
    {
        /// <summary>
        /// Signature of UpdateStatus, so the worker thread can pass it to Invoke and run it on the
        /// UI thread.
        /// </summary>
        public delegate void StatusDelegate(int progress, string text);

        /// <summary>
        /// The three flags are copied from the switches in itemBackup_Click before the worker
        /// starts, so the worker reads these fields and not the controls.
        /// </summary>
        private bool bSendBackupFile;
        private bool bSyncNow;
        private bool bDeleteMessages;

        /// <summary>
        /// Working folder beside the executable; it holds error.txt, app.config, the per-contact
        /// text files and the zip.
        /// </summary>
        private string dataPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + Path.DirectorySeparatorChar + "data" + Path.DirectorySeparatorChar;
        private string backupFileName = "";
        private string langPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Two-letter culture code that picks the language file, such as "de" for de.ini; en.ini is
        /// used when that file is absent.
        /// </summary>
        private string lang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        /// <summary>
        /// Error log opened in frmMain_Load and closed only in CleanUpAndExit; every catch in the
        /// form writes to it.
        /// </summary>
        StreamWriter errorWriter;
        private MAPI mapi = new MAPI();
        /// <summary>
        /// IDs of the messages that deleteMessages deletes, filled anew by consolidateMessages with
        /// each message that went into the backup, or only the older ones when the last three days
        /// are kept.
        /// </summary>
        private List<IMAPIMessageID> inboxMessageID = new List<IMAPIMessageID>();
        private List<IMAPIMessageID> sentMessageID = new List<IMAPIMessageID>();
        private OutlookSession session = new OutlookSession();
        /// <summary>
        /// Display name of the SMS account; getMessages and deleteMessages pick the MAPI store
        /// whose DisplayName matches it.
        /// </summary>
        private string strSmsAccount = "";
        private string strAccountFrom = "";
        private string strEmailTo = "";
        private SenseListControl   snsMainList = new SenseListControl();
        private SensePanelTextboxItem   snsTxtEmail = new SensePanelTextboxItem();
        private SenseHeaderControl   snsHeader = new SenseHeaderControl();
        private SensePanelOnOffItem snsOOSendBackupFile = new SensePanelOnOffItem();
        private SensePanelOnOffItem snsOOSyncNow = new SensePanelOnOffItem();
        private SensePanelComboItem snsCmbEmails = new SensePanelComboItem();
        private SensePanelOnOffItem snsOODeleteMessages = new SensePanelOnOffItem();
        private SensePanelOnOffItem snsOOSaveLast3Days = new SensePanelOnOffItem();
        private SensePanelTrackbarItem snsProgress = new SensePanelTrackbarItem();
        private SensePanelItem snsFooter = new SensePanelItem();

        IContainer components;
        MainMenu mainMenu;
        MenuItem itemBack;
        MenuItem itemBackup;

        /// <summary>
        /// Key to text pairs from the language file; getText falls back to the key itself.
        /// </summary>
        Dictionary<string, string> translation = new Dictionary<string, string>();

        #region Boilerplate code

        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: the data folder and the error log must exist before anything can log
        /// to them. The translation is read before any label calls getText. loadSettings runs last,
        /// once every item it sets is in the list.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }
            // This constructor overwrites the file, so each start begins a fresh error log.
            errorWriter = new StreamWriter(dataPath + "error.txt");

            // BeginUpdate and EndUpdate bracket all the item additions so the list is laid out
            // once.
            snsMainList.BeginUpdate();
            snsMainList.Dock = DockStyle.Fill;
            snsMainList.Velocity = 0.85f;
            this.Controls.Add(snsMainList);

            if (!readTranslation())
            {
                SenseMessageBox.Show("Error reading language file!", "Error", SenseMessageBoxButtons.OK);
            }

            itemBack.Text = getText("EXIT");
            itemBackup.Text = getText("BACKUP");

            snsHeader.Dock = DockStyle.Top;
            snsHeader.Text = "Cloud SMS Backup";
            this.Controls.Add(snsHeader);

            snsCmbEmails.LabelText = getText("SEND_FROM");
            snsMainList.AddItem(snsCmbEmails);
            loadEmailAccounts();
            
            snsTxtEmail.LabelText = getText("SEND_TO");
            snsMainList.AddItem(snsTxtEmail);

            snsOOSendBackupFile.PrimaryText = getText("ZIP_TITLE");
            snsOOSendBackupFile.SecondaryText = getText("ZIP_DESCRIPTION");
            
            snsOOSendBackupFile.Height = snsOOSendBackupFile.Height + 40;
            snsMainList.AddItem(snsOOSendBackupFile);

            snsOODeleteMessages.PrimaryText = getText("EMPTY_TITLE");
            snsOODeleteMessages.SecondaryText = getText("EMPTY_DESCRIPTION");
            snsOODeleteMessages.Height = snsOODeleteMessages.Height + 40;
            snsMainList.AddItem(snsOODeleteMessages);

            snsOODeleteMessages.OnStatusChanged += snsOODeleteMessages_Toggle;
            
            snsOOSaveLast3Days.PrimaryText = getText("SAVE_TITLE");
            snsOOSaveLast3Days.SecondaryText = getText("SAVE_DESCRIPTION");
            snsOOSaveLast3Days.Height = snsOOSaveLast3Days.Height + 40;
            // Starts disabled and is enabled only while the delete switch is on, through
            // snsOODeleteMessages_Toggle or loadSettings.
            snsOOSaveLast3Days.Enabled = false;
            snsMainList.AddItem(snsOOSaveLast3Days);

            snsOOSyncNow.PrimaryText = getText("IMMEDIATE_TITLE");
            snsOOSyncNow.SecondaryText = getText("IMMEDIATE_DESCRIPTION");
            snsOOSyncNow.Height = snsOOSyncNow.Height + 40;
            snsMainList.AddItem(snsOOSyncNow);

            snsFooter.Visible = false;
            snsFooter.PrimaryText = "Original author: sampleauthor";
            snsFooter.SecondaryText = "Modified by sampleeditor";
            snsMainList.AddItem(snsFooter);

            snsProgress.Visible = false;
            snsProgress.Enabled = false;
            snsProgress.Value = 0;
            snsProgress.Text = getText("PROGRESS");
            snsMainList.AddItem(snsProgress);

            loadSettings();

            snsMainList.EndUpdate();
        }

        /// <summary>
        /// Keeps the "save last 3 days" switch usable only when deleting is switched on.
        /// </summary>
        private void snsOODeleteMessages_Toggle(object sender, ItemStatus value)
        {
            snsOOSaveLast3Days.Enabled = value == ItemStatus.On;
        }

        private void itemBack_Click(object sender, EventArgs e)
        {
            CleanUpAndExit();
        }
        #endregion

        /// <summary>
        /// Fills the sender combo with the name of each Outlook e-mail account; sendEmails later
        /// looks the account up by this same name.
        /// </summary>
        private void loadEmailAccounts()
        {
            EmailAccountCollection accountCollection = session.EmailAccounts;
            foreach (EmailAccount account in accountCollection)
            {
                SensePanelComboItem.Item item = new SensePanelComboItem.Item();
                item.Text = account.Name;
                snsCmbEmails.Items.Add(item);
            }
        }

        /// <summary>
        /// Checks the inputs, stores the choices in fields and starts the backup. inputsValid stays
        /// true only if every check passes, and each failing branch also returns at once. The
        /// recipient needs at least five characters after trimming and a Yes on the confirmation
        /// box. Settings are saved and the controls locked before the worker is queued, so a second
        /// Backup press cannot start a parallel run.
        /// </summary>
        private void itemBackup_Click(object sender, EventArgs e)
        {
            bool inputsValid = true;
            if (snsCmbEmails.SelectedText.Trim().Length > 0)
            {
                strAccountFrom = snsCmbEmails.SelectedText;
            }
            else
            {
                SenseMessageBox.Show(getText("ERROR_FROM"), getText("INVALID_EMAIL"), SenseMessageBoxButtons.OK);
                inputsValid = false;
                return;
            }

            if (snsTxtEmail.Text.Trim().Length >= 5)
            {
                if (SenseMessageBox.Show(getText("TRUST") + "\n" + snsTxtEmail.Text + "\n" + getText("CONTINUE"), getText("CAUTION"), SenseMessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    strEmailTo = snsTxtEmail.Text.Trim();
                }
                else
                {
                    inputsValid = false;
                    return;
                }
            }
            else
            {
                SenseMessageBox.Show(getText("ERROR_TO"), getText("INVALID_EMAIL"), SenseMessageBoxButtons.OK);
                inputsValid = false;
                return;
            }

            if (snsOOSendBackupFile.Status == ItemStatus.On)
            {
                bSendBackupFile = true;
            }
            else
            {
                bSendBackupFile = false;
            }

             if (snsOODeleteMessages.Status == ItemStatus.On)
             {
                 bDeleteMessages = true;
             }
             else
             {
                 bDeleteMessages = false;
             }            
           
             if (snsOOSyncNow.Status == ItemStatus.On)
             {
                 bSyncNow = true;
             }
             else
             {
                 bSyncNow = false;
             }


            if (inputsValid)
            {
                saveSettings();
                // Read here, on the UI thread, before the worker starts; the worker only uses the
                // stored name.
                strSmsAccount = session.SmsAccount.Name;
                disableControls();
                snsFooter.Visible = true;
                snsProgress.Visible = true;
                snsMainList.ScrollIntoView(snsProgress);
                ThreadPool.QueueUserWorkItem(new WaitCallback(startBackup));
            }
        }

        #region Methods

        /// <summary>
        /// Worker-thread body: fetch, sort, write files, build mails, send, and then delete if
        /// asked. Each step reports a fixed percentage through Invoke. Any exception stops the
        /// remaining steps, is logged and sets progress to 0, and UpdateStatus then unlocks the
        /// controls again.
        /// </summary>
        private void startBackup(object o)
        {
            Dictionary<string, IMAPIMessage[]> messageDictionary = new Dictionary<string, IMAPIMessage[]>();
            List<Message> sortedMessages = new List<Message>();
            Dictionary<string, string> consolidatedMessages = new Dictionary<string, string>();
            List<EmailMessage> emails = new List<EmailMessage>();

            try
            {
                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 5, getText("RETRIEVE_PROGRESS") });
                messageDictionary = getMessages();
                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 10, getText("RETRIEVE_SUCCESS") });

                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 15, getText("SORT_PROGRESS") });
                sortedMessages = consolidateMessages(messageDictionary);
                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 20, getText("SORT_SUCCESS") });

                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 35, getText("CREATE_PROGRESS") });
                consolidatedMessages = createBody(sortedMessages);
                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 40, getText("CREATE_PROGRESS") });
                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 45, getText("CREATE_PROGRESS") });
                emails = createEmails(consolidatedMessages);
                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 50, getText("CREATE_SUCCESS") });

                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 55, getText("OUTBOX_PROGRESS") });
                sendEmails(emails);
                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 60, getText("OUTBOX_SUCCESS") });

                if (bDeleteMessages)
                {
                    this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 65, getText("DELETE_PROGRESS") });
                    deleteMessages();
                    this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 99, getText("DELETE_SUCCESS") });
                }

                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 100, getText("BACKUP_SUCCESS") });
            }
            catch (Exception e)
            {
                errorWriter.WriteLine(e.ToString());
                this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 0, getText("DELETE_FAILURE") });
            }
        }

        /// <summary>
        /// Works on the same store as getMessages. Only the message IDs that consolidateMessages
        /// recorded are deleted from the inbox and sent folders, so a message that is not in the
        /// backup stays. The trash folder is emptied last.
        /// </summary>
        private void deleteMessages()
        {
            IMAPIMsgStore msgStore = mapi.MessageStores.Where(name => name.DisplayName == strSmsAccount).First();
            this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 70, getText("DELETE_PROGRESS") });
            foreach (IMAPIMessageID messageID in inboxMessageID)
            {
                msgStore.ReceiveFolder.OpenFolder().DeleteMessage(messageID);
            }
            this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 80, getText("DELETE_PROGRESS") });
            foreach (IMAPIMessageID messageID in sentMessageID)
            {
                msgStore.SentMailFolder.OpenFolder().DeleteMessage(messageID);
            }
            this.Invoke(new StatusDelegate(UpdateStatus), new object[] { 90, getText("DELETE_PROGRESS") });
            msgStore.TrashFolder.OpenFolder().EmptyFolder();
        }

        /// <summary>
        /// Sends each mail through the account chosen in the combo. When immediate sync is on, it
        /// also switches the messaging application to that account and synchronizes it, so the
        /// mails leave at once.
        /// </summary>
        private void sendEmails(List<EmailMessage> emails)
        {
            EmailAccount account = session.EmailAccounts[strAccountFrom];
            foreach (EmailMessage mail in emails)
            {
                account.Send(mail);
            }
            if (bSyncNow)
            {
                MessagingApplication.SwitchToAccount(account);
                MessagingApplication.Synchronize(account);
            }
        }

        /// <summary>
        /// The argument maps each contact name to the path of that contact's text file. In zip mode
        /// every file is put at the root of one archive, which replaces any earlier CloudSMS.zip,
        /// and one mail carries it. Otherwise each contact gets its own mail, with the name in the
        /// subject and the file attached.
        /// </summary>
        private List<EmailMessage> createEmails(Dictionary<string, string> body)
        {
            List<EmailMessage> emails = new List<EmailMessage>();

            if (bSendBackupFile)
            {
                EmailMessage mail = new EmailMessage();
                mail.Subject = "Cloud SMS Backup";
                mail.BodyText = "All SMS messages are included in the attached zip file.";
                mail.To.Add(new Recipient(strEmailTo));

                if (File.Exists(dataPath + "CloudSMS.zip"))
                {
                    File.Delete(dataPath + "CloudSMS.zip");
                }

                ZipFile zip = new ZipFile();
                foreach (string sFile in body.Values)
                {
                    zip.AddFile(sFile, @"\");
                }
                zip.Save(dataPath + "CloudSMS.zip");
                mail.Attachments.Add(new MsgAttachment(dataPath + "CloudSMS.zip"));
                emails.Add(mail);
            }
            else
            {
                foreach (KeyValuePair<string, string> pair in body)
                {
                    EmailMessage mail = new EmailMessage();
                    mail.Subject = "Cloud SMS Backup: Conversation With " + pair.Key;
                    mail.Attachments.Add(new MsgAttachment(pair.Value));
                    mail.To.Add(new Recipient(strEmailTo));
                    emails.Add(mail);
                }
            }

            return emails;
        }

        /// <summary>
        /// Needs the list sorted by Name, as consolidateMessages returns it: a new file is opened
        /// each time the name changes, so every contact forms one run. If a name came back after
        /// another one, the Add would throw on the duplicate key. An empty list makes the first
        /// index throw. Each message is written as its name, date, body and blank lines, and sent
        /// messages are labelled "Me".
        /// </summary>
        private Dictionary<string, string> createBody(List<Message> sortedMessages)
        {
            string cName = sortedMessages[0].Name;
            StreamWriter body = new StreamWriter(dataPath + MakeValidFileName(cName) + ".txt", false);
            Dictionary<string, string> individualMessages = new Dictionary<string, string>();
            individualMessages.Add(cName, dataPath + MakeValidFileName(cName) + ".txt");
            foreach (Message msg in sortedMessages)
            {
                // The name is changed on a copy so that relabelling sent messages as "Me" leaves
                // the list entries alone.
                Message tmpMsg = (Message)msg.Clone();
                if (!tmpMsg.Name.Equals(cName))
                {
                    cName = tmpMsg.Name;
                    body.Flush();
                    body.Close();
                    body = new StreamWriter(dataPath + MakeValidFileName(cName) + ".txt", false);
                    individualMessages.Add(cName, dataPath + MakeValidFileName(cName) + ".txt");
                }
                if (tmpMsg.Sent)
                {
                    tmpMsg.Name = "Me";
                }
                body.WriteLine(tmpMsg.Name);
                body.WriteLine(tmpMsg.Date.ToString());
                body.WriteLine(tmpMsg.Body);
                body.WriteLine("\n");
            }
            body.Flush();
            body.Close();
            return individualMessages;
        }

        /// <summary>
        /// Turns the raw inbox and sent arrays into Message records and records their IDs, or only
        /// the older ones, for deleteMessages. A message that throws while being read is logged and
        /// left out of both, and the rest go on.
        /// </summary>
        private List<Message> consolidateMessages(Dictionary<string, IMAPIMessage[]> messages)
        {
            List<Message> messageList = new List<Message>();
            IMAPIMessage[] inbox = messages["inbox"];
            IMAPIMessage[] sent = messages["sent"];
            inboxMessageID.Clear();
            sentMessageID.Clear();

            foreach (IMAPIMessage msg in inbox)
            {
                try
                {
                    Message m = new Message();
                    // The sender address is reduced to a compact key: a value such as "\"Ann Lee\"
                    // <+15550100>" becomes "AnnLee(+15550100)".
                    m.Name = msg.Sender.FullAddress.Trim().Replace("\"", "").Replace(" ", "").Replace("<", "(").Replace(">", ")");
                    m.Date = msg.LocalDeliveryTime;
                    m.Body = msg.Subject;
                    if (m.Body.Length == 0)
                    {
                        m.Body = "(Blank message or MMS)";
                    }
                    m.Sent = false;
                    messageList.Add(m);
                    if (snsOOSaveLast3Days.Status == ItemStatus.Off || msg.LocalDeliveryTime < DateTime.Now.AddDays(-3))
                    {
                        inboxMessageID.Add(msg.MessageID);
                    }
                }
                catch (Exception e)
                {
                    errorWriter.WriteLine(e.StackTrace);
                }
            }
            foreach (IMAPIMessage msg in sent)
            {
                try
                {
                    Message m = new Message();
                    // A sent message is keyed by its first recipient as name without spaces plus
                    // the address in brackets. "Ann Lee" and "+15550100" give "AnnLee(+15550100)",
                    // so this can match the inbox key for the same contact.
                    m.Name = msg.Recipients[0].Name.Trim().Replace(" ", "") + "(" + msg.Recipients[0].FullAddress.Trim() + ")";
                    m.Date = msg.LocalDeliveryTime;
                    m.Body = msg.Subject;
                    if (m.Body.Length == 0)
                    {
                        m.Body = "(Blank message or MMS)";
                    }
                    m.Sent = true;
                    messageList.Add(m);
                    if (snsOOSaveLast3Days.Status == ItemStatus.Off || msg.LocalDeliveryTime < DateTime.Now.AddDays(-3))
                    {
                        sentMessageID.Add(msg.MessageID);
                    }
                }
                catch (Exception e)
                {
                    errorWriter.WriteLine(e.StackTrace);
                }
            }
            // Sorting by name first puts each contact's messages together; createBody depends on
            // this.
            List<Message> sortedMessageList = messageList.OrderBy(n => n.Name).ThenBy(d => d.Date).ToList();
            return sortedMessageList;
        }

        /// <summary>
        /// Reads every message from the receive and sent folders of the SMS store, using each
        /// folder's item count as the batch size. First throws when no store has the SMS account's
        /// name. The "inbox" and "sent" keys are the ones consolidateMessages reads.
        /// </summary>
        private Dictionary<string, IMAPIMessage[]> getMessages()
        {
            Dictionary<string, IMAPIMessage[]> returnDictionary = new Dictionary<string, IMAPIMessage[]>();
            IMAPIMsgStore msgStore = mapi.MessageStores.Where(name => name.DisplayName == strSmsAccount).First();
            IMAPIFolder folder = msgStore.ReceiveFolder.OpenFolder();

            IMAPIMessage[] msgArrayIn = folder.GetNextMessages(folder.NumSubItems);
            IMAPIFolder sentMsg = msgStore.SentMailFolder.OpenFolder();
            IMAPIMessage[] msgArrayOut = sentMsg.GetNextMessages(sentMsg.NumSubItems);
            returnDictionary.Add("inbox", msgArrayIn);
            returnDictionary.Add("sent", msgArrayOut);
            return returnDictionary;
        }

        /// <summary>
        /// Replaces every character in Path.GetInvalidFileNameChars with an underscore. The
        /// characters are regex-escaped so they can sit inside one character class.
        /// </summary>
        private static string MakeValidFileName(string name)
        {
            string invRegStr = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string regexSearch = string.Format("[{0}]", invRegStr);
            return Regex.Replace(name, regexSearch, "_");
        }
        #endregion

        /// <summary>
        /// Stores the current control values with protobuf-net. File.Create truncates any earlier
        /// settings, and failures are only logged.
        /// </summary>
        private void saveSettings()
        {
            // Save our configuration to app.config
            try
            {
                AppConfigurationData appData = new AppConfigurationData();
                appData.EmailAccount = snsCmbEmails.SelectedText;
                appData.EmailAddress = snsTxtEmail.Text;
                appData.SendBackupFile = snsOOSendBackupFile.Status;
                appData.DeleteMessages = snsOODeleteMessages.Status;
                appData.SaveLast3 = snsOOSaveLast3Days.Status;
                appData.SyncNow = snsOOSyncNow.Status;
                Serializer.PrepareSerializer<AppConfigurationData>();
                using (Stream file = File.Create(dataPath + "app.config"))
                {
                    ProtoBuf.Serializer.Serialize<AppConfigurationData>(file, appData);
                    file.Close();
                }
            }
            catch (Exception e)
            {
                errorWriter.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Restores the controls from app.config, or sets defaults when it is absent. The
        /// save-last-3 switch is enabled only when the saved delete choice is on, matching
        /// snsOODeleteMessages_Toggle.
        /// </summary>
        private void loadSettings()
        {
            // Load our configuration from app.config
            try
            {
                if (File.Exists(dataPath + "app.config"))
                {
                    AppConfigurationData appData = new AppConfigurationData();
                    using (Stream fileIn = File.OpenRead(dataPath + "app.config"))
                    {
                        appData = Serializer.Deserialize<AppConfigurationData>(fileIn);
                    }
                    snsCmbEmails.SelectedText = appData.EmailAccount;
                    snsTxtEmail.Text = appData.EmailAddress;
                    snsOOSendBackupFile.Status = appData.SendBackupFile;
                    snsOODeleteMessages.Status = appData.DeleteMessages;
                    snsOOSyncNow.Status = appData.SyncNow;
                    snsOOSaveLast3Days.Status = appData.SaveLast3;
                    // Setting Status in code may not raise the toggle event, so the dependent
                    // switch is enabled directly.
                    snsOOSaveLast3Days.Enabled = appData.DeleteMessages == ItemStatus.On;
                }
                else
                {
                    snsCmbEmails.SelectedIndex = -1;
                    snsTxtEmail.Text = "";
                    snsOOSendBackupFile.Status = ItemStatus.Off;
                    snsOODeleteMessages.Status = ItemStatus.Off;
                    snsOOSyncNow.Status = ItemStatus.Off;
                }
            }
            catch (Exception e)
            {
                errorWriter.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Goes through the toggle handler, not a plain true, so that save-last-3 comes back
        /// enabled only when delete is on.
        /// </summary>
        private void enableControls()
        {
            snsTxtEmail.Enabled = true;
            snsOOSendBackupFile.Enabled = true;
            snsOOSyncNow.Enabled = true;
            snsCmbEmails.Enabled = true;
            snsOODeleteMessages.Enabled = true;
            snsOODeleteMessages_Toggle(snsOODeleteMessages, snsOODeleteMessages.Status);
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
            snsOOSaveLast3Days.Enabled = false;
            itemBack.Enabled = false;
            itemBackup.Enabled = false;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. Progress 100 marks success and 0 marks failure;
        /// both end a run, so the controls are unlocked again.
        /// </summary>
        private void UpdateStatus(int progress, string text)
        {
            snsProgress.AnimateValueTo(progress);
            snsProgress.Text = text;
            if ((progress == 100) || (progress == 0))
            {
                enableControls();
            }
        }

        private void frmMain_Closed(object sender, EventArgs e)
        {
            CleanUpAndExit();
        }

        /// <summary>
        /// The finally block makes sure the error log is closed and the application exits even if
        /// tearing down the list throws.
        /// </summary>
        private void CleanUpAndExit()
        {
            try
            {
                try
                {
                    snsMainList.Clear();
                    snsMainList.Dispose();
                }
                catch (Exception e)
                {
                    errorWriter.WriteLine(e.ToString());
                }
            }
            finally
            {
                errorWriter.Close();
                System.Windows.Forms.Application.Exit();
            }
        }

        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// The menu texts set here are replaced with translated ones in frmMain_Load.
        /// </summary>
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
        #endregion

        #region translation
        /// <summary>
        /// Loads lang.ini, or en.ini when that file is absent, and splits each line at its first
        /// '='. "EXIT=Quit" gives key "EXIT", and "A=b=c" gives key "A" with value "b=c". A line
        /// without '=' makes Substring throw, and a repeated key makes Add throw; both lines are
        /// skipped, so the first copy of a key wins. Returns false when no file opens or no pair
        /// was read.
        /// </summary>
        public bool readTranslation()
        {
            StreamReader file = null;
            try
            {
                if(File.Exists(langPath + lang + ".ini"))
                {
                    file = new StreamReader(langPath + lang + ".ini");
                }
                else
                {
                    file = new StreamReader(langPath + "en.ini");
                }
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                return false;
            }
            catch (System.IO.FileNotFoundException)
            {
                return false;
            }

            string line, key, value;
            while(!file.EndOfStream)
            {
                try
                {
                    line = file.ReadLine();
                    key = line.Substring(0, line.IndexOf('='));
                    value = line.Substring(line.IndexOf('=') + 1);
                    translation.Add(key, value);
                }
                catch (Exception)
                {

                }
            }
            file.Close();
           
            return translation.Count > 0;
        }
        #endregion

        #region language
        /// <summary>
        /// An unknown key comes back unchanged, so a missing translation shows the key, such as
        /// "EXIT", instead of failing.
        /// </summary>
        public string getText(string key)
        {
            if(translation.ContainsKey(key))
            {
                return translation[key];
            }
            return key;
        }
        #endregion

    }

    [ProtoContract]
    internal class AppConfigurationData
    {
        [ProtoMember(1)]
        public string EmailAccount
        {
            get;
            set;
        }

        [ProtoMember(2)]
        public string EmailAddress
        {
            get;
            set;
        }

        [ProtoMember(3)]
        public ItemStatus SendBackupFile
        {
            get;
            set;
        }

        [ProtoMember(4)]
        public ItemStatus DeleteMessages
        {
            get;
            set;
        }

        [ProtoMember(5)]
        public ItemStatus SyncNow
        {
            get;
            set;
        }

        [ProtoMember(6)]
        public ItemStatus SaveLast3
        {
            get;
            set;
        }
    }
}
