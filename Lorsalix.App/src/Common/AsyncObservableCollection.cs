using System.Collections.Generic;

namespace Lorsalix.App.Common
{
	/// <summary>
	/// The name the application uses for <see cref="SimpleAsyncObservableCollection{T}"/>.
	/// </summary>
	public class AsyncObservableCollection<T> : SimpleAsyncObservableCollection<T>
	{
		public AsyncObservableCollection()
		{
		}

		public AsyncObservableCollection(IEnumerable<T> list)
			: base(list)
		{
		}
	}
}
