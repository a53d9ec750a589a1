using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for CommutationSettingsView.xaml
    /// </summary>
    public partial class CommutationSettingsView : Window
    {
        public CommutationSettingsView()
        {
            InitializeComponent();
        }
    }
}
