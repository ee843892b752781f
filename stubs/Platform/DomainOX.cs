// Stand-in for the platform's OX domain model: observable values that raise PropertyChanged when they change.
using System.ComponentModel;

namespace TradeStation.Domain.OX.Managed
{
    /// <summary>Base of the domain objects: raises PropertyChanged.</summary>
    public class Model : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>A value that may be empty; setting it raises PropertyChanged ("Value").</summary>
    public class ManagedValue<T> : Model
    {
        private T _value;
        private bool _hasValue;

        public ManagedValue()
        {
        }

        public ManagedValue(T value)
        {
            _value = value;
            _hasValue = true;
        }

        public bool HasValue
        {
            get { return _hasValue; }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                _hasValue = true;
                OnPropertyChanged("Value");
            }
        }

        public override string ToString()
        {
            return _hasValue && _value != null ? _value.ToString() : "";
        }
    }
}
