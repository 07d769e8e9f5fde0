/*
 * Binds a named method of a type by reflection and calls it on instances of exactly that type,
 * together with an optional companion method that returns bool and decides whether the call is
 * allowed. Create looks up both methods once, notes whether each takes one parameter, and rejects
 * methods with more than one parameter or a companion that does not return bool. Execute and
 * CanExecute check the target first, then invoke the cached methods, rewrapping failures as
 * InvalidOperationException that carries the method and type names.
 */
namespace App
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Reflection;
    using zalnomex.DbTransfer.UserInterface.Mvvm;
    
    internal sealed class MemberInvoker
    {
        /// <summary>
        /// Passes parameter only when the bound method declares one, and ignores it otherwise.
        /// ValidateTarget sits outside the try, so its null or type-mismatch exceptions propagate
        /// unwrapped.
        /// </summary>
        public void Execute(object target, object parameter)
        {
            this.ValidateTarget(target);
            try
            {
                if (this.executeHasParameter)
                {
                    this.executeMethod.Invoke(target, new object[] { parameter });
                }
                else
                {
                    this.executeMethod.Invoke(target, null);
                }
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps the method's own exception in TargetInvocationException.
                // Unwrapping it makes the message and the inner exception describe the real
                // failure.
                throw new InvalidOperationException(string.Format(StringResources.ReadString(12134), ex.InnerException.Message, this.methodName, this.targetType.Name), ex.InnerException);
            }
            catch (Exception ex)
            {
                // Other failures are wrapped with their own message, for example an argument that
                // Invoke cannot pass to the method's parameter type.
                throw new InvalidOperationException(string.Format(StringResources.ReadString(12134), ex.Message, this.methodName, this.targetType.Name), ex);
            }
        }

        public bool CanExecute(object target, object parameter)
        {
            // With no companion method the call is always allowed and the target is not checked,
            // so a null target returns true here.
            if (this.canExecuteMethod == null)
            {
                return true;
            }
            this.ValidateTarget(target);
            try
            {
                if (this.canExecuteHasParameter)
                {
                    // Create accepted this companion only if it returns bool, so the cast unboxes
                    // its result.
                    return (bool)this.canExecuteMethod.Invoke(target, new object[] { parameter });
                }
                return (bool)this.canExecuteMethod.Invoke(target, null);
            }
            catch (TargetInvocationException ex)
            {
                throw new InvalidOperationException(string.Format(StringResources.ReadString(12257), this.methodName, this.targetType.Name), ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(StringResources.ReadString(12257), this.methodName, this.targetType.Name), ex);
            }
        }

        /// <summary>
        /// Requires an exact type match, so an instance of a derived type is rejected just like an
        /// unrelated one.
        /// </summary>
        private void ValidateTarget(object target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(string.Concat(StringResources.ReadString(12455), this.methodName, StringResources.ReadString(12508), this.targetType.Name, StringResources.ReadString(12527)));
            }
            if (target.GetType() != this.targetType)
            {
                throw new InvalidOperationException(string.Concat(StringResources.ReadString(12455), this.methodName, StringResources.ReadString(12508), this.targetType.Name, StringResources.ReadString(12584), target.GetType().Name));
            }
        }

        /// <summary>
        /// Resolves everything up front, so later calls only invoke cached MethodInfo objects.
        /// Type.GetMethod(string) sees public methods only and throws AmbiguousMatchException when
        /// overloads share the name.
        /// </summary>
        public static MemberInvoker Create(Type type, string methodName)
        {
            MemberInvoker invoker = new MemberInvoker();
            invoker.targetType = type;
            invoker.methodName = methodName;
            MethodInfo executeMethod = type.GetMethod(methodName);
            if (executeMethod == null)
            {
                throw new InvalidOperationException(string.Concat(StringResources.ReadString(12679), methodName, StringResources.ReadString(12710), type.Name));
            }
            // Zero or one parameter is accepted. For example, Save() leaves executeHasParameter
            // false, Save(object) sets it true, and Save(a, b) fails here.
            int executeParameterCount = executeMethod.GetParameters().Length;
            if (executeParameterCount > 1)
            {
                throw new InvalidOperationException(string.Concat(StringResources.ReadString(12767), type.Name, StringResources.ReadString(6310), executeMethod.Name, StringResources.ReadString(12790)));
            }
            invoker.executeMethod = executeMethod;
            invoker.executeHasParameter = executeParameterCount == 1;
            // The companion is found by joining a resource-read prefix to methodName. It is
            // optional: if it is absent, canExecuteMethod stays null and CanExecute returns true.
            MethodInfo canExecuteMethod = type.GetMethod((StringResources.ReadString(12922) + methodName));
            if (canExecuteMethod != null)
            {
                if (canExecuteMethod.ReturnType != typeof(bool))
                {
                    throw new InvalidOperationException(string.Concat(StringResources.ReadString(12767), type.Name, StringResources.ReadString(6310), executeMethod.Name, StringResources.ReadString(12929)));
                }
                int canExecuteParameterCount = canExecuteMethod.GetParameters().Length;
                if (canExecuteParameterCount > 1)
                {
                    throw new InvalidOperationException(string.Concat(StringResources.ReadString(12767), type.Name, StringResources.ReadString(6310), executeMethod.Name, StringResources.ReadString(13129)));
                }
                invoker.canExecuteMethod = canExecuteMethod;
                invoker.canExecuteHasParameter = canExecuteParameterCount == 1;
            }
            return invoker;
        }

        private Type targetType;
        private string methodName;
        private MethodInfo executeMethod;
        private MethodInfo canExecuteMethod;
        private bool executeHasParameter;
        private bool canExecuteHasParameter;
    }
}
