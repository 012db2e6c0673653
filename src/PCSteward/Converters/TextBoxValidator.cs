/*
 * Holds two nullable integers for binding and raises PropertyChanged when either one changes.
 * Through the IDataErrorInfo indexer it reports a range message for the second property only.
 */
using System;


using System.ComponentModel;

namespace PCSteward.Converters
{
    public class TextBoxValidator : INotifyPropertyChanged, IDataErrorInfo
    {
        private int? _integerProperty;
        public Int32? IntegerProperty
        {
            get { return _integerProperty; }
            set
            {
                // object.Equals treats two nulls as equal, so setting the same value again, null
                // included, raises no PropertyChanged.
                if (object.Equals(value, _integerProperty))
                    return;

                _integerProperty = value;
                OnPropertyChanged("IntegerProperty");
            }
        }

       
        private int? _int_10_32768_Property;
        public Int32? Int_10_32768_Property
        {
            get { return _int_10_32768_Property; }
            set
            {
                if (object.Equals( value, _int_10_32768_Property))
                    return;

                _int_10_32768_Property = value;
                OnPropertyChanged("Int_10_32768_Property");
            }
        }
      

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The delegate is copied into a local first, so a handler removed on another thread
        /// between the null test and the call cannot make the call fail.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifyPropertyChanged Members




        private string error;
        public string Error
        {
            get { return error; }
            private set { error = value; }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName.Equals("Int_10_32768_Property"))
                {
                    // Both bounds are inclusive: 10 and 32768 pass and 9 fails. A null value
                    // passes too, because lifted comparisons with null are false.
                    if (Int_10_32768_Property < 10 || Int_10_32768_Property > 32768)
                    {
                        return "between 10-32768!";
                    }
                }
                return null;
            }
        }




    }
}
