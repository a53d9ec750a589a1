/*
 * Turns the analyze view model's pulse count into an encoder angle and a rolling chart series, for
 * a position display that toggles between a dial and a graph. The constructor subscribes to
 * CountChanged, and each change re-notifies the count, angle and text bindings and appends a
 * point. Dispose removes that subscription. Angle, degrees per count and text are computed on each
 * read from the connected device's cycles per revolution. DataSeries is both the series that gets
 * appended to and the one placed in LineSeriesCollection for binding.
 */
using PAS_901.Models;
using PAS_901.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows;
using PAS_901.Services;
using PAS_901.Stores;
using PAS_901.Views;
using Point = System.Drawing.Point;

namespace PAS_901.ViewModels
{
    public class PositionDataViewModel : BaseViewModel
    {
        // Members
        readonly AnalyzeViewModel _analyzeViewModel;
        private string _switchDisplayButtonText;
        private bool _isChart;
        private bool _isGauge;
        Series _dataSeries;
        private DeviceModel ConnectedDevice => _analyzeViewModel.ConnectedDevice;

        // Properties
        public uint? EncoderResolution => ConnectedDevice?.Configuration?.CyclesPerRevolution ?? 0;
        public int EncoderCount => _analyzeViewModel?.PulseCount ?? 0;
        /// <summary>
        /// With 1000 cycles per revolution, each count is 0.36 degrees.
        /// </summary>
        public double EncoderDegreePerCount => EncoderResolution > 0 ? 360.0 / (double)EncoderResolution : 0;
        public double EncoderAngle => CalculateAngle(EncoderCount, EncoderDegreePerCount);
        public string AngleText => ConvertAngleToString(EncoderAngle);

        public string SwitchDisplayButtonText
        {
            get => _switchDisplayButtonText;
            set
            {
                if (value != _switchDisplayButtonText)
                {
                    _switchDisplayButtonText = value;
                    OnPropertyChanged(nameof(SwitchDisplayButtonText));
                }
            }
        }

        public bool IsChart
        {
            get => _isChart;
            set
            {
                if (value != _isChart)
                {
                    _isChart = value;
                    OnPropertyChanged(nameof(IsChart));
                }
            }
        }

        public bool IsGauge
        {
            get => _isGauge;
            set
            {
                if (value != _isGauge)
                {
                    _isGauge = value;
                    OnPropertyChanged(nameof(IsGauge));
                }
            }
        }

        public Series DataSeries
        {
            get => _dataSeries;
            // Each assignment appends the series to LineSeriesCollection without removing an
            // earlier one.
            set
            {
                _dataSeries = value;
                LineSeriesCollection.Add(_dataSeries);
            }
        }

        public List<Point> DataPoints { get; set; }
        public ObservableCollection<Series> LineSeriesCollection { get; private set; }

        public RelayCommand SwitchDisplayCommand => new RelayCommand(execute => SwitchDisplay());
        public RelayCommand ClearGraphCommand => new RelayCommand(execute => ClearGraph());

        public event Action<DeviceStore> DeviceChanged;
        public event Action PositionDataWindowClosing;

        // Constructor
        public PositionDataViewModel(AnalyzeViewModel analyzeViewModel)
        {
            _analyzeViewModel = analyzeViewModel;
            IsGauge = true;

            // The collection must exist before DataSeries is assigned, since the setter adds to
            // it.
            LineSeriesCollection = new ObservableCollection<Series>();
            DataSeries = new Series();
            DataPoints = new List<Point>();
            // Seeds the series with the current count so the graph starts from a point.
            DataSeries.Points.AddY(EncoderCount);
            _analyzeViewModel.CountChanged += OnCountChanged;
        }

        // Event Handling
        private void OnCountChanged()
        {
            OnPropertyChanged(nameof(EncoderCount));
            OnPropertyChanged(nameof(EncoderAngle));
            OnPropertyChanged(nameof(AngleText));
            AddDataSeriesPoint();
        }

        // Methods
        private string ConvertAngleToString(double angle) => angle.ToString("0.000") + "°";

        private void AddDataSeriesPoint()
        {
            if (Application.Current != null)
            {
                // Count changes can arrive off the UI thread, so the call re-queues itself on the
                // dispatcher and returns. When no WPF application exists, the point is dropped.
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(AddDataSeriesPoint));
                    return;
                }

                DataSeries.Points.AddY(EncoderCount);
                // Keeps a rolling window of at most 200 points by dropping the oldest after each
                // add.
                if (DataSeries.Points.Count > 200)
                {
                    DataSeries.Points.RemoveAt(0);
                }
            }
        }

        private double CalculateAngle(int count, double degrees)
        {
            // With count -10 and 0.36 degrees the product is -3.6. Because % keeps the sign in C#,
            // 360 is added to give 356.4. A count of 1500 gives 540, which is reduced to 180.
            double angle = count * degrees;
            angle %= 360;

            if (angle < 0)
            {
                angle += 360;
            }

            return angle;
        }

        private void BuildChart()
        {
            // Clears the collection and re-adds the same series, so the chart holds one styled
            // series.
            LineSeriesCollection.Clear();

            DataSeries.ChartType = SeriesChartType.Line;
            DataSeries.BorderDashStyle = ChartDashStyle.Solid;
            DataSeries.MarkerStyle = MarkerStyle.None;
            DataSeries.MarkerSize = 8;
            DataSeries.BorderWidth = 2;
            DataSeries.Color = Color.Blue;
            DataSeries.Name = "Counts";

            for (int i = 0; i < DataPoints.Count; i++)
            {
                DataSeries.Points.AddXY(DataPoints);
            }

            LineSeriesCollection.Add(DataSeries);
        }

        private void SwitchDisplay()
        {
            // IsGauge is set from the already toggled flag, so exactly one of the two views is
            // true.
            IsChart = !_isChart;
            IsGauge = !_isChart;

            if (_isChart)
            {
                SwitchDisplayButtonText = "Change To Dial";
                BuildChart();
            }
            else
            {
                SwitchDisplayButtonText = "Change To Graph";
            }
        }

        private void ClearGraph()
        {
            // Acts only in graph mode: the series is emptied and reseeded with the current count,
            // so the line restarts at the present position.
            if (_isChart)
            {
                DataSeries.Points.Clear();
                DataSeries.Points.AddY(EncoderCount);
            }
        }

        public override void Dispose()
        {
            // ClearGraph empties the series only if the graph is showing. The unsubscribe that
            // follows stops the analyze view model from calling into this instance.
            ClearGraph();
            _analyzeViewModel.CountChanged -= OnCountChanged;
        }
    }
}
