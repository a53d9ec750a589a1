using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for EncoderCalculatorView.xaml
    /// </summary>
    public partial class EncoderCalculatorView : Window
    {
        public EncoderCalculatorView()
        {
            InitializeComponent();
        }
    }
}
