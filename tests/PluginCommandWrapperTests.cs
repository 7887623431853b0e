/*
 * Checks that PluginCommandWrapper runs a plugin's ICommand with application updates suspended,
 * resumes them afterwards even when the command throws, and leaves a suspension made outside it in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using TELTATRO.AppKit;
using Xunit;

namespace TELTATRO.PluginEngineKit.Tests
{
    public class PluginCommandWrapperTests
    {
        /// <summary>
        /// Records IsUpdateSuspended at each Execute and throws when told to.
        /// </summary>
        class Recorder : ICommand
        {
            public readonly List<bool> Suspended = new List<bool>();
            public bool Throws;

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                Suspended.Add(Application.Shared.IsUpdateSuspended);
                if (Throws)
                    throw new InvalidOperationException();
            }
        }

        [Fact]
        public void RunsThePluginCommandWithUpdatesSuspendedAndResumesThemWhenItThrows()
        {
            var command = new Recorder();
            var wrapper = new PluginCommandWrapper(command);

            wrapper.Execute(null);
            Assert.False(Application.Shared.IsUpdateSuspended);

            command.Throws = true;
            Assert.Throws<InvalidOperationException>(() => wrapper.Execute(null));
            Assert.False(Application.Shared.IsUpdateSuspended);

            // Suspension nests: with an outer SuspendUpdate, the wrapper's resume leaves updates
            // suspended until the matching ResumeUpdate.
            Application.Shared.SuspendUpdate();
            command.Throws = false;
            wrapper.Execute(null);
            Assert.True(Application.Shared.IsUpdateSuspended);
            Application.Shared.ResumeUpdate();

            // All three runs saw updates suspended, the one that threw included.
            Assert.Equal(new[] { true, true, true }, command.Suspended);
        }
    }
}
