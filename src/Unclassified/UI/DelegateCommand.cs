using System;
using System.Windows.Input;

namespace Unclassified.UI
{
	/// <summary>
	/// A command that runs an action. It can always execute.
	/// </summary>
	class DelegateCommand : ICommand
	{
		private Action execute;

		public DelegateCommand(Action execute)
		{
			this.execute = execute;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			execute();
		}
	}
}
