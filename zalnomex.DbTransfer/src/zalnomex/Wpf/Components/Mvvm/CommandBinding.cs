using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using App;

namespace zalnomex.Wpf.Components.Mvvm {
  /// <summary>Binding that provides an <see cref="ICommand"/> for a named command of the bound object.</summary>
  [MarkupExtensionReturnType(typeof(ICommand))]
  public class CommandBinding
    : BindingDecoratorBase {

    /// <summary>Initializes a new instance of the <see cref="CommandBinding"/> class.</summary>
    /// <param name="commandName">The name of the command to bind to.</param>
    public CommandBinding(string commandName)
      : base() {
      this.Converter = CommandConverter.Current;
      // The command name reaches Convert as the converter parameter.
      this.ConverterParameter = commandName;
      // OneWay because ConvertBack always throws.
      this.Mode = BindingMode.OneWay;
    }

    /// <summary>When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.</summary>
    /// <returns>The object value to set on the property where the extension is applied.</returns>
    /// <param name="provider">Object that can provide services for the markup extension.</param>
    public override object ProvideValue(IServiceProvider provider) {
      try {
        // When DesignMode is set, no binding is built and the target gets null.
        if (DesignMode) {
          return null;
        }
        return base.ProvideValue(provider);
      }
      catch (Exception unhandled) {
        ExceptionLogger.Handle(unhandled, this, provider);
        // Rethrows after logging, keeping the original stack trace.
        throw;
      }
    }
  }
}
namespace zalnomex.Wpf.Components.Mvvm {
  /// <summary>Converts a bound object and a command name into an <see cref="ICommand"/>.</summary>
  public class CommandConverter
    : IValueConverter {
    /// <summary>
    /// One shared instance, so all bindings use one registry.
    /// </summary>
    private static readonly CommandConverter current = new CommandConverter();
    private readonly Dictionary<string, MemberInvoker> commandRegistry = new Dictionary<string, MemberInvoker>();

    private CommandConverter() {
    }
    /// <summary>
    /// <para>Gets the singleton instance of the <see cref="CommandConverter"/> class.</para>
    /// </summary>
    /// <returns>One instance per AppDomain.</returns>
    public static CommandConverter Current {
      get {
        try {
          return current;
        }
        catch (Exception unhandled) {
          ExceptionLogger.HandleStatic(unhandled);
          throw;
        }
      }
    }
    /// <summary>
    /// <para>Converts one property value to another.</para>
    /// </summary>
    /// <returns>A <see cref="ICommand"/></returns>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">The <see cref="Type"/> to convert to.</param>
    /// <param name="parameter">The name of the command.</param>
    /// <param name="culture">Culture data. *Not used in conversion.*</param>
    /// <exception cref="T:System.ArgumentException">
    /// <para><paramref name="parameter"/> is not a command name.</para>
    /// </exception>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      // Declared before the try so the logger gets the name even when the check fails.
      string name = default;
      try {
        name = parameter as string;
        // A null, empty or non-string parameter is rejected.
        if (string.IsNullOrEmpty(name)) {
          throw new ArgumentException(Resources.Exception_NoSource, "parameter");
        }
        return ResolveCommand(value, name);
      }
      catch (Exception unhandled) {
        ExceptionLogger.Handle(unhandled, this, value, targetType, parameter, culture, name);
        throw;
      }
    }
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <exception cref="T:System.NotSupportedException">
    /// <para>This operation will always throw this <see cref="System.Exception"/>.</para>
    /// </exception>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      try {
        throw new NotSupportedException();
      }
      catch (Exception unhandled) {
        ExceptionLogger.Handle(unhandled, this, value, targetType, parameter, culture);
        throw;
      }
    }
    private BoundCommand ResolveCommand(object target, string commandName) {
      // Declared before the try so the logger receives whatever was resolved before a failure.
      Type targetType = default;
      string key = default;
      MemberInvoker invoker = default;
      try {
        if (target == null) {
          // A null bound object gives a null command instead of an error.
          return null;
        }
        targetType = target.GetType();
        // Key is the type's full name, a dot, then the command name, e.g. "Shop.CartViewModel" and
        // "Save" give "Shop.CartViewModel.Save", so every instance of a type shares one invoker.
        key = String.Concat(targetType.FullName, ".", commandName);
        if (!commandRegistry.TryGetValue(key, out invoker)) {
          // If Create throws, nothing is added, so the next conversion tries again.
          invoker = MemberInvoker.Create(targetType, commandName);
          commandRegistry.Add(key, invoker);
        }
        // A new command is built on every conversion; only the invoker is cached.
        return new BoundCommand(target, invoker);
      }
      catch (Exception unhandled) {
        ExceptionLogger.Handle(unhandled, this, target, commandName, targetType, key, invoker);
        throw;
      }
    }
  }
}
namespace App {
  internal sealed class BoundCommand : ICommand {
    private readonly object target;
    private readonly MemberInvoker invoker;
    private readonly Dispatcher commandDispatcher;
    /// <param name="target"></param>
    /// <param name="invoker"></param>
    public BoundCommand(object target, MemberInvoker invoker) {
      this.target = target;
      this.invoker = invoker;
      Dispatcher dispatcher;
      // Without a WPF Application object, the dispatcher of the constructing thread is used.
      if (Application.Current == null) {
        dispatcher = Dispatcher.CurrentDispatcher;
      }
      else {
        dispatcher = Application.Current.Dispatcher;
      }
      commandDispatcher = dispatcher;
    }
    /// <param name="parameter"></param>
    public void Execute(object parameter) {
      try {
        invoker.Execute(target, parameter);
      }
      catch (Exception unhandled) {
        ExceptionLogger.Handle(unhandled, this, parameter);
        throw;
      }
    }
    /// <param name="parameter"></param>
    public bool CanExecute(object parameter) {
      try {
        return invoker.CanExecute(target, parameter);
      }
      catch (Exception unhandled) {
        ExceptionLogger.Handle(unhandled, this, parameter);
        throw;
      }
    }
    /// <summary>
    /// Subscribers are forwarded to CommandManager.RequerySuggested, so CanExecute is re-queried
    /// whenever WPF suggests it rather than when this command changes.
    /// </summary>
    public event EventHandler CanExecuteChanged {
      add {
        try {
          CommandManager.RequerySuggested += value;
        }
        catch (Exception unhandled) {
          ExceptionLogger.Handle(unhandled, this, value);
          throw;
        }
      }
      remove {
        try {
          CommandManager.RequerySuggested -= value;
        }
        catch (Exception unhandled) {
          ExceptionLogger.Handle(unhandled, this, value);
          throw;
        }
      }
    }
  }
}
