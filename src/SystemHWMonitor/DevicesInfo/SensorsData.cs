/*
 * Holds one sensor's name and value text for data binding. PropertyChanged is raised only when a
 * setter receives a different string.
 */
using System.ComponentModel;

namespace SystemHWMonitor.DevicesInfo
{
    public class SensorsData : INotifyPropertyChanged
    {
        string _sensorName;
        public string SensorName
        {
            get { return _sensorName; }
            set
            {
                // The string comparison skips the event when the same text is assigned again, so
                // polling with unchanged readings causes no refresh.
                if (_sensorName != value)
                {
                    _sensorName = value;
                    OnPropertyChanged("SensorName");
                }
            }
        }

        string _sensorValue;
        public string SensorValue
        {
            get { return _sensorValue; }
            set
            {
                if (_sensorValue != value)
                {
                    _sensorValue = value;
                    OnPropertyChanged("SensorValue");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local avoids a null call if the last handler unsubscribes
            // between the check and the invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
