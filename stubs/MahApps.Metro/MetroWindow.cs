// Stands in for MahApps.Metro's MetroWindow: a plain window that shows its commands above its
// content and its flyouts over it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty WindowCommandsProperty =
            DependencyProperty.Register("WindowCommands", typeof(WindowCommands), typeof(MetroWindow), new PropertyMetadata(OnPartChanged));

        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register("Flyouts", typeof(FlyoutsControl), typeof(MetroWindow), new PropertyMetadata(OnPartChanged));

        public WindowCommands WindowCommands
        {
            get { return (WindowCommands)GetValue(WindowCommandsProperty); }
            set { SetValue(WindowCommandsProperty, value); }
        }

        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }

        /// <summary>
        /// The template: the commands at the top right, below them the content with the flyouts
        /// laid over it.
        /// </summary>
        public MetroWindow()
        {
            var commands = new FrameworkElementFactory(typeof(ContentPresenter));
            commands.SetValue(DockPanel.DockProperty, Dock.Top);
            commands.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            commands.SetBinding(ContentPresenter.ContentProperty, new Binding("WindowCommands") { RelativeSource = RelativeSource.TemplatedParent });
            var flyouts = new FrameworkElementFactory(typeof(ContentPresenter));
            flyouts.SetBinding(ContentPresenter.ContentProperty, new Binding("Flyouts") { RelativeSource = RelativeSource.TemplatedParent });
            var body = new FrameworkElementFactory(typeof(Grid));
            body.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            body.AppendChild(flyouts);
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(commands);
            dock.AppendChild(body);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, new Binding("Background") { RelativeSource = RelativeSource.TemplatedParent });
            border.AppendChild(dock);
            var adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            adorner.AppendChild(border);
            Template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = adorner };
        }

        /// <summary>
        /// The commands and the flyouts are the window's logical children, so that names and
        /// resources inside them are found as in its content.
        /// </summary>
        private static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (MetroWindow)d;
            if (e.OldValue != null)
                window.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null)
                window.AddLogicalChild(e.NewValue);
        }
    }

    /// <summary>
    /// The buttons of the window's title row, side by side.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        public WindowCommands()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }

    /// <summary>
    /// Holds the window's flyouts, one over the other.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }
}
