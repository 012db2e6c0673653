using System;
using System.Drawing;
using System.Windows.Forms;

namespace PCSteward
{
    /// <summary>
    /// The tray icon. A click on it opens MainWindow's tray menu, whose items show the window and
    /// exit the program.
    /// </summary>
    public class UserNotifyIcon : IDisposable
    {
        private readonly NotifyIcon notifyIcon;

        public UserNotifyIcon(MainWindow window)
        {
            notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, Text = "PC Steward", Visible = true };
            notifyIcon.MouseClick += (sender, e) => ((System.Windows.Controls.ContextMenu)window.FindResource("TrayMenu")).IsOpen = true;
        }

        public void Dispose()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }
}
