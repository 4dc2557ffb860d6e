// Stand-in for Silverlight's controls, panels and shapes: they keep their values and raise their events; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
    }

    public class ContentControl : Control
    {
        private object m_Content;

        public object Content
        {
            get { return m_Content; }
            set
            {
                m_Content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<UIElement> GetChildren()
        {
            return (m_Content as UIElement) != null ? new UIElement[] { (UIElement)m_Content } : new UIElement[0];
        }
    }

    public class UserControl : Control
    {
        private UIElement m_Content;

        public UIElement Content
        {
            get { return m_Content; }
            set
            {
                m_Content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<UIElement> GetChildren()
        {
            return m_Content != null ? new UIElement[] { m_Content } : new UIElement[0];
        }
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; } = new NavigationContext();

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }
    }

    // Children of a panel: adding one makes the panel its parent.
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly Panel m_Owner;

        internal UIElementCollection(Panel owner)
        {
            m_Owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            m_Owner.Adopt(item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public UIElementCollection Children { get; private set; }

        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        internal override IEnumerable<UIElement> GetChildren()
        {
            return Children;
        }
    }

    public class Canvas : Panel
    {
        public static void SetLeft(UIElement element, double length) { element.m_Attached["Canvas.Left"] = length; }
        public static double GetLeft(UIElement element) { return element.GetAttached("Canvas.Left", 0.0); }
        public static void SetTop(UIElement element, double length) { element.m_Attached["Canvas.Top"] = length; }
        public static double GetTop(UIElement element) { return element.GetAttached("Canvas.Top", 0.0); }
        public static void SetZIndex(UIElement element, int value) { element.m_Attached["Canvas.ZIndex"] = value; }
        public static int GetZIndex(UIElement element) { return element.GetAttached("Canvas.ZIndex", 0); }
    }

    public enum Orientation { Vertical, Horizontal }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; }
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

        public static void SetRow(FrameworkElement element, int value) { element.m_Attached["Grid.Row"] = value; }
        public static int GetRow(FrameworkElement element) { return element.GetAttached("Grid.Row", 0); }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public Brush Foreground { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        private string m_strText = "";

        public InputScope InputScope { get; set; }
        public int SelectionStart { get; set; }
        public event TextChangedEventHandler TextChanged;

        public string Text
        {
            get { return m_strText; }
            set
            {
                string strValue = value ?? "";
                if (strValue == m_strText)
                {
                    return;
                }
                m_strText = strValue;
                if (TextChanged != null)
                {
                    TextChanged(this, new TextChangedEventArgs { OriginalSource = this });
                }
            }
        }
    }

    public class PasswordBox : Control
    {
        private string m_strPassword = "";

        public event RoutedEventHandler PasswordChanged;

        public string Password
        {
            get { return m_strPassword; }
            set
            {
                string strValue = value ?? "";
                if (strValue == m_strPassword)
                {
                    return;
                }
                m_strPassword = strValue;
                if (PasswordChanged != null)
                {
                    PasswordChanged(this, new RoutedEventArgs { OriginalSource = this });
                }
            }
        }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        // The host's touch on the button.
        public void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
        /// <summary>
        /// RaiseClick only raises Click and never follows NavigateUri, whereas on the phone a
        /// button with NavigateUri set navigates the frame when clicked.
        /// </summary>
        public Uri NavigateUri { get; set; }
    }

    public class RadioButton : ButtonBase
    {
        /// <summary>
        /// RaiseClick leaves IsChecked as it is, unlike a Silverlight radio button, which checks
        /// itself on a click and unchecks the others in its group.
        /// </summary>
        public bool? IsChecked { get; set; } = false;
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
        /// <summary>
        /// There is no Minimum or Maximum, so Value is not held within the 0 to 100 range that
        /// Silverlight's ProgressBar uses by default.
        /// </summary>
        public double Value { get; set; }
    }

    public class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }

        public void ScrollToVerticalOffset(double offset)
        {
            // The offset is kept exactly as given; Silverlight's ScrollViewer keeps it between
            // zero and the scrollable height.
            VerticalOffset = offset;
        }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public IList AddedItems { get; internal set; }
        public IList RemovedItems { get; internal set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    // A list of items shown as text; selecting one raises SelectionChanged.
    public class ListBox : Control
    {
        private IEnumerable m_ItemsSource;
        private int m_nSelectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return m_ItemsSource; }
            set
            {
                m_ItemsSource = value;
                m_nSelectedIndex = -1;
            }
        }

        public IList<object> Items
        {
            // Each read builds a new list from ItemsSource, so adding to Items changes nothing,
            // unlike Silverlight, where items can be added to Items while ItemsSource is unset.
            get { return m_ItemsSource == null ? new List<object>() : m_ItemsSource.Cast<object>().ToList(); }
        }

        public object SelectedItem
        {
            get { return (m_nSelectedIndex >= 0 && m_nSelectedIndex < Items.Count) ? Items[m_nSelectedIndex] : null; }
        }

        public int SelectedIndex
        {
            get { return m_nSelectedIndex; }
            set
            {
                if (value == m_nSelectedIndex)
                {
                    return;
                }
                object removed = SelectedItem;
                m_nSelectedIndex = value;
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangedEventArgs
                    {
                        OriginalSource = this,
                        AddedItems = SelectedItem != null ? new object[] { SelectedItem } : new object[0],
                        RemovedItems = removed != null ? new object[] { removed } : new object[0]
                    });
                }
            }
        }

        public object ScrolledIntoView { get; private set; }

        public void ScrollIntoView(object item)
        {
            ScrolledIntoView = item;
        }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Rectangle : Shape
    {
    }
}
