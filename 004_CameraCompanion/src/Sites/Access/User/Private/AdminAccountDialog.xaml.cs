using System.Windows;

namespace CameraCompanion.Sites.Access.User.Private
{
    // AdminAccountDialog.xaml 的互動邏輯
    internal partial class AdminAccountDialog : Window
    {
        public AdminAccountDialog()
        {
            // Loads the XAML and assigns the three password box fields, so they are null before
            // this call.
            InitializeComponent();
        }
    }
}
