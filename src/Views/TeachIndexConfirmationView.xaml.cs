using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for TeachIndexConfirmationView.xaml
    /// </summary>
    public partial class TeachIndexConfirmationView : Window
    {
        public TeachIndexConfirmationView()
        {
            InitializeComponent();
        }
    }
}
