using PAS_901.ViewModels;
using System.Windows;

namespace PAS_901.Views
{
    /// <summary>
    /// Interaction logic for PositionDataView.xaml
    /// </summary>
    public partial class PositionDataView : Window
    {
        public PositionDataView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Shows the view model's count series in the chart, which cannot bind it.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is PositionDataViewModel positionDataViewModel)
            {
                CountChart.Series.Clear();
                CountChart.Series.Add(positionDataViewModel.DataSeries);
            }
        }
    }
}
