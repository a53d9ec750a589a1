using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for ProgramErrorView.xaml
    /// </summary>
    public partial class ProgramErrorView : Window
    {
        public ProgramErrorView()
        {
            InitializeComponent();
        }
    }
}
