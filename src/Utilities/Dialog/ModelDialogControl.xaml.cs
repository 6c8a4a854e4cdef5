using Windows.UI.Xaml.Controls;

namespace TelmeTia.Utilities.Dialog
{
    /// <summary>
    /// The modal dialog's view: title, message, input box, up to three buttons and the action sheet's button list.
    /// </summary>
    public sealed partial class ModelDialogControl : UserControl
    {
        public ModelDialogControl()
        {
            this.InitializeComponent();
        }

        // ModelDialog finds the named parts in this grid.
        public Grid GetLayout()
        {
            return LayoutRoot;
        }
    }
}
