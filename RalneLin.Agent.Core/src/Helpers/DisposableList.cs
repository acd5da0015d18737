/*
 * Holds disposables and disposes each, in list order, when itself disposed or finalized.
 */
using System;
using System.Collections.Generic;

namespace RalneLin.Agent.Core.Helpers
{
	public class DisposableList : List<IDisposable>, IDisposable
	{
		public DisposableList()
		{
		}

		public DisposableList(IEnumerable<IDisposable> collection)
			: base(collection)
		{
		}

		public void Dispose()
		{
			ForEach(delegate(IDisposable item)
			{
				item.Dispose();
			});
			// Keeps the finalizer from running a second pass over the items.
			GC.SuppressFinalize(this);
		}

		~DisposableList()
		{
			Dispose();
		}
	}
}
