// What the XAML compiler generates for PopOversControl.xaml, written by hand (XAML isn't compiled here): the named parts and
// InitializeComponent, which loads the view through Application.LoadComponent.
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace TelmeTia.Engineer.WindowControl
{
    partial class PopOversControl
    {
        internal Grid LayoutRoot;
        internal Grid PopOvers;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///Engineer/WindowControl/PopOversControl.xaml"));
        }
    }
}
