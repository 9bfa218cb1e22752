/*
 * Stand-in for StedySoft.SenseSDK, the device's list-style control library, which can't be had:
 * the members that frmMain calls, as plain Windows Forms controls.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace StedySoft.SenseSDK
{
    public enum ItemStatus
    {
        Off,
        On
    }

    public delegate void StatusChangedEventHandler(object sender, ItemStatus value);

    /// <summary>
    /// A scrolling column: items stack top to bottom at the list's width, and a hidden item takes
    /// no room.
    /// </summary>
    public class SenseListControl : FlowLayoutPanel
    {
        public SenseListControl()
        {
            this.FlowDirection = FlowDirection.TopDown;
            this.WrapContents = false;
            this.AutoScroll = true;
        }

        public float Velocity { get; set; }

        public void BeginUpdate()
        {
            this.SuspendLayout();
        }

        public void EndUpdate()
        {
            this.ResumeLayout();
        }

        public void AddItem(Control item)
        {
            this.Controls.Add(item);
        }

        public void ScrollIntoView(Control item)
        {
            this.ScrollControlIntoView(item);
        }

        public void Clear()
        {
            this.Controls.Clear();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            foreach (Control item in this.Controls)
            {
                item.Width = this.ClientSize.Width - item.Margin.Horizontal - SystemInformation.VerticalScrollBarWidth;
            }
            base.OnLayout(e);
        }
    }

    public class SenseHeaderControl : Label
    {
        public SenseHeaderControl()
        {
            this.Height = 30;
            this.Font = new Font(this.Font.FontFamily, 12, FontStyle.Bold);
            this.TextAlign = ContentAlignment.MiddleLeft;
        }
    }

    /// <summary>
    /// An item of the list: a line of text above the item's own control.
    /// </summary>
    public class SenseItem<T> : Panel where T : Control, new()
    {
        protected Label label = new Label();
        protected T body = new T();

        public SenseItem()
        {
            this.Height = 45;
            this.body.Dock = DockStyle.Fill;
            this.label.Dock = DockStyle.Top;
            this.Controls.Add(this.body);
            this.Controls.Add(this.label);
        }

        public string LabelText
        {
            get { return this.label.Text; }
            set { this.label.Text = value; }
        }
    }

    /// <summary>
    /// Two lines of text.
    /// </summary>
    public class SensePanelItem : SenseItem<Label>
    {
        public SensePanelItem()
        {
            this.label.Font = new Font(this.Font, FontStyle.Bold);
        }

        public string PrimaryText
        {
            get { return this.label.Text; }
            set { this.label.Text = value; }
        }

        public string SecondaryText
        {
            get { return this.body.Text; }
            set { this.body.Text = value; }
        }
    }

    /// <summary>
    /// Two lines of text and an on/off switch; OnStatusChanged is raised when the switch flips.
    /// </summary>
    public class SensePanelOnOffItem : SensePanelItem
    {
        private CheckBox toggle = new CheckBox();

        public event StatusChangedEventHandler OnStatusChanged;

        public SensePanelOnOffItem()
        {
            this.toggle.Dock = DockStyle.Right;
            this.toggle.Width = 30;
            this.toggle.CheckedChanged += delegate
            {
                if (this.OnStatusChanged != null)
                {
                    this.OnStatusChanged(this, this.Status);
                }
            };
            this.Controls.Add(this.toggle);
        }

        public ItemStatus Status
        {
            get { return this.toggle.Checked ? ItemStatus.On : ItemStatus.Off; }
            set { this.toggle.Checked = value == ItemStatus.On; }
        }
    }

    /// <summary>
    /// A label and a drop-down list of Item.
    /// </summary>
    public class SensePanelComboItem : SenseItem<ComboBox>
    {
        public class Item
        {
            public string Text { get; set; }

            public override string ToString()
            {
                return this.Text;
            }
        }

        public SensePanelComboItem()
        {
            this.body.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public ComboBox.ObjectCollection Items
        {
            get { return this.body.Items; }
        }

        /// <summary>
        /// "" while nothing is chosen; setting it chooses the item with that text.
        /// </summary>
        public string SelectedText
        {
            get { return this.body.SelectedItem == null ? "" : ((Item)this.body.SelectedItem).Text; }
            set { this.body.SelectedIndex = this.body.Items.Cast<Item>().ToList().FindIndex(item => item.Text == value); }
        }

        public int SelectedIndex
        {
            get { return this.body.SelectedIndex; }
            set { this.body.SelectedIndex = value; }
        }
    }

    /// <summary>
    /// A label and a text box; Text is the box's text.
    /// </summary>
    public class SensePanelTextboxItem : SenseItem<TextBox>
    {
        public override string Text
        {
            get { return this.body.Text; }
            set { this.body.Text = value; }
        }
    }

    /// <summary>
    /// A text above a progress bar.
    /// </summary>
    public class SensePanelTrackbarItem : SenseItem<ProgressBar>
    {
        public override string Text
        {
            get { return this.label.Text; }
            set { this.label.Text = value; }
        }

        public int Value
        {
            get { return this.body.Value; }
            set { this.body.Value = value; }
        }

        public void AnimateValueTo(int value)
        {
            this.Value = value;
        }
    }
}

namespace StedySoft.SenseSDK.DrawingCE.SenseAPIs
{
    public enum SenseMessageBoxButtons
    {
        OK,
        YesNo
    }

    public static class SenseMessageBox
    {
        /// <summary>
        /// Shows the text in a modal dialog and returns the button pressed.
        /// </summary>
        public static DialogResult Show(string text, string caption, SenseMessageBoxButtons buttons)
        {
            using (Form box = new Form())
            {
                box.Text = caption;
                box.Size = new Size(240, 160);
                FlowLayoutPanel row = new FlowLayoutPanel();
                row.Dock = DockStyle.Bottom;
                row.FlowDirection = FlowDirection.RightToLeft;
                row.Height = 35;
                DialogResult[] results = buttons == SenseMessageBoxButtons.OK ? new[] { DialogResult.OK } : new[] { DialogResult.No, DialogResult.Yes };
                foreach (DialogResult result in results)
                {
                    Button button = new Button();
                    button.Text = result.ToString();
                    button.DialogResult = result;
                    row.Controls.Add(button);
                }
                Label message = new Label();
                message.Text = text;
                message.Dock = DockStyle.Fill;
                box.Controls.Add(message);
                box.Controls.Add(row);
                return box.ShowDialog();
            }
        }
    }
}
