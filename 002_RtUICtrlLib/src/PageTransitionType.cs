/*
 * Names nine page transition kinds; every kind other than Fade also appears paired with a fade.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RtUICtrlLib
 {
  public enum PageTransitionType
  {
   Fade,
   Slide,
   SlideAndFade,
   Grow,
   GrowAndFade,
   Flip,
   FlipAndFade,
   Spin,
   SpinAndFade
  }

 }
