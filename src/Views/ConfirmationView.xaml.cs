using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for ConfirmationView.xaml
    /// </summary>
    public partial class ConfirmationView : Window
    {
        public ConfirmationView()
        {
            InitializeComponent();
        }
    }
}
