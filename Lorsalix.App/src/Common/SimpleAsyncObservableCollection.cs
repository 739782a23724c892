/*
 * Keeps an ObservableCollection whose edits and change events run on the user interface
 * synchronization context captured when the instance is built, so other threads can change it.
 * Each mutating override sends its base call through ExecuteOnSyncContext, and OnCollectionChanged
 * raises events the same way under an instance lock. Both constructors register the collection
 * with WPF binding synchronization through reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;

namespace Lorsalix.App.Common
{
	public class SimpleAsyncObservableCollection<T> : ObservableCollection<T>
	{
		/// <summary>
		/// Static, so one lock object is shared by every instance with the same T.
		/// </summary>
		static object _NewSyncRoot = new object();
		private readonly object _SyncRoot = new object();
		private readonly SynchronizationContext _SynchronizationContext = ThreadContextHelper.UserInterfaceContext;

		public SimpleAsyncObservableCollection()
		{
			SimpleAsyncObservableCollection<T>.EnableCollectionSynchronization(this, _NewSyncRoot);
		}

		public SimpleAsyncObservableCollection(IEnumerable<T> list)
            : base(list)
		{
			SimpleAsyncObservableCollection<T>.EnableCollectionSynchronization(this, _NewSyncRoot);
		}

		private void ExecuteOnSyncContext(Action action)
		{
			// On the captured context the action runs inline; elsewhere Send blocks the caller
			// until the action has run there, so the edit is finished when the override returns.
			if (SynchronizationContext.Current == _SynchronizationContext)
			{
				action();
			}
			else
			{
				_SynchronizationContext.Send(_ => action(), null);
			}
		}
		#region ObservableCollection<T> Members

		protected override void InsertItem(int index, T item)
		{
			ExecuteOnSyncContext(() => base.InsertItem(index, item));
		}

		protected override void RemoveItem(int index)
		{
			ExecuteOnSyncContext(() => base.RemoveItem(index));
		}

		protected override void SetItem(int index, T item)
		{
			ExecuteOnSyncContext(() => base.SetItem(index, item));
		}

		protected override void MoveItem(int oldIndex, int newIndex)
		{
			ExecuteOnSyncContext(() => base.MoveItem(oldIndex, newIndex));
		}

		protected override void ClearItems()
		{
			ExecuteOnSyncContext(() => base.ClearItems());
		}

		#endregion

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			lock (_SyncRoot)
			{
				if (SynchronizationContext.Current == _SynchronizationContext)
				{
					this.RaiseCollectionChanged(e);
				}
				else
				{
					_SynchronizationContext.Send(new SendOrPostCallback(this.RaiseCollectionChanged), e);
				}
			}
		}
		
		private void RaiseCollectionChanged(object param)
		{
			// Only NotifyCollectionChangedEventArgs are raised; any other parameter is dropped.
			NotifyCollectionChangedEventArgs ev = param as NotifyCollectionChangedEventArgs;
			if(ev != null)
			{
				base.OnCollectionChanged(ev);
			}
		}

		public static void EnableCollectionSynchronization(IEnumerable collection, object lockObject)
		{
			// When the method is not found by reflection, registration is skipped without error.
			MethodInfo method = typeof(BindingOperations).GetMethod("EnableCollectionSynchronization", new Type[] { typeof(IEnumerable), typeof(object) });
			if(method != null)
			{
				method.Invoke(null, new object[] { collection, lockObject });
			}
		}
	}
}
