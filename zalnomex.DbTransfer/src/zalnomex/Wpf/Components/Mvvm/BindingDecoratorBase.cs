namespace zalnomex.Wpf.Components.Mvvm
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Markup extension that builds a Binding to the DataContext from the
    /// properties a subclass sets, and returns that binding's value.
    /// </summary>
    public abstract class BindingDecoratorBase : MarkupExtension
    {
        private readonly Binding _binding = new Binding();

        public IValueConverter Converter
        {
            get { return _binding.Converter; }
            set { _binding.Converter = value; }
        }

        public object ConverterParameter
        {
            get { return _binding.ConverterParameter; }
            set { _binding.ConverterParameter = value; }
        }

        public BindingMode Mode
        {
            get { return _binding.Mode; }
            set { _binding.Mode = value; }
        }

        /// <summary>
        /// True inside a designer.
        /// </summary>
        public bool DesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }

        public override object ProvideValue(IServiceProvider provider)
        {
            return _binding.ProvideValue(provider);
        }
    }
}
