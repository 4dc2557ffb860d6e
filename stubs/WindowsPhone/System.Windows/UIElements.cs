// Stand-in for Silverlight's element tree (System.Windows): the members the app calls, keeping values; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public struct GridLength
    {
        public double Value;
        public GridUnitType GridUnitType;

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }
    }

    public struct Duration
    {
        public TimeSpan TimeSpan;

        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }
    }

    public class DependencyProperty
    {
        public string Name { get; private set; }

        internal DependencyProperty(string name)
        {
            Name = name;
        }
    }

    public class PropertyPath
    {
        public object Path { get; private set; }

        public PropertyPath(object path)
        {
            Path = path;
        }
    }

    public class DependencyObject
    {
        // Attached property values (Canvas.Left, Grid.Row, SystemTray.IsVisible, ...).
        internal readonly Dictionary<string, object> m_Attached = new Dictionary<string, object>();

        public Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }

        internal T GetAttached<T>(string strKey, T defaultValue)
        {
            object value;
            return m_Attached.TryGetValue(strKey, out value) ? (T)value : defaultValue;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class Style
    {
        public Type TargetType { get; set; }
    }

    // Looks a key up here first, then in the application's resources (the phone's theme).
    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                if (TryGetValue(key, out value))
                {
                    return value;
                }
                // Silverlight's ResourceDictionary indexer does not consult Application.Resources.
                // Here a miss falls through to Application.Current.Resources, so an element's
                // dictionary can hand back application resources that Silverlight's indexer would
                // not.
                Application app = Application.Current;
                return (app != null && app.Resources != this) ? app.Resources[key] : null;
            }
            set { base[key] = value; }
        }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = new DependencyProperty("Opacity");

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1.0;
        public Projection Projection { get; set; }
        public Transform RenderTransform { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event EventHandler<GestureEventArgs> Tap;

        /// <summary>
        /// Empty: no measure or arrange runs and LayoutUpdated is not raised, whereas Silverlight's
        /// UpdateLayout lays the element out synchronously; here only RaiseLayoutUpdated raises
        /// that event.
        /// </summary>
        public void UpdateLayout()
        {
        }

        // The host's touch: a tap on this element.
        public void RaiseTap()
        {
            if (Tap != null)
            {
                Tap(this, new GestureEventArgs());
            }
        }

        internal virtual IEnumerable<UIElement> GetChildren()
        {
            return new UIElement[0];
        }
    }

    public class FrameworkElement : UIElement
    {
        private ResourceDictionary m_Resources;

        // Names given in this element's XAML (its name scope).
        internal readonly Dictionary<string, object> m_NameScope = new Dictionary<string, object>();

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public object DataContext { get; set; }
        public DependencyObject Parent { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return m_Resources ?? (m_Resources = new ResourceDictionary()); }
            set { m_Resources = value; }
        }

        public event RoutedEventHandler Loaded;
        public event EventHandler LayoutUpdated;

        public object FindName(string name)
        {
            object found;
            if (m_NameScope.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (UIElement child in GetChildren())
            {
                FrameworkElement element = child as FrameworkElement;
                if (element == null)
                {
                    continue;
                }
                if (element.Name == name)
                {
                    return element;
                }
                found = element.FindName(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Raised by the phone when the element's page is shown, and after each layout pass.
        internal void RaiseLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs { OriginalSource = this });
            }
            foreach (UIElement child in GetChildren())
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null)
                {
                    element.RaiseLoaded();
                }
            }
        }

        internal void RaiseLayoutUpdated()
        {
            if (LayoutUpdated != null)
            {
                LayoutUpdated(this, EventArgs.Empty);
            }
            foreach (UIElement child in GetChildren())
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null)
                {
                    element.RaiseLayoutUpdated();
                }
            }
        }

        internal void Adopt(object child)
        {
            FrameworkElement element = child as FrameworkElement;
            if (element != null)
            {
                element.Parent = this;
            }
        }
    }

    public class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public System.Windows.Media.Animation.Storyboard Storyboard { get; set; }
    }

    public class VisualStateGroup : DependencyObject
    {
        public string Name { get; set; }
        public IList States { get; } = new List<VisualState>();
        public VisualState CurrentState { get; internal set; }
    }

    public static class VisualStateManager
    {
        public static IList GetVisualStateGroups(FrameworkElement element)
        {
            return element.GetAttached<IList>("VisualStateGroups", null) ?? (IList)(element.m_Attached["VisualStateGroups"] = new List<VisualStateGroup>());
        }

        // The groups stand on the control or on its content's root, as in Silverlight.
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            foreach (UIElement holder in new UIElement[] { control, (control as UserControl) != null ? ((UserControl)control).Content : null })
            {
                FrameworkElement element = holder as FrameworkElement;
                if (element == null)
                {
                    continue;
                }
                foreach (VisualStateGroup group in GetVisualStateGroups(element))
                {
                    foreach (VisualState state in group.States)
                    {
                        if (state.Name == stateName)
                        {
                            // Only CurrentState is set. The state's Storyboard is not begun, the
                            // previous state's storyboard is not stopped and useTransitions is
                            // ignored, whereas Silverlight's GoToState starts the new state's
                            // storyboard.
                            group.CurrentState = state;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
