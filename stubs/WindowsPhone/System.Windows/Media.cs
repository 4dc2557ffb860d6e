// Stand-in for Silverlight's media, animation and input types: values are kept, storyboards do not animate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public Color Color { get; set; }

        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }
    }

    public class FontFamily
    {
        public string Source { get; private set; }

        public FontFamily(string familyName)
        {
            Source = familyName;
        }
    }

    public class ImageSource : DependencyObject
    {
    }

    public class Projection : DependencyObject
    {
    }

    public class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationZProperty = new DependencyProperty("RotationZ");

        public double RotationZ { get; set; }
        public double CenterOfRotationX { get; set; }
        public double CenterOfRotationY { get; set; }
        public double CenterOfRotationZ { get; set; }
    }

    public class Transform : DependencyObject
    {
    }

    public class RotateTransform : Transform
    {
        public double Angle { get; set; }
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class TransformGroup : Transform
    {
        public List<Transform> Children { get; } = new List<Transform>();
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            UIElement element = reference as UIElement;
            return element == null ? 0 : element.GetChildren().Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).GetChildren().ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public TimeSpan? BeginTime { get; set; }
        internal DependencyObject m_Target;
        internal PropertyPath m_TargetProperty;
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    public enum ClockState { Active, Filling, Stopped }

    public class Storyboard : Timeline
    {
        private ClockState m_State = ClockState.Stopped;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
            timeline.m_Target = target;
        }

        public static void SetTargetProperty(Timeline timeline, PropertyPath path)
        {
            timeline.m_TargetProperty = path;
        }

        public void Begin()
        {
            // GetCurrentState stays Active from Begin until Stop, however long Duration is and
            // whatever BeginTime says, whereas a Silverlight storyboard whose duration has run out
            // reports Filling (or Stopped when its fill behavior is Stop).
            m_State = ClockState.Active;
        }

        public void Stop()
        {
            m_State = ClockState.Stopped;
        }

        public ClockState GetCurrentState()
        {
            return m_State;
        }
    }
}

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class ManipulationStartedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public enum InputScopeNameValue { Default, Url, Digits, Number, Text }

    public class InputScopeName
    {
        public InputScopeNameValue NameValue { get; set; }
    }

    public class InputScope
    {
        public IList Names { get; } = new List<InputScopeName>();
    }
}
