/*
 * Tests that drive a real backup window through the Screen helper, then check what it leaves on
 * disk: the contact files and error log in the data folder, the mails in an account's Outbox or
 * Sent Items, and the SMS files still in the device store. Most tests follow one order:
 * Screen.Reset clears and lays out the stores, Screen.Sms plants message files, a Screen opens the
 * window, Fill and Flip set the controls, and Backup runs and waits for the end. The tests share
 * one folder tree under the base directory, so each one resets it first. Test parallelization is
 * switched off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ionic.Zip;
using StedySoft.SenseSDK;
using Xunit;

namespace CloudSMSBackup.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md (J12, Exit, ends the process and is tried by hand), then
    /// the rules that the jobs rest on.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Nine o'clock today has no seconds, so it survives Screen.Sms's minute-precision
        /// timestamp, and Day.ToString() can be compared exactly with the written files.
        /// </summary>
        static readonly DateTime Day = DateTime.Today.AddHours(9);
        /// <summary>
        /// This is the key the tests expect for Ann Lee: spaces dropped, number in parentheses. It
        /// is used both as the file name and as the subject suffix.
        /// </summary>
        const string Ann = "AnnLee(+15550100)";

        /// <summary>
        /// Lays out an SMS store and a Work account. Ann has one inbox and one sent message. A
        /// second sender is given only by number and has an empty body.
        /// </summary>
        static void AnnAndBob()
        {
            Screen.Reset("SMS", "Work");
            Screen.Sms("Inbox", "1", Day, "From: \"Ann Lee\" <+15550100>", "Hello Ann");
            Screen.Sms("Sent Items", "1", Day.AddMinutes(5), "To: Ann Lee <+15550100>", "Hi back");
            Screen.Sms("Inbox", "2", Day, "From: +15550199", "");
        }

        /// <summary>
        /// Each named switch is toggled once, so naming one twice would leave it as it was.
        /// Disposing the Screen closes the window, so the next Screen starts fresh and reads the
        /// saved settings.
        /// </summary>
        static Tuple<int, string> Backup(params string[] switches)
        {
            using (Screen screen = new Screen())
            {
                screen.Fill("Work", "me@example.com");
                foreach (string name in switches)
                {
                    screen.Flip(name);
                }
                return screen.Backup();
            }
        }

        [Fact]
        public void J1_StartShowsTheSettingsScreen()
        {
            Screen.Reset("SMS", "Work");
            using (Screen screen = new Screen())
            {
                Assert.Equal(new[] { "Exit", "Backup" }, screen.MenuTexts);
                // Controls belong to the form's own thread, so every read goes through On.
                Assert.Equal("Cloud SMS Backup", screen.On(() => screen.Item<Control>("snsHeader").Text));
                Assert.Equal("Send email from the following account", screen.On(() => screen.Item<SensePanelComboItem>("snsCmbEmails").LabelText));
                Assert.Equal("", screen.On(() => screen.Item<SensePanelComboItem>("snsCmbEmails").SelectedText));
                Assert.Equal(ItemStatus.Off, screen.On(() => screen.Item<SensePanelOnOffItem>("snsOODeleteMessages").Status));
                Assert.False(screen.On(() => screen.Item<Control>("snsOOSaveLast3Days").Enabled));
                // Before any backup, neither the footer nor the progress bar is visible.
                Assert.False(screen.On(() => screen.Item<Control>("snsFooter").Visible || screen.Item<Control>("snsProgress").Visible));
            }
        }

        [Fact]
        public void J2_TheCulturesFileSplitsAtTheFirstEqualsSkipsLinesWithoutOneAndKeepsTheFirstKey()
        {
            Screen.Reset("SMS");
            // The first line keeps everything after its first '=', the second line has no '=' and
            // is skipped, and the second BACKUP line loses to the first.
            File.WriteAllText(Screen.Path("fr.ini"), "EXIT=Quitter=maintenant\nno pair here\nBACKUP=Sauvegarder\nBACKUP=Twice\n");
            try
            {
                // The "fr" culture is what makes the window read fr.ini.
                using (Screen screen = new Screen("fr"))
                {
                    Assert.Equal(new[] { "Quitter=maintenant", "Sauvegarder" }, screen.MenuTexts);
                    // SEND_FROM has no entry in fr.ini, so the label shows the bare key.
                    Assert.Equal("SEND_FROM", screen.On(() => screen.Item<SensePanelComboItem>("snsCmbEmails").LabelText));
                }
            }
            finally
            {
                // The file is removed even on failure, so it does not linger in the shared base
                // directory.
                File.Delete(Screen.Path("fr.ini"));
            }
        }

        [Fact]
        public void J2_WithoutALanguageFileTheErrorBoxShowsAndTheKeysStand()
        {
            Screen.Reset("SMS");
            // The file is restored in the finally block, because every later test needs en.ini.
            File.Move(Screen.Path("en.ini"), Screen.Path("en.ini.aside"));
            try
            {
                using (Screen screen = new Screen())
                {
                    // The error box is answered before any On call, which would otherwise wait for
                    // the window to be shown.
                    Assert.Equal("Error reading language file!", Screen.Answer("OK"));
                    Assert.Equal(new[] { "EXIT", "BACKUP" }, screen.MenuTexts);
                }
            }
            finally
            {
                File.Move(Screen.Path("en.ini.aside"), Screen.Path("en.ini"));
            }
        }

        [Fact]
        public void J3_TheSenderComboListsTheEmailAccounts()
        {
            Screen.Reset("SMS", "Work", "Home");
            using (Screen screen = new Screen())
            {
                // The expected order is Home then Work, although Reset created Work first. The SMS
                // store is not listed as an account.
                Assert.Equal(new[] { "Home", "Work" }, screen.On(() => screen.Item<Control>("snsCmbEmails").Controls.OfType<ComboBox>().Single().Items.Cast<object>().Select(item => item.ToString()).ToArray()));
            }
        }

        [Fact]
        public void J4_BackupSavesTheSettingsAndTheNextStartRestoresThem()
        {
            AnnAndBob();
            // Backup also runs the clear step here, but this test only checks that the new window
            // restores the settings.
            Backup("snsOODeleteMessages", "snsOOSaveLast3Days");
            using (Screen screen = new Screen())
            {
                Assert.Equal("Work", screen.On(() => screen.Item<SensePanelComboItem>("snsCmbEmails").SelectedText));
                Assert.Equal("me@example.com", screen.On(() => screen.Item<Control>("snsTxtEmail").Text));
                // The send-backup-file switch was never flipped, so it comes back off.
                Assert.Equal(ItemStatus.Off, screen.On(() => screen.Item<SensePanelOnOffItem>("snsOOSendBackupFile").Status));
                Assert.Equal(ItemStatus.On, screen.On(() => screen.Item<SensePanelOnOffItem>("snsOODeleteMessages").Status));
                Assert.Equal(ItemStatus.On, screen.On(() => screen.Item<SensePanelOnOffItem>("snsOOSaveLast3Days").Status));
                Assert.True(screen.On(() => screen.Item<Control>("snsOOSaveLast3Days").Enabled));
            }
        }

        [Fact]
        public void J5_TheClearSwitchEnablesSaveLast3Days()
        {
            Screen.Reset("SMS");
            using (Screen screen = new Screen())
            {
                screen.Flip("snsOODeleteMessages");
                Assert.True(screen.On(() => screen.Item<Control>("snsOOSaveLast3Days").Enabled));
                // Turning clear off again disables save-last-3-days again.
                screen.Flip("snsOODeleteMessages");
                Assert.False(screen.On(() => screen.Item<Control>("snsOOSaveLast3Days").Enabled));
            }
        }

        [Fact]
        public void J6_NoAccountAShortRecipientOrNoOnTheCautionBoxStartsNothing()
        {
            AnnAndBob();
            using (Screen screen = new Screen())
            {
                // No account is chosen yet, so the first check stops the run.
                Assert.Equal("Please select the account you want to send the backup from.", screen.Press("Backup", "OK"));
                // The padded four-letter recipient is rejected as an address.
                screen.Fill("Work", "  abcd  ");
                Assert.Equal("Please enter a valid email address to send backup to.", screen.Press("Backup", "OK"));
                screen.Fill("Work", "me@example.com");
                // Answering No on the caution box must leave the progress bar hidden.
                Assert.StartsWith("Please ensure that you've entered an email address you trust:\nme@example.com\n", screen.Press("Backup", "No"));
                Assert.False(screen.On(() => screen.Item<Control>("snsProgress").Visible));
            }
            // The only file in the data folder is error.txt, so no contact file was written.
            Assert.Equal(new[] { "error.txt" }, Directory.GetFiles(Screen.Path("data")).Select(Path.GetFileName));
            // No Outbox folder was made for the account.
            Assert.False(Directory.Exists(Screen.Path("device", "Work", "Outbox")));
        }

        [Fact]
        public void J7_BackupWritesAFilePerContactAndMailsEach()
        {
            AnnAndBob();
            Assert.Equal(Tuple.Create(100, "Backup Completed Successfully"), Backup());

            // The inbox sender and the sent recipient meet under one key; sent ones are "Me".
            Assert.Equal(new[] { Ann, Day.ToString(), "Hello Ann", "", "", "Me", Day.AddMinutes(5).ToString(), "Hi back", "", "" },
                File.ReadAllLines(Screen.Path("data", Ann + ".txt")));
            // An empty body is written as the blank/MMS placeholder. A sender given only as a
            // number is keyed by the number itself.
            Assert.Equal(new[] { "+15550199", Day.ToString(), "(Blank message or MMS)", "", "" }, File.ReadAllLines(Screen.Path("data", "+15550199.txt")));

            // CRs are stripped and the text trimmed before comparing. Sorting makes the mail order
            // irrelevant. Each mail carries exactly one attachment named after its key.
            Assert.Equal(new[] { "+15550199", Ann }.Select(key => "To: me@example.com\nSubject: Cloud SMS Backup: Conversation With " + key + "|" + key + ".txt"),
                Screen.Mails("Work", "Outbox").Select(mail => mail.Item1.Replace("\r", "").Trim() + "|" + string.Join(",", mail.Item2)).OrderBy(mail => mail));
        }

        [Fact]
        public void J7_AContactNameWithASlashStillGetsItsFile()
        {
            Screen.Reset("SMS", "Work");
            // "A/C Repair" becomes "A_CRepair": the slash turns into an underscore and the space
            // is dropped.
            Screen.Sms("Inbox", "1", Day, "From: \"A/C Repair\" <+15550123>", "Booked");
            Assert.Equal(Tuple.Create(100, "Backup Completed Successfully"), Backup());
            Assert.Equal("A_CRepair(+15550123).txt", Screen.Mails("Work", "Outbox").Single().Item2.Single());
        }

        [Fact]
        public void J8_ZippedBackupSendsOneMailWithEveryFileAtTheZipsRoot()
        {
            AnnAndBob();
            Backup("snsOOSendBackupFile");
            Tuple<string, string[]> mail = Screen.Mails("Work", "Outbox").Single();
            Assert.Contains("Subject: Cloud SMS Backup\n", mail.Item1.Replace("\r", ""));
            Assert.Equal(new[] { "CloudSMS.zip" }, mail.Item2);
            // The zip is read from the data folder. Entry names without folders show the files sit
            // at the zip's root.
            using (ZipFile zip = ZipFile.Read(Screen.Path("data", "CloudSMS.zip")))
            {
                Assert.Equal(new[] { "+15550199.txt", Ann + ".txt" }, zip.EntryFileNames.OrderBy(name => name));
            }
        }

        [Fact]
        public void J9_SendImmediatelyMovesTheMailsToSentItems()
        {
            AnnAndBob();
            Backup("snsOOSyncNow");
            Assert.Empty(Screen.Mails("Work", "Outbox"));
            // Two mails, one per contact, went to Sent Items.
            Assert.Equal(2, Screen.Mails("Work", "Sent Items").Length);
        }

        [Fact]
        public void J10_ClearEmptiesInboxSentItemsAndDeletedItems()
        {
            AnnAndBob();
            // A message in Deleted Items is cleared too.
            Screen.Sms("Deleted Items", "1", Day, "From: +15550199", "old");
            Backup("snsOODeleteMessages");
            // Searching all subdirectories shows no message file is left anywhere in the SMS
            // store.
            Assert.Empty(Directory.GetFiles(Screen.Path("device", "SMS"), "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void J10_ClearKeepsAMessageThatCouldNotBeReadAndOneThatCameDuringTheRun()
        {
            AnnAndBob();
            // An empty contact line makes message 3 unreadable.
            Screen.Sms("Inbox", "3", Day, "", "No sender");
            using (Screen screen = new Screen())
            {
                screen.Fill("Work", "me@example.com");
                screen.Flip("snsOODeleteMessages");
                // The handler is attached on the UI thread, where the label lives. It plants
                // message 4 once the status reads "Messages added". The lambda returns 0 only
                // because On needs a value.
                screen.On(() =>
                {
                    Label status = screen.Item<Control>("snsProgress").Controls.OfType<Label>().Single();
                    status.TextChanged += delegate
                    {
                        if (status.Text == "Messages added")
                        {
                            Screen.Sms("Inbox", "4", Day, "From: +15550199", "Late");
                        }
                    };
                    return 0;
                });
                Assert.Equal(100, screen.Backup().Item1);
            }
            // Messages 1 and 2 were deleted. Message 3, which could not be read, and message 4,
            // which arrived during the run, stay.
            Assert.Equal(new[] { "3", "4" }, Directory.GetFiles(Screen.Path("device", "SMS", "Inbox")).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Empty(Directory.GetFiles(Screen.Path("device", "SMS", "Sent Items")));
        }

        [Fact]
        public void J10_SaveLast3DaysDeletesOnlyOlderMessages()
        {
            AnnAndBob();
            // The four-day-old messages fall outside the three-day window.
            Screen.Sms("Inbox", "old", DateTime.Now.AddDays(-4), "From: +15550199", "old");
            Screen.Sms("Inbox", "unread", DateTime.Now.AddDays(-4), "", "No sender");
            Screen.Sms("Sent Items", "old", DateTime.Now.AddDays(-4), "To: +15550199", "old");
            Screen.Sms("Deleted Items", "1", Day, "From: +15550199", "old");
            Backup("snsOODeleteMessages", "snsOOSaveLast3Days");
            // Messages 1 and 2, dated today, and the unreadable old one stay. Only "old" is
            // deleted.
            Assert.Equal(new[] { "1", "2", "unread" }, Directory.GetFiles(Screen.Path("device", "SMS", "Inbox")).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Equal(new[] { "1" }, Directory.GetFiles(Screen.Path("device", "SMS", "Sent Items")).Select(Path.GetFileName));
            // Deleted Items is emptied even though its message is dated today.
            Assert.Empty(Directory.GetFiles(Screen.Path("device", "SMS", "Deleted Items")));
        }

        [Fact]
        public void J11_AFailureIsLoggedAndEndsAtZero()
        {
            // With no SMS store, the backup fails.
            Screen.Reset("Work");
            // A failure leaves the bar at 0 with the failure text.
            Assert.Equal(Tuple.Create(0, "Backup Failed"), Backup());
            // The log records the exception's type name.
            Assert.Contains("InvalidOperationException", File.ReadAllText(Screen.Path("data", "error.txt")));
        }

        [Fact]
        public void J13_SerializeWritesTheMessagesToANewFolderAndDeserializeReadsThemBack()
        {
            // The folder ends in a separator and is deleted first, so Serialize has to create it.
            string folder = Screen.Path("backup") + Path.DirectorySeparatorChar;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            // SerializeData is looked up by name and its methods are called through reflection as
            // static methods with a null target.
            Type serializeData = typeof(frmMain).Assembly.GetType("CloudSMSBackup.SerializeData");
            List<Message> messages = new List<Message> { new Message { Name = Ann, Date = Day, Body = "Hello Ann", Sent = true } };

            string file = (string)serializeData.GetMethod("Serialize").Invoke(null, new object[] { messages, folder });
            Assert.Equal(folder, Path.GetDirectoryName(file) + Path.DirectorySeparatorChar);
            // The file name starts with the fixed prefix, then digits, dashes and underscores, and
            // ends in .bin.
            Assert.Matches(@"^SMS Cloud Backup-[-_0-9]+.*\.bin$", Path.GetFileName(file));
            Message back = ((List<Message>)serializeData.GetMethod("Deserialize").Invoke(null, new object[] { file })).Single();
            // Packing the four fields into arrays lets one assert compare them all.
            Assert.Equal(new object[] { Ann, Day, "Hello Ann", true }, new object[] { back.Name, back.Date, back.Body, back.Sent });
        }
    }
}
