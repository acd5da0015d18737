/*
 * Runs a supplied callback once, on the first Dispose call or from the finalizer.
 */
using System;

namespace RalneLin.Agent.Core.Helpers
{
	public class Disposable : IDisposable
	{
		private bool _disposed;

		private readonly Action _onDispose;

		public Disposable(Action onDispose)
		{
			_onDispose = onDispose;
		}

		public void Dispose()
		{
			// Later calls skip the callback once this flag is set.
			if (!_disposed)
			{
				_onDispose();
				GC.SuppressFinalize(this);
				_disposed = true;
			}
		}

		~Disposable()
		{
			Dispose();
		}
	}
}
