using UnityEngine;

namespace QuameVio.Windowing
{
    /// <summary>
    /// Shows a view model: setting ViewModel redraws the whole view, and each property change the
    /// view model raises redraws that property.
    /// </summary>
    public abstract class BaseView<TViewModel> : MonoBehaviour where TViewModel : class
    {
        private TViewModel m_viewModel;

        public TViewModel ViewModel
        {
            get
            {
                return m_viewModel;
            }

            set
            {
                var oldModel = m_viewModel as BaseViewModel;
                if (oldModel != null)
                {
                    oldModel.PropertyChanged -= RefreshProperty;
                }

                m_viewModel = value;
                var newModel = m_viewModel as BaseViewModel;
                if (newModel != null)
                {
                    newModel.PropertyChanged += RefreshProperty;
                }

                RefreshView();
            }
        }

        protected abstract void RefreshView();

        protected abstract void RefreshProperty(string key);
    }
}
