using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for CalibrationView.xaml
    /// </summary>
    public partial class CalibrationView : Window
    {
        public CalibrationView()
        {
            InitializeComponent();
        }
    }
}
