using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for DiagnosticView.xaml
    /// </summary>
    public partial class DiagnosticView : Window
    {
        public DiagnosticView()
        {
            InitializeComponent();
        }
    }
}
