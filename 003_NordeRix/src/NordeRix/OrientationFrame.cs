using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace NordeRix
{
    //  The purpose of this class it to enable us to override the way orientation changes are handled
    // in the NavigationFrame class.  The Orientation Frame uses a plane projection to animate the page
    // during an orientation change.

    public class OrientationFrame : PhoneApplicationFrame
    {
        // The plane projection moves the page and which is used to animate the rotation of the page
        // during an orientation change.
        private PlaneProjection _planeprojection = new PlaneProjection()
        {
            RotationZ = 0,
            CenterOfRotationX = 0.5,
            CenterOfRotationY = 0.5,
            CenterOfRotationZ = 0
        };

        // This provides us the animation to rotate the phone during an orientation change.
        private Storyboard _rotatestoryboard = new Storyboard();

        // This provides us the animation to dim the screen during an orientation change.
        private Storyboard _fadeoutstoryboard = new Storyboard();
        /// <summary>
        /// Fade-in is a separate storyboard so it can carry its own BeginTime and run after the
        /// fade-out.
        /// </summary>
        private Storyboard _fadeinstoryboard = new Storyboard();

        // This class allows us to animate the plane projection to simulate the phone rotating.
        private DoubleAnimation _rotateanimation = new DoubleAnimation()
        {
            From = 1.0,
            To = 0.0
        };

        // This class allows us to animate the page UI elements to simulate the phone dimming
        // the page during an orientation change.
        private DoubleAnimation _fadeoutanimation = new DoubleAnimation()
        {
            From = 1.0,
            To = 0.0
        };
        private DoubleAnimation _fadeinanimation = new DoubleAnimation()
        {
            From = 1.0,
            To = 0.0
        };        

        // This keeps track of the previous orientation mode and is changed to the new orientation mode as a part of the
        // HandleOrientationChanged method.
        private PageOrientation _previousOrientation = PageOrientation.PortraitUp;

        // This allows us to turn on and off the orientation animations that we create in this class.
        private bool _isAnimationEnabled = true;

        // We will disable animation when the page is initially drawn.  We will re-enable animations on orientation
        // changes after a delay from navigation.  We need to do this, because if the orientation animations occur during
        // navigation, they will be noticeable and look strange on the screen.
        private bool _isPageOrientationEnabled = true;

        // This keeps track of the number of orientation frames that have occurred since navigation.
        private uint _frameCount = 0;

        // This timer allows us to track the number of orientation frames that have occurred since a navigation has
        // occurred.  We have to do this because a navigation event will fire during an orientation change. The main
        // reason for doing this is that the orientation animations which would normally be enabled on an orinentation change
        // (which allows them to be shown on the screen) does not happen after navigation.
        private DispatcherTimer _frameCountTimer = null;

        /// <summary>
        /// Frame that animates orientation changes itself. It dims to half opacity and rotates the
        /// page back into place over 0.6 s, and stays still for a short while after each
        /// navigation.
        /// </summary>
        public OrientationFrame()
        {
            // Set our projection to our custom projection property.
            Projection = _planeprojection;

            // Animate our fade out storyboard and add it.
            Storyboard.SetTargetProperty(_fadeoutanimation, new PropertyPath(UIElement.OpacityProperty));
            // Both fade animations target the frame's own Opacity. The From/To values set in the
            // field initializers are replaced here.
            Storyboard.SetTarget(_fadeoutanimation, this);
            _fadeoutanimation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
            _fadeoutanimation.From = 1.0;
            // Fade-out goes from 1.0 to 0.5 over 0.3 s. Fade-in waits 0.3 s, then goes from 0.5
            // back to 1.0 over 0.3 s, so the whole fade lasts 0.6 s and matches the rotation.
            _fadeoutanimation.To = 0.5;
            _fadeoutstoryboard.Children.Add(_fadeoutanimation);

            Storyboard.SetTargetProperty(_fadeinanimation, new PropertyPath(UIElement.OpacityProperty));
            Storyboard.SetTarget(_fadeinanimation, this);
            _fadeinanimation.BeginTime = TimeSpan.FromSeconds(0.3);
            _fadeinanimation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
            _fadeinanimation.From = 0.5;
            _fadeinanimation.To = 1.0;
            _fadeinstoryboard.Children.Add(_fadeinanimation);

            // Animate our rotate storyboard and add it.
            Storyboard.SetTargetProperty(_rotateanimation, new PropertyPath(PlaneProjection.RotationZProperty));
            // Projection must already be _planeprojection, assigned above; otherwise the rotation
            // would target a different object.
            Storyboard.SetTarget(_rotateanimation, Projection);
            _rotateanimation.Duration = new Duration(TimeSpan.FromSeconds(0.6));
            _rotatestoryboard.Children.Add(_rotateanimation);

            // Need to start and stop the frame timer
            this.Navigated += OrientationFrame_Navigated;

            // Navigated switches page animation off and starts the timer that switches it back on.
            this.OrientationChanged += HandleOrientationChanged;
            
        }

        /// <summary>
        /// Stops any running storyboard, sets the rotation start angle from the old and new
        /// orientation, and then starts all three together.
        /// </summary>
        private void HandleOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // If we have an orientation change while animating, reset the animation back to the beginning.
            _fadeoutstoryboard.Stop();
            _rotatestoryboard.Stop();
            _fadeinstoryboard.Stop();

            // _previousOrientation is updated even while page animation is off. The first change
            // after navigation then still starts from the right orientation.
            if (_isAnimationEnabled && _previousOrientation != e.Orientation)
            {
                if (_isPageOrientationEnabled)
                {
                    if (_previousOrientation == PageOrientation.PortraitUp)
                    {
                        // Every rotation runs from a start angle To 0. The page begins turned as
                        // it was and settles upright in its new orientation. For example,
                        // PortraitUp to LandscapeLeft goes from 90 to 0 in 0.6 s.
                        SetPlaneProjectionPortrait();

                        // Animate our rotate storyboard.
                        if (e.Orientation == PageOrientation.LandscapeLeft)
                        {
                            _rotateanimation.From = 90.0;
                            _rotateanimation.To = 0.0;
                        }
                        else if (e.Orientation == PageOrientation.LandscapeRight)
                        {
                            _rotateanimation.From = -90.0;
                            _rotateanimation.To = 0.0;
                        }
                    }
                    else if (_previousOrientation == PageOrientation.LandscapeLeft)
                    {
                        if (e.Orientation == PageOrientation.PortraitUp)
                        {
                            SetPlaneProjectionLandscape();

                            // Animate our rotate storyboard.
                            _rotateanimation.From = -90.0;
                            _rotateanimation.To = 0.0;
                        }

                        else if (e.Orientation == PageOrientation.LandscapeRight)
                        {
                            SetPlaneProjectionPortrait();

                            // Animate our rotate storyboard.
                            _rotateanimation.From = -180.0;
                            _rotateanimation.To = 0.0;
                        } 
                    }
                    else if (_previousOrientation == PageOrientation.LandscapeRight)
                    {
                        if (e.Orientation == PageOrientation.PortraitUp)
                        {
                            SetPlaneProjectionLandscape();

                            // Animate our rotate storyboard.
                            _rotateanimation.From = 90.0;
                            _rotateanimation.To = 0.0;
                        }

                        else if (e.Orientation == PageOrientation.LandscapeLeft)
                        {
                            SetPlaneProjectionPortrait();

                            // Animate our rotate storyboard.
                            _rotateanimation.From = 180.0;
                            _rotateanimation.To = 0.0;
                        } 
                    }

                    // Animate our fade storyboard.                    
                    _fadeoutstoryboard.Begin();
                    _rotatestoryboard.Begin();
                    _fadeinstoryboard.Begin();
                }
                _previousOrientation = e.Orientation;
            }
        }

        /// <summary>
        /// Centre of rotation is a fraction of the frame's size. 0.75, 0.25 puts it three-quarters
        /// across and a quarter down.
        /// </summary>
        private void SetPlaneProjectionPortrait()
        {
            _planeprojection.CenterOfRotationX = 0.75;
            _planeprojection.CenterOfRotationY = 0.25;
            this.Projection = _planeprojection;
        }

        /// <summary>
        /// Landscape-to-portrait turns rotate around the middle of the frame.
        /// </summary>
        private void SetPlaneProjectionLandscape()
        {
            _planeprojection.CenterOfRotationX = 0.5;
            _planeprojection.CenterOfRotationY = 0.5;
            this.Projection = _planeprojection;
        }

        private void OrientationFrame_Navigated(object sender, EventArgs e)
        {
            _isPageOrientationEnabled = false;
            SetFrameCountTimer();
        }

        private void OrientationFrame_Loaded(object sender, EventArgs e)
        {
        }

        private void OrientationFrame_LayoutUpdated(object sender, EventArgs e)
        {
        }
        #region Frame Count Timer methods

        /// <summary>
        /// The timer is deleted before it is created because CreateFrameCountTimer does nothing
        /// while a timer exists. Each navigation therefore restarts the wait.
        /// </summary>
        public void SetFrameCountTimer()
        {
            _frameCount = 0;
            DeleteFrameCountTimer();
            CreateFrameCountTimer();
        }

        private void CreateFrameCountTimer()
        {
            if (_frameCountTimer == null)
            {
                _frameCountTimer = new DispatcherTimer();
                // 1 ms asks for the earliest tick; the Tick handler runs on the UI thread once the
                // dispatcher reaches it.
                _frameCountTimer.Interval = TimeSpan.FromMilliseconds(1);
                _frameCountTimer.Tick += FrameCountTimerTick;
                _frameCountTimer.Start();
            }
        }

        private void DeleteFrameCountTimer()
        {
            if (_frameCountTimer != null)
            {
                _frameCountTimer.Stop();
                // Unhooking Tick keeps the dropped timer from calling back into this frame.
                _frameCountTimer.Tick -= FrameCountTimerTick;
                _frameCountTimer = null;
            }
            _frameCount = 0;
        }

        private void FrameCountTimerTick(object sender, EventArgs e)
        {
            _frameCount++;
            if (_frameCount == 0)
            {
                _isPageOrientationEnabled = false;
                return;
            }
            // Once it reaches here, the tick deletes the timer and turns page animation back on,
            // so it is off only until that tick.
            DeleteFrameCountTimer();
            _isPageOrientationEnabled = true;
        }

        #endregion
    }
}
