/*
 * Wraps delegates as an ICommand for bindings. A null predicate means the command is always
 * allowed. Views learn that the predicate's answer changed only when RaiseCanExecuteChanged is
 * called.
 */
using System;
using System.Windows.Input;

namespace Evritra.Voice.VoiceViewModel.ViewModel.common
{
    /// <summary>
    /// A command that runs an action, while a predicate allows it.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // This guards direct calls as well, so the action never runs while the predicate says
            // no, even if a caller skipped CanExecute.
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
