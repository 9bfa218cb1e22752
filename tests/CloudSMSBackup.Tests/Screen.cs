using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using StedySoft.SenseSDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CloudSMSBackup.Tests
{
    /// <summary>
    /// A real frmMain, started as Program starts it, on its own UI thread, driven from the test
    /// thread through its menu, its Sense controls and its message boxes.
    /// </summary>
    sealed class Screen : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        readonly Thread thread;
        volatile frmMain form;
        volatile bool shown;

        public Screen(string culture = "en")
        {
            thread = new Thread(() =>
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                form = new frmMain();
                form.Shown += delegate { shown = true; };
                Application.Run(form);
            });
            thread.Start();
        }

        public static string Path(params string[] parts) => System.IO.Path.Combine(new[] { Dir }.Concat(parts).ToArray());

        /// <summary>Empties the data folder and the device, then lays out the stores named.</summary>
        public static void Reset(params string[] stores)
        {
            foreach (string dir in new[] { Path("data"), Path("device") }.Where(Directory.Exists))
            {
                Directory.Delete(dir, true);
            }
            foreach (string store in stores)
            {
                Directory.CreateDirectory(Path("device", store));
            }
        }

        /// <summary>Puts one message into a folder of the SMS store.</summary>
        public static void Sms(string folder, string name, DateTime time, string contact, string text)
        {
            Directory.CreateDirectory(Path("device", "SMS", folder));
            File.WriteAllText(Path("device", "SMS", folder, name), $"Time: {time:yyyy-MM-dd HH:mm}\n{contact}\n\n{text}\n");
        }

        public static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>Runs the call on the UI thread once the window is up.</summary>
        public T On<T>(Func<T> call)
        {
            WaitFor(() => shown);
            return (T)form.Invoke(call);
        }

        public T Item<T>(string field) => (T)typeof(frmMain).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        public string[] MenuTexts => On(() => form.Menu.MenuItems.Cast<MenuItem>().Select(item => item.Text).ToArray());

        public void Flip(string field) => On(() => Item<Control>(field).Controls.OfType<CheckBox>().Single().Checked ^= true);

        /// <summary>Chooses the account and types the recipient, as a user does.</summary>
        public void Fill(string account, string recipient) => On(() =>
        {
            ComboBox combo = Item<Control>("snsCmbEmails").Controls.OfType<ComboBox>().Single();
            combo.SelectedItem = combo.Items.Cast<object>().FirstOrDefault(item => item.ToString() == account);
            return Item<Control>("snsTxtEmail").Controls.OfType<TextBox>().Single().Text = recipient;
        });

        /// <summary>
        /// Waits for the open message box, presses the button and gives the box's text.
        /// </summary>
        public static string Answer(string button)
        {
            Form box = null;
            WaitFor(() => (box = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => !(f is frmMain) && f.Visible)) != null);
            return (string)box.Invoke(new Func<string>(() =>
            {
                box.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
                return box.Controls.OfType<Label>().Single().Text;
            }));
        }

        /// <summary>
        /// Presses a menu item, answers the box that it opens and waits for the click to end; gives
        /// the box's text.
        /// </summary>
        public string Press(string menu, string answer)
        {
            On(() => 0);
            IAsyncResult click = form.BeginInvoke(new Action(() => form.Menu.MenuItems.Cast<MenuItem>().Single(item => item.Text == menu).PerformClick()));
            string text = Answer(answer);
            form.EndInvoke(click);
            return text;
        }

        /// <summary>
        /// Presses Backup, answers Yes and waits for the run to end; gives the progress bar's value
        /// and text.
        /// </summary>
        public Tuple<int, string> Backup()
        {
            Press("Backup", "Yes");
            WaitFor(() => On(() => form.Menu.MenuItems[1].Enabled));
            return On(() => Tuple.Create(Item<SensePanelTrackbarItem>("snsProgress").Value, Item<SensePanelTrackbarItem>("snsProgress").Text));
        }

        /// <summary>
        /// The mails in a folder of an account: each mail's text and the names of its attachments.
        /// </summary>
        public static Tuple<string, string[]>[] Mails(string account, string folder)
        {
            return Directory.GetFiles(Path("device", account, folder)).Select(mail => Tuple.Create(File.ReadAllText(mail),
                Directory.GetFiles(mail + ".files").Select(System.IO.Path.GetFileName).ToArray())).ToArray();
        }

        /// <summary>Closes the window, which closes the error log.</summary>
        public void Dispose()
        {
            On(() => 0);
            form.BeginInvoke(new Action(form.Close));
            Assert.True(thread.Join(15000), "the window did not close");
        }
    }
}
