// Stands in for MahApps.Metro's Flyout: a panel with a header at the left or right edge of its
// container, shown while it is open.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A panel laid at the left or right edge that shows only while IsOpen is set. Its Position has
    /// only Left and Right, unlike MahApps.Metro, whose Position also has Top and Bottom.
    /// </summary>
    public enum Position
    {
        Left,
        Right
    }

    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(Position), typeof(Flyout),
                new PropertyMetadata(Position.Left, (d, e) => ((Flyout)d).HorizontalAlignment = (Position)e.NewValue == Position.Left ? HorizontalAlignment.Left : HorizontalAlignment.Right));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(Flyout),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Flyout)d).OnIsOpenChanged((bool)e.OldValue, (bool)e.NewValue)));

        /// <summary>
        /// Raised after IsOpen changes, with its old and new value.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> IsOpenChanged;

        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// The template: a bordered panel with the header in bold above the content. A closed
        /// flyout takes no room.
        /// </summary>
        public Flyout()
        {
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Left;
            Background = SystemColors.WindowBrush;
            BorderBrush = SystemColors.ActiveBorderBrush;
            BorderThickness = new Thickness(1);
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(TextElement.FontWeightProperty, FontWeights.Bold);
            header.SetValue(MarginProperty, new Thickness(10, 5, 10, 5));
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(header);
            dock.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.AppendChild(dock);
            Template = new ControlTemplate(typeof(Flyout)) { VisualTree = border };
        }

        /// <summary>
        /// In this stub, opening or closing only switches Visibility at once. MahApps.Metro instead
        /// slides the flyout in and out with an animation.
        /// </summary>
        private void OnIsOpenChanged(bool oldValue, bool newValue)
        {
            Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
            if (IsOpenChanged != null)
                IsOpenChanged(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }
    }
}
