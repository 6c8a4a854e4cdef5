// What the XAML compiler generates for ImageBrowser.xaml, written by hand (XAML isn't compiled here): the named parts
// and InitializeComponent, which loads the view through Application.LoadComponent.
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace TelmeTia.Utilities.Dialog
{
    partial class ImageBrowser
    {
        internal Button backButton;
        internal GridView gridview;
        internal Image image;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///Utilities/Dialog/ImageBrowser.xaml"));
        }
    }
}
