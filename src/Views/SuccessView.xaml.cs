using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for SuccessView.xaml
    /// </summary>
    public partial class SuccessView : Window
    {
        public SuccessView()
        {
            InitializeComponent();
        }
    }
}
