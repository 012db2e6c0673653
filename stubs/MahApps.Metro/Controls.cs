// Stands in for MahApps.Metro's Tile, HorizontalToggleSwitch, AppBarButton and TreeHelper: plain
// WPF controls with only what PC Steward uses.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A button that shows its Count above its Title.
    /// </summary>
    public class Tile : Button
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(Tile));

        public static readonly DependencyProperty CountProperty =
            DependencyProperty.Register("Count", typeof(string), typeof(Tile));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Count
        {
            get { return (string)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        public Tile()
        {
            Margin = new Thickness(2);
            Padding = new Thickness(6);
            var count = new TextBlock { FontSize = 16 };
            count.SetBinding(TextBlock.TextProperty, new Binding("Count") { Source = this });
            var title = new TextBlock();
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = this });
            Content = new StackPanel { Children = { count, title } };
        }
    }

    /// <summary>
    /// An on/off switch whose IsChecked is a plain bool. Checked and Unchecked are raised as it
    /// changes.
    /// </summary>
    public class HorizontalToggleSwitch : CheckBox
    {
        public new bool IsChecked
        {
            get { return base.IsChecked == true; }
            set { base.IsChecked = value; }
        }
    }

    public class AppBarButton : Button
    {
    }

    public static class TreeHelper
    {
        /// <summary>
        /// The element's logical children that are dependency objects, such as a panel's children.
        /// </summary>
        public static IEnumerable<DependencyObject> GetChildObjects(DependencyObject parent)
        {
            return LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>();
        }
    }
}
