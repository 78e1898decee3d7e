using System;
using System.Windows.Input;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    /// <summary>
    /// Command bound to the buttons of the views: it runs the given action with the command
    /// parameter. It can always run, so it never raises CanExecuteChanged.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _Execute;

        public RelayCommand(Action<object> execute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _Execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _Execute(parameter);
        }
    }
}
