/*
 * Wraps a plugin command so that each Execute runs between the application's SuspendUpdate and
 * ResumeUpdate; CanExecute and CanExecuteChanged pass straight through.
 */
using System;
using System.Windows.Input;
using TELTATRO.AppKit;

namespace TELTATRO.PluginEngineKit
{
    class PluginCommandWrapper : ICommand
    {
        private ICommand Command { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add { Command.CanExecuteChanged += value; }
            remove { Command.CanExecuteChanged -= value; }
        }

        public PluginCommandWrapper(ICommand command)
        {
            Command = command;
        }

        public bool CanExecute(object parameter)
        {
            return Command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            try
            {
                Application.Shared.SuspendUpdate();
                Command.Execute(parameter);
            }
            finally
            {
                // Because this is in finally, updates resume even when the command throws, and the
                // exception still propagates.
                Application.Shared.ResumeUpdate();
            }
        }
    }
}
