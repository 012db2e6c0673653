using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace PCSteward
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The argument that the logon task passes, for a silent start.
        /// </summary>
        public const string SilentStartArgument = "/silent";

        public static SplashScreen _splash;

        /// <summary>
        /// Shows the splash while MainWindow is built; MainWindow closes it at the end of its
        /// constructor. On a silent start the splash stays unshown, and MainWindow starts
        /// minimized.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _splash = new SplashScreen();
            if (!e.Args.Contains(SilentStartArgument))
            {
                _splash.Show();
                _splash.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
            }
            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
