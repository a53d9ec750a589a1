/*
 * Holds the selected waveform. Unlike the other stores it raises no event, so code that depends on
 * it must read SelectedWaveform itself.
 */
using PAS_901.Models;

namespace PAS_901.Stores
{
    public class WaveformStore
    {
        private WaveformModel _selectedWaveform;

        public WaveformModel SelectedWaveform
        {
            get => _selectedWaveform;
            set
            {
                if (value != _selectedWaveform)
                {
                    _selectedWaveform = value;
                }
            }
        }
    }
}
