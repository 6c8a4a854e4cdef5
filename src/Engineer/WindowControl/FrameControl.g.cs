// What the XAML compiler generates for FrameControl.xaml, written by hand (XAML isn't compiled here): the named parts and
// InitializeComponent, which loads the view through Application.LoadComponent.
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace TelmeTia.Engineer.WindowControl
{
    partial class FrameControl
    {
        internal Grid LayoutRoot;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///Engineer/WindowControl/FrameControl.xaml"));
        }
    }
}
