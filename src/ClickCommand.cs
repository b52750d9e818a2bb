/*
 * Wraps an action and an optional predicate as a WPF command. CanExecute consults the predicate
 * and Execute runs the action. Both log any exception through AddInTrace instead of letting it
 * reach the caller.
 */
using Telbeno.Lmo.Logger;
using System;
using System.Windows.Input;

namespace Telbeno.Lmo.Gadgets
{
    public class ClickCommand : ICommand
    {
        private readonly Action<object> m_Execute;
        private readonly Predicate<object> _canExecute;

        public ClickCommand(Action<object> execute)
            : this(execute, null)
        {

        }
        /// <summary>
        /// A null action raises ArgumentNullException, which is logged and then rethrown to the
        /// caller. A null predicate is allowed and makes the command always executable.
        /// </summary>
        public ClickCommand(Action<object> execute, Predicate<object> canExecute)
        {
            try
            {
                if (execute == null)
                {
                    throw new ArgumentNullException("execute");
                }
                m_Execute = execute;
                _canExecute = canExecute;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // a command that cannot execute is not made
                throw;
            }
        }

        /// <summary>
        /// Handlers attach to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// whenever it suggests a requery; this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// If the predicate throws, the error is logged and false is returned, which disables the
        /// bound control.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            try
            {
                return _canExecute == null || _canExecute(parameter);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Exceptions from the action are logged and swallowed, so the invoking control never sees
        /// a failure.
        /// </summary>
        public void Execute(object parameter)
        {
            try
            {
                if (m_Execute != null)
                {
                    m_Execute(parameter);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
