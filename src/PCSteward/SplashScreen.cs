using System.Windows;
using System.Windows.Controls;

namespace PCSteward
{
    /// <summary>
    /// The window with the program's name that shows while the program starts.
    /// </summary>
    public class SplashScreen : Window
    {
        public SplashScreen()
        {
            Width = 320;
            Height = 120;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            Topmost = true;
            Content = new TextBlock { Text = "PC Steward", FontSize = 28, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }
    }
}
