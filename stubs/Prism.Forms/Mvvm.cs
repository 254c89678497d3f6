// Stand-in for Prism.Forms' Prism.Mvvm: BindableBase and the ViewModelLocator that pairs
// Dalmedor.Views.XPage with Dalmedor.ViewModels.XPageViewModel.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: OnAutowireViewModelChanged);

        /// <summary>
        /// Set by the application: makes the view model of the given type for a page.
        /// </summary>
        public static Func<Page, Type, object> ViewModelFactory { get; set; }

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(newValue is bool wire) || !wire || !(bindable is Page page) || ViewModelFactory == null)
            {
                return;
            }

            var viewType = page.GetType();
            // Always appends "ViewModel", so a view whose name ends in View maps to
            // ...ViewViewModel here, whereas Prism appends only "Model" in that case.
            var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType != null)
            {
                page.BindingContext = ViewModelFactory(page, viewModelType);
            }
        }
    }
}
