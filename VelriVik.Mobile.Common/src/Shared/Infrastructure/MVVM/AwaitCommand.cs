/*
 * Implements ICommand around asynchronous work so a command cannot start again while an earlier
 * run is still pending. The static Create overloads adapt synchronous, parameterless and typed
 * delegates into one internal shape. That shape receives the command parameter and a
 * TaskCompletionSource, and the wrapper completes the source when the work ends. Execute sets the
 * in-progress flag and raises CanExecuteChanged, then awaits that source. Afterwards it clears the
 * flag and raises the event again, so bound controls disable and re-enable around each run.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.MVVM
{
    public class AwaitCommand : ICommand
    {
        /// <summary>
        /// Gets the command parameter and a completion source that Execute awaits; every public
        /// factory funnels into the typed async Create overload, whose wrapper completes this
        /// source.
        /// </summary>
        private readonly Action<object, TaskCompletionSource<bool>> _execute;
        private readonly Func<object, bool> _canExecute;

        private volatile bool _inProgress;

        public static AwaitCommand Create<T>(Func<T, Task> execute, Func<object, bool> canExecute = null)
        {
            return new AwaitCommand(async (parameter, tcs) =>
            {
                try
                {
                    // The parameter is cast to T inside the try, so a parameter of another type
                    // throws here but the finally block still completes the source.
                    await execute((T)parameter);
                }
                finally
                {
                    // Completed in finally so Execute's await ends and the command re-enables even
                    // when the work throws.
                    tcs.SetResult(true);
                }
            }, canExecute);
        }

        public static AwaitCommand Create(Func<Task> execute, Func<object, bool> canExecute = null)
        {
            return Create<object>(async (_) => await execute(), canExecute);
        }

        public static AwaitCommand Create(Action execute, Func<object, bool> canExecute = null)
        {
            return Create<object>((_) =>
            {
                execute();
                return Task.CompletedTask;
            }, canExecute);
        }

        public static AwaitCommand Create<T>(Action<T> execute, Func<object, bool> canExecute = null)
        {
            return Create<T>((parameter) =>
            {
                execute(parameter);
                return Task.CompletedTask;
            }, canExecute);
        }

        private AwaitCommand(Action<object, TaskCompletionSource<bool>> execute,
            Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // While a run is pending the command reports false whatever the supplied predicate
            // would say.
            if (_inProgress)
                return false;

            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public async void Execute(object parameter)
        {
            try
            {
                _inProgress = true;
                ChangeCanExecute();
                var tcs = new TaskCompletionSource<bool>();
                _execute(parameter, tcs);
                await tcs.Task;
            }
            finally
            {
                _inProgress = false;
                ChangeCanExecute();
            }
        }

        public void ChangeCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
