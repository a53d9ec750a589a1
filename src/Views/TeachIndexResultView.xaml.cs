using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for TeachIndexResultView.xaml
    /// </summary>
    public partial class TeachIndexResultView : Window
    {
        public TeachIndexResultView()
        {
            InitializeComponent();
        }
    }
}
