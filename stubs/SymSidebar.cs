// Small working replacement for outside code (the maker's UI library): a task sidebar of collapsible link groups.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.UI.Controls
{
    public class SymSidebar : Panel, IPersistComponentSettings
    {
        private readonly List<SymSidebarGroup> m_groups = new List<SymSidebarGroup>();
        private readonly HashSet<string> m_collapsed = new HashSet<string>();
        private readonly ToolTip m_toolTip = new ToolTip();

        public SymSidebar()
        {
            AutoScroll = true;
        }

        public bool SaveSettings { get; set; }
        public string SettingsKey { get; set; }

        public SymSidebarGroup AddGroup(string caption, string toolTip, Image image)
        {
            SymSidebarGroup group = new SymSidebarGroup(caption, image, m_collapsed.Contains(caption));
            m_toolTip.SetToolTip(group.Header, toolTip);
            m_groups.Add(group);
            Controls.Add(group);
            return group;
        }

        internal void GroupToggled(SymSidebarGroup group)
        {
            if (group.Collapsed)
                m_collapsed.Add(group.Caption);
            else
                m_collapsed.Remove(group.Caption);
            if (SaveSettings)
                SaveComponentSettings();
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int y = AutoScrollPosition.Y + 6, width = DisplayRectangle.Width - 12;
            foreach (SymSidebarGroup group in m_groups)
            {
                if (group.Hidden)
                    continue;
                group.SetBounds(6, y, width, group.Arrange(width));
                y += group.Height + 8;
            }
            AutoScrollMinSize = new Size(0, y - AutoScrollPosition.Y);
            base.OnLayout(levent);
            if (DisplayRectangle.Width - 12 < width)
                PerformLayout();
        }

        public void LoadComponentSettings()
        {
            m_collapsed.Clear();
            m_collapsed.UnionWith(new Settings(SettingsKey).Collapsed.Split('\n'));
        }

        public void SaveComponentSettings()
        {
            new Settings(SettingsKey) { Collapsed = string.Join("\n", m_collapsed) }.Save();
        }

        public void ResetComponentSettings()
        {
            new Settings(SettingsKey).Reset();
            m_collapsed.Clear();
        }

        private class Settings : ApplicationSettingsBase
        {
            public Settings(string key) : base(key ?? "") { }

            [UserScopedSetting, DefaultSettingValue("")]
            public string Collapsed { get { return (string)this["Collapsed"]; } set { this["Collapsed"] = value; } }
        }
    }

    public class SymSidebarGroup : Control
    {
        internal readonly Label Header = new Label();
        private readonly List<SymSidebarItem> m_items = new List<SymSidebarItem>();

        internal SymSidebarGroup(string caption, Image image, bool collapsed)
        {
            Caption = caption;
            Collapsed = collapsed;
            BackColor = Color.White;
            Header.Font = new Font(Font, FontStyle.Bold);
            Header.Text = caption;
            Header.Padding = new Padding(22, 0, 0, 0);
            Header.TextAlign = ContentAlignment.MiddleLeft;
            if (image != null)
                Header.Paint += (s, e) => e.Graphics.DrawImage(image, 3, 3, 16, 16);
            Header.BackColor = Color.FromArgb(214, 223, 247);
            Header.Dock = DockStyle.Top;
            Header.Click += delegate { Collapsed = !Collapsed; ((SymSidebar)Parent).GroupToggled(this); };
            Controls.Add(Header);
        }

        public string Caption { get; private set; }
        internal bool Collapsed, Hidden;

        public SymSidebarItem AddItem(string text, Image image, EventHandler click)
        {
            return AddItem(text, image, click, -1);
        }

        public SymSidebarItem AddItem(string text, Image image, EventHandler click, int taskIndex)
        {
            SymSidebarItem item = new SymSidebarItem(text, image, click, taskIndex);
            m_items.Add(item);
            Controls.Add(item);
            Parent.PerformLayout();
            return item;
        }

        public SymSidebarItem GetItem(int taskIndex)
        {
            return m_items.Find(item => item.TaskIndex == taskIndex);
        }

        // Places the shown items; returns the group's height.
        internal int Arrange(int width)
        {
            int y = 27;
            foreach (SymSidebarItem item in m_items)
            {
                if (item.Hidden)
                    continue;
                item.SetBounds(16, y, width - 20, TextRenderer.MeasureText(item.Text, item.Font, new Size(width - 20, 0), TextFormatFlags.WordBreak).Height + 2);
                y += item.Height + 2;
            }
            return Collapsed ? 23 : y + 2;
        }

        protected override void SetVisibleCore(bool value)
        {
            Hidden = !value;
            base.SetVisibleCore(value);
            Parent?.PerformLayout();
        }
    }

    public class SymSidebarItem : LinkLabel
    {
        private readonly EventHandler m_click;

        internal SymSidebarItem(string text, Image image, EventHandler click, int taskIndex)
        {
            Text = text;
            Image = image;
            m_click = click;
            TaskIndex = taskIndex;
        }

        public int TaskIndex { get; private set; }
        internal bool Hidden;

        public void PerformClick()
        {
            if (Enabled)
                m_click?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            PerformClick();
        }

        protected override void SetVisibleCore(bool value)
        {
            Hidden = !value;
            base.SetVisibleCore(value);
            Parent?.Parent?.PerformLayout();
        }
    }
}
