namespace PAS_901.CustomControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CprRpmFrequencyCalculator.xaml
    /// </summary>
    public partial class CprRpmFrequencyCalculator : UserControl
    {
        public CprRpmFrequencyCalculator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Moves focus to the next navigation element if the return key is pressed. 
        /// This prevents the focus staying trapped within a textbox and thus not 
        /// setting the bound property value until the textbox loses focus.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Null when the source is not a UIElement.
            UIElement keyEventSource = e.OriginalSource as UIElement;

            if (e.Key == Key.Return)
            {
                // Handling the tunnelling preview also leaves the paired bubbling KeyUp handled,
                // so ordinary KeyUp handlers below do not see Return.
                e.Handled = true;
                // Leaving the text box lets a binding that updates on focus loss push its value to
                // the source.
                keyEventSource.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Sets the bound value of the source property if the return key is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox txtBox = (TextBox)sender;
                DependencyProperty prop = TextBox.TextProperty;

                // Null when the Text property is not data bound; then nothing is pushed.
                BindingExpression binding = BindingOperations.GetBindingExpression(txtBox, prop);

                if (binding != null)
                {
                    // Pushes the typed text to the source now, without waiting for focus to leave.
                    binding.UpdateSource();
                    txtBox.KeyUp -= TextBox_KeyUp;
                }

                // Add handler 
                txtBox.KeyUp += TextBox_KeyUp;
            }
        }
    }
}
