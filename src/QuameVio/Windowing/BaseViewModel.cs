using System;

namespace QuameVio.Windowing
{
    /// <summary>Data behind a view; it tells its view when one of its properties changes.</summary>
    public class BaseViewModel
    {
        public event Action<string> PropertyChanged;

        protected void RaisePropertyChanged(string key)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(key);
            }
        }
    }
}
