/*
 * A user control that overlays a window with images taken from a list of web URLs or local paths.
 * Show adds it to the window's named grid and swaps each visible frame's browser for a still
 * picture of it. Adding it raises Loaded, which builds either a grid of square thumbnails or one
 * large image, depending on showFlag. GoBack removes the control and restores the browsers that
 * Show hid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;
using Windows.Storage;
using System.Collections.ObjectModel;
using TelmeTia.Platform;
using TelmeTia.Engineer;
using TelmeTia.Engineer.WindowControl;
namespace TelmeTia.Utilities.Dialog
{
    public sealed partial class ImageBrowser : UserControl
    {
        #region Static
        #endregion
        #region Field
        /// <summary>
        /// Bound as the gridview's ItemsSource, so each image added here appears in the grid.
        /// </summary>
        public ObservableCollection<Image> ImageList;
        private IEnumerable<string> imageUrlSet;
        private int index;
        private string showFlag;
        private FrameControl frameControl;
        private EWindow window;
        private Grid gridContainer;
        #endregion
        #region Constructor
        public ImageBrowser(FrameControl control, string[] imageUrls, int index, string showFlag)
        {
            this.InitializeComponent();
            frameControl = control;
            window = control.window;
            // The container is the element in the window root named after the window's wndName;
            // Show adds this control to it.
            gridContainer = control.window.windowRootControl.FindName(window.openParams.wndName) as Grid;
            imageUrlSet = imageUrls;
            this.index = index;
            this.showFlag = showFlag;
            ImageList = new ObservableCollection<Image>();
            gridview.ItemsSource = ImageList;
            // Images are built only after load, because their sizes come from the gridview's
            // layout.
            Loaded += ImageBrowser_Loaded;
        }
        #endregion

        #region Method
        private async void ImageBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            // The sizes read next are the ActualHeight and ActualWidth the gridview reports after
            // this call.
            this.gridview.Measure(new Size(Double.MaxValue, Double.MaxValue));
            var height = this.gridview.ActualHeight;
            var width = this.gridview.ActualWidth;
            // A showFlag of "0" builds thumbnails of every URL; any other value shows only the
            // image at index.
            if (this.showFlag == "0")
            {
                // Three squares fit across the shorter side after 80 units are taken off, e.g. 680
                // by 1000 gives (680 - 80) / 3 = 200.
                double size = (Math.Min(height, width) - 80)/3;
                foreach (var imageUrl in this.imageUrlSet)
                {
                    // Null or empty entries are skipped, so ImageList can hold fewer items than
                    // there are URLs.
                    if (string.IsNullOrEmpty(imageUrl))
                        continue;
                    // Images are awaited one at a time, so the grid keeps the list's order.
                    var image = await GetImage(imageUrl, size, size);
                    this.ImageList.Add(image);
                }
            }
            else
            {
                // An index at or past the end falls back to the first image.
                if (index >= this.imageUrlSet.Count())
                    index = 0;
                var image = await GetImage(this.imageUrlSet.ElementAt(index), width-20, height-20);
                // Only the source is kept; the Image built by GetImage is not added to the tree.
                this.image.Source = image.Source;
            }
        }

        private async Task<Image> GetImage(string imageUrl, double imgWidth, double imgHeight)
        {
            var image = new Image();
            image.Width = imgWidth;
            image.Height = imgHeight;
            // The test ignores case and matches any prefix, so "https" and "ftps" addresses take
            // this branch too.
            if (imageUrl.StartsWith("http",StringComparison.OrdinalIgnoreCase) || imageUrl.StartsWith("ftp",StringComparison.OrdinalIgnoreCase))
            {
                var bitImage = new BitmapImage(new Uri(imageUrl));
                image.Source = bitImage;
            }
            else
            {
                // Any other string is taken as a local path and resolved against the frame before
                // it is opened.
                // A missing or unreadable file leaves the image blank, as a web image that fails
                // to load does.
                var path = FileSystem.GetActualPath(this.frameControl, imageUrl);
                try
                {
                    var file = await StorageFile.GetFileFromPathAsync(path);
                    var stream = await file.OpenReadAsync();
                    var bitImage = new BitmapImage();
                    bitImage.SetSource(stream);
                    image.Source = bitImage;
                }
                catch (Exception) { }
            }
            return image;
        }

        public void Show()
        {
            this.gridContainer.Children.Add(this);
            var frames = this.window.GetAllFrameControls();
            foreach (var frame in frames)
            {
                if (frame.Visibility == Visibility.Visible)
                {
                    // The browser is collapsed and a WebViewBrush picture of it, drawn into a
                    // rectangle, stands in its place.
                    var brush = new WebViewBrush();
                    brush.SetSource(frame.Browser); 
                    brush.Redraw();
                    var rect = new Rectangle();
                    // GoBack finds the rectangle again by this name.
                    rect.Name = "rect_" + frame.Name;
                    rect.Fill = brush;
                    frame._LayoutRoot.Children.Add(rect);
                    frame.Browser.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void GoBack(object sender, RoutedEventArgs e)
        {
            this.gridContainer.Children.Remove(this);
            var frames = this.window.GetAllFrameControls();
            foreach (var frame in frames)
            {
                // Only frames that got a rectangle in Show have their browser made visible again.
                Rectangle rect = frame._LayoutRoot.FindName("rect_"+frame.Name) as Rectangle;
                if (rect != null)
                {
                    frame._LayoutRoot.Children.Remove(rect);
                    frame.Browser.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion
    }

}
