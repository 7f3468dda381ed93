/*
 * An ICommand that forwards Execute and CanExecute to delegates given at construction, so view
 * models can bind actions without event handlers.
 */
using System;
using System.Windows.Input;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 代理命令，用于MVVM模式，绑定代替按钮事件
    /// </summary>
	public class DelegateCommand : ICommand
	{
		private Func<object, bool> CanExecuteCommand; //是否CanExecute委托
		private Action<object> ExecuteAction;		//Excute委托

        /// <summary>
        /// 代理命令构造函数，
        /// </summary>
        /// <param name="executeAction">Excute行为代理</param>
		public DelegateCommand(Action<object> executeAction)
		{
			ExecuteAction = executeAction;
		}

        /// <summary>
		/// 代理命令构造函数
		/// </summary>
		/// <param name="executeAction">Excute行为代理</param>
		/// <param name="canExecute">CanExecute行为代理</param>
		public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute)
		{
			ExecuteAction = executeAction;
			CanExecuteCommand = canExecute;
		}

		#region ICommand
		public bool CanExecute(object parameter)
		{
			// With no predicate supplied, the command is always enabled.
			if (CanExecuteCommand == null)
			{
				return true;
			}
			return CanExecuteCommand.Invoke(parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			add
			{
				// Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries
				// CanExecute on its own input and focus changes without this class raising
				// anything.
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		public void Execute(object parameter)
		{
			ExecuteAction.Invoke(parameter);
		}
		#endregion
	}
}
