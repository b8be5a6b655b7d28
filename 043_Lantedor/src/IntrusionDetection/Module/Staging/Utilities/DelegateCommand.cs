/*
 * Implements ICommand by forwarding Execute and CanExecute to delegates given at construction.
 * CanExecuteChanged subscribers are held through weak references. RaiseCanExecuteChanged notifies
 * them through the weak-handler manager. DelegateCommand adapts parameterless delegates by
 * ignoring the command parameter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Lantedor.IntrusionDetection.Simulator.Common.Services.Mvvm.Commands;

namespace Lantedor.IntrusionDetection.Module.Staging.Utilities
{
    public abstract class DelegateCommandBase : ICommand
    {
        /// <summary>
        /// Holds subscribers as weak references, so subscribing does not by itself keep a handler's
        /// target alive.
        /// </summary>
        private List<WeakReference> m_canExecuteChangedHandlers;

        public event EventHandler CanExecuteChanged
        {
            add { WeakEventHandlerManager.AddWeakReferenceHandler(ref m_canExecuteChangedHandlers, value); }
            remove { WeakEventHandlerManager.RemoveWeakReferenceHandler(m_canExecuteChangedHandlers, value); }
        }

        protected readonly Action<object> ExecuteMethod;
        protected readonly Func<object, bool> CanExecuteMethod;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            // Both delegates are required; the single-argument DelegateCommand constructor
            // supplies an always-true check instead of null.
            if (executeMethod == null || canExecuteMethod == null)
                throw new ArgumentNullException("executeMethod", "Delegate commands cannot be null");

            ExecuteMethod = executeMethod;
            CanExecuteMethod = canExecuteMethod;
        }

        public void RaiseCanExecuteChanged()
        {
            InvokeCanExecuteChanged();
        }

        protected virtual bool CanExecute(object parameter)
        {
            return (CanExecuteMethod == null || CanExecuteMethod(parameter));
        }

        protected virtual void Execute(object parameter)
        {
            ExecuteMethod(parameter);
        }

        protected virtual void InvokeCanExecuteChanged()
        {
            WeakEventHandlerManager.CallWeakReferenceHandlers(this, m_canExecuteChangedHandlers);
        }

        /// <summary>
        /// The explicit interface members route to the protected virtual methods, so subclasses can
        /// change behaviour while callers see only ICommand.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        /// <summary>
        /// With no check delegate, the command can always execute.
        /// </summary>
        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) : base(
            o => { executeMethod(); }, o => canExecuteMethod())
        { }
    }
}
