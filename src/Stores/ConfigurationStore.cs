/*
 * Holds the current configuration and raises ConfigurationChanged with the new value only when the
 * assigned object differs from the held one, including a change to null.
 */
using PAS_901.Models;
using System;

namespace PAS_901.Stores
{
    public class ConfigurationStore
    {
        private ConfigurationModel _currentConfiguration;

        public ConfigurationModel CurrentConfiguration
        {
            get => _currentConfiguration;
            set
            {
                if (value != _currentConfiguration)
                {
                    _currentConfiguration = value;
                    ConfigurationChanged?.Invoke(value);
                }
            }
        }

        public event Action<ConfigurationModel> ConfigurationChanged;
    }
}
