// Stand-in for the maker's common controls (BRARIBEX.Common.Controls): plain Silverlight elements
// with the members and element names the app's pages use.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace BRARIBEX.Common.Controls
{
    internal static class OrientationWidth
    {
        // The width a full-screen row gets in the given orientation.
        public static double Of(PageOrientation orientation, double dMargin)
        {
            return (((int)orientation & (int)PageOrientation.Landscape) != 0 ? 800 : 480) - dMargin;
        }
    }

    // A titled list: tapping an item raises OnItemSelect with its index.
    public class SimpleSelectPage : UserControl
    {
        public delegate void ItemSelectHandler(int index);
        public event ItemSelectHandler OnItemSelect;

        private readonly OrientationChangeEffect m_Effect = new OrientationChangeEffect();
        private readonly Canvas m_LayoutRoot = new Canvas { Width = 480, Height = 800 };
        private readonly StackPanel m_Panel = new StackPanel { Width = 480 };
        private readonly TextBlock m_Title = new TextBlock();
        private readonly ListBox m_List = new ListBox { Width = 456 };

        // bMultiSelect: only single selection is used here.
        public SimpleSelectPage(bool bMultiSelect)
        {
            m_Panel.Children.Add(m_Title);
            m_Panel.Children.Add(m_List);
            m_LayoutRoot.Children.Add(m_Panel);
            Content = m_LayoutRoot;
            m_List.Tap += (sender, e) =>
            {
                if (OnItemSelect != null && m_List.SelectedIndex >= 0)
                {
                    OnItemSelect(m_List.SelectedIndex);
                }
            };
        }

        public void SetTitle(string strTitle)
        {
            m_Title.Text = strTitle;
        }

        public void SetCollection(IEnumerable<string> items)
        {
            m_List.ItemsSource = items;
        }

        public void SetSelectedIndex(int nIndex)
        {
            m_List.SelectedIndex = nIndex;
        }

        public void ScrollToSelectedItem()
        {
            if (m_List.SelectedItem != null)
            {
                m_List.ScrollIntoView(m_List.SelectedItem);
            }
        }

        public void SimpleSelectPageOrientedChanged(object sender, OrientationChangedEventArgs e, bool bStartEffect)
        {
            m_LayoutRoot.Width = OrientationWidth.Of(e.Orientation, 0);
            m_LayoutRoot.Height = 1280 - m_LayoutRoot.Width;
            m_Panel.Width = m_LayoutRoot.Width;
            m_List.Width = OrientationWidth.Of(e.Orientation, 24);
            if (bStartEffect)
            {
                m_Effect.StartEffect(m_LayoutRoot, m_Panel, e.Orientation.ToString());
            }
        }
    }

    // A button showing a label and a value.
    public class CompCtrlSelectButton : Button
    {
        private readonly TextBlock m_SubText = new TextBlock();
        private readonly TextBlock m_Text = new TextBlock();

        public CompCtrlSelectButton()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(m_SubText);
            panel.Children.Add(m_Text);
            Content = panel;
            Width = 456;
        }

        public void SetSubText(string strText)
        {
            m_SubText.Text = strText;
        }

        public void SetText(string strText)
        {
            m_Text.Text = strText;
        }

        public void OnOrientedChanged(object sender, OrientationChangedEventArgs e)
        {
            Width = OrientationWidth.Of(e.Orientation, 24);
        }
    }

    // A section title (stackPanel holding Sub_title).
    public class CompCtrlDivider : UserControl
    {
        private readonly StackPanel m_Panel = new StackPanel { Name = "stackPanel", Width = 456 };
        private readonly TextBlock m_SubTitle = new TextBlock { Name = "Sub_title" };

        public CompCtrlDivider()
        {
            m_Panel.Children.Add(m_SubTitle);
            Canvas root = new Canvas();
            root.Children.Add(m_Panel);
            Content = root;
        }

        public void SetText(string strText)
        {
            m_SubTitle.Text = strText;
        }

        public void OnOrientedChanged(object sender, OrientationChangedEventArgs e)
        {
            m_Panel.Width = OrientationWidth.Of(e.Orientation, 24);
        }
    }

    public class CompCtrlEditBox : UserControl
    {
        private readonly TextBox m_TextBox = new TextBox { Width = 456 };

        public event TextChangedEventHandler TextChanged
        {
            add { m_TextBox.TextChanged += value; }
            remove { m_TextBox.TextChanged -= value; }
        }

        public CompCtrlEditBox()
        {
            Content = m_TextBox;
        }

        public string GetText()
        {
            return m_TextBox.Text;
        }

        public void SetText(string strText)
        {
            m_TextBox.Text = strText;
        }

        public void SetSelectionStart(int nStart)
        {
            m_TextBox.SelectionStart = nStart;
        }

        public void SetInputScope(InputScopeNameValue value)
        {
            InputScope scope = new InputScope();
            scope.Names.Add(new InputScopeName { NameValue = value });
            m_TextBox.InputScope = scope;
        }

        public void OnOrientedChanged(OrientationChangedEventArgs e)
        {
            m_TextBox.Width = OrientationWidth.Of(e.Orientation, 24);
        }
    }

    public class CompCtrlPasswordBox : UserControl
    {
        private readonly PasswordBox m_PasswordBox = new PasswordBox { Width = 456 };

        public event RoutedEventHandler PasswordChanged
        {
            add { m_PasswordBox.PasswordChanged += value; }
            remove { m_PasswordBox.PasswordChanged -= value; }
        }

        public CompCtrlPasswordBox()
        {
            Content = m_PasswordBox;
        }

        public string GetPassword()
        {
            return m_PasswordBox.Password;
        }

        public void SetPassword(string strPassword)
        {
            m_PasswordBox.Password = strPassword;
        }

        public void OnOrientedChanged(OrientationChangedEventArgs e)
        {
            m_PasswordBox.Width = OrientationWidth.Of(e.Orientation, 24);
        }
    }

    // A settings page: title and header over a scrolling stack of items.
    public class SettingPage : UserControl
    {
        private readonly Canvas m_LayoutRoot = new Canvas { Name = "LayoutRoot", Width = 480, Height = 800 };
        private readonly TextBlock m_Title = new TextBlock { Name = "Title_placeholder" };
        private readonly TextBlock m_Header = new TextBlock { Name = "App_Header" };
        private readonly ScrollViewer m_Viewer = new ScrollViewer { Name = "itemViewer", Width = 480, Height = 640 };
        private readonly StackPanel m_Stack = new StackPanel { Name = "Stack1", Width = 480 };

        public SettingPage()
        {
            Canvas.SetTop(m_Viewer, 160);
            m_Viewer.Content = m_Stack;
            m_LayoutRoot.Children.Add(m_Title);
            m_LayoutRoot.Children.Add(m_Header);
            m_LayoutRoot.Children.Add(m_Viewer);
            Content = m_LayoutRoot;
        }

        public void SetAppName(string strName)
        {
            m_Header.Text = strName;
        }

        public void SetTitle(string strTitle)
        {
            m_Title.Text = strTitle;
        }

        public void AddItem(UIElement item)
        {
            m_Stack.Children.Add(item);
        }

        public void SettingsPageOrientedChanged(object sender, OrientationChangedEventArgs e)
        {
            m_LayoutRoot.Width = OrientationWidth.Of(e.Orientation, 0);
            m_LayoutRoot.Height = 1280 - m_LayoutRoot.Width;
            m_Viewer.Width = m_LayoutRoot.Width;
            m_Viewer.Height = m_LayoutRoot.Height - 160;
            m_Stack.Width = m_LayoutRoot.Width;
        }
    }

    // Turns the page's content from the previous orientation into the new one.
    public class OrientationChangeEffect
    {
        private readonly Storyboard m_Storyboard = new Storyboard();
        private string m_strOrientation = PageOrientation.PortraitUp.ToString();

        public void StartEffect(FrameworkElement root, FrameworkElement subRoot, string strOrientation)
        {
            RotateTransform rotate = new RotateTransform();
            subRoot.RenderTransform = rotate;
            DoubleAnimation animation = new DoubleAnimation { From = strOrientation.StartsWith("Landscape") == m_strOrientation.StartsWith("Landscape") ? 180 : 90, To = 0 };
            animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
            Storyboard.SetTarget(animation, rotate);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Angle"));
            m_Storyboard.Stop();
            m_Storyboard.Children.Clear();
            m_Storyboard.Children.Add(animation);
            m_Storyboard.Begin();
            m_strOrientation = strOrientation;
        }
    }
}
