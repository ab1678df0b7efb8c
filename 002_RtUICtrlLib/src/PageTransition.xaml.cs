/*
 * Hosts one page at a time in pageHost and animates each newly shown page in over 300 ms. ShowPage
 * swaps the content before playing the animation, so the page that moves is the new one.
 * UnloadPage clears the host with no animation. The motion is picked from the text of the
 * TransitionType value: a Slide, Grow, Flip or Spin prefix picks it, and the value Fade or an
 * AndFade suffix adds a fade-in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RtUICtrlLib
{
    /// <summary>
    /// Shows one page at a time and plays the TransitionType animation when a page is shown.
    /// </summary>
    public partial class PageTransition : UserControl
    {
        /// <summary>
        /// Every animation uses this one duration, so motion and fade finish together.
        /// </summary>
        private static readonly Duration TransitionDuration = new Duration(TimeSpan.FromMilliseconds(300));

        public PageTransition()
        {
            InitializeComponent();
        }

        public PageTransitionType TransitionType { get; set; } = PageTransitionType.SlideAndFade;

        public void ShowPage(UserControl newPage)
        {
            pageHost.Content = newPage;
            PlayTransition();
        }

        public void UnloadPage()
        {
            pageHost.Content = null;
        }

        private void PlayTransition()
        {
            // A new transform group replaces the old one on each call, so each transition starts
            // from identity transforms.
            TranslateTransform slide = new TranslateTransform();
            ScaleTransform scale = new ScaleTransform();
            RotateTransform spin = new RotateTransform();
            TransformGroup group = new TransformGroup();
            group.Children.Add(scale);
            group.Children.Add(spin);
            group.Children.Add(slide);
            pageHost.RenderTransform = group;

            string name = TransitionType.ToString();
            // A slide starts one control width to the right and moves to 0, e.g. from x = 800 to 0
            // on an 800-wide control.
            if (name.StartsWith("Slide"))
                slide.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(ActualWidth, 0, TransitionDuration));
            else if (name.StartsWith("Grow"))
            {
                // Grow scales both axes from zero to full size; a Flip instead scales X from -1,
                // so a mirrored page unfolds.
                scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(0, 1, TransitionDuration));
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(0, 1, TransitionDuration));
            }
            else if (name.StartsWith("Flip"))
                scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(-1, 1, TransitionDuration));
            else if (name.StartsWith("Spin"))
                spin.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(360, 0, TransitionDuration));

            // A value that matches no prefix and is not Fade gets no animation at all.
            if (TransitionType == PageTransitionType.Fade || name.EndsWith("AndFade"))
                pageHost.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TransitionDuration));
        }
    }
}
