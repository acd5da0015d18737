/*
 * Pairs this device with the server by obtaining a pair code, reporting it through a status
 * callback and repeatedly trying to exchange it for an app token. Start runs the first attempt at
 * once, then a one-shot 15-second timer drives each later attempt, and the handler restarts the
 * timer until pairing succeeds. On success the token and display info go into the shared
 * application settings and the timer is released. A cancellation token tied to Dispose cancels
 * requests in flight and stops rescheduling.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Repository;
using RalneLin.Models.Displays;

using Microsoft.Extensions.Logging;

using Refit;

using Timer = System.Timers.Timer;

namespace RalneLin.Agent.Core.Services
{
	public class PairCodeService : IDisposable
	{
		private readonly Action<PairCodeStatus> onChange;
		private readonly ApplicationSettings appSettings;
		private readonly ILogger<PairCodeService> logger;
		private readonly IRalneLinApiV1 api;
		private readonly IRalneLinApiOld oldApi;
		private readonly DisplayPlatformType Type;
		private readonly CancellationTokenSource disposedSource;
		private readonly CancellationToken disposed;
		/// <summary>
		/// Null until Start, and set back to null once pairing succeeds, so a later Start can
		/// create a new timer.
		/// </summary>
		private Timer _pairTimer;

		public PairCodeService(
			Options options,
			IRalneLinApiV1 api,
			ILogger<PairCodeService> logger,
			ApplicationSettings appSettings,
			IRalneLinApiOld oldApi)
		{
			this.api = api;
			this.oldApi = oldApi;
			this.logger = logger;
			this.appSettings = appSettings;
			// The callback is required because every status change is reported only through it.
			this.onChange = options.OnChange ?? throw new ArgumentNullException(nameof(Options.OnChange));
			this.Type = options.Type;
			disposedSource = new CancellationTokenSource();
			disposed = disposedSource.Token;
		}

		public string PairCode { get; private set; }

		/// <summary>
		/// Returns the held code without a request unless none is held or force is set. For
		/// example, a held code with force false yields that code at once.
		/// </summary>
		private ValueTask<string> GetNewPairCodeAsync(bool force = false)
		{
			return (PairCode is null || force)
				? new ValueTask<string>(GetNewPairCodeInternalAsync())
				: new ValueTask<string>(PairCode);
		}

		private async Task<bool> PairDeviceAsync()
		{
			try
			{
				var token = await api.PairDeviceAsync(PairCode, new PairCodeHelper { Type = this.Type }, disposed);

				if (string.IsNullOrWhiteSpace(token))
				{
					return false;
				}

				// Quote characters are removed before storing, so a returned "abc" in quotes is
				// saved as abc.
				token = token.Replace("\"", string.Empty);
				this.appSettings.SetTokenApp(token);

				// Failures there are only logged, so pairing still reports success.
				await GetDisplayInfoAsync();
				return true;
			}
			catch (OperationCanceledException ex)
			{
				logger.LogError(ex, $"Operation Canceled on Pair Device Async");
				throw;
			}
			catch (ApiException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
			{
				logger.LogWarning(EventIds.PairCodeExpired, ex, "PairCode expired. A new code will be generated");
				// A 404 triggers a forced code request, which reports the new code. Returning
				// false lets the timer retry with that code on its next tick.
				await GetNewPairCodeAsync(true);
				return false;
			}
			catch (Exception ex)
			{
				logger.LogError(ex, $"Pair Device Async");
				// When the failure came from disposal, this rethrows as cancellation, so the timer
				// handler exits without reporting an error.
				disposed.ThrowIfCancellationRequested();
				throw;
			}
		}

		private async Task GetDisplayInfoAsync()
		{
			try
			{
				if (string.IsNullOrWhiteSpace(appSettings.TokenApp))
				{
					return;
				}

				var display = await oldApi.RefreshInfo(null);

				this.appSettings.SetDisplay(display);
			}
			catch (Exception ex)
			{
				logger.LogWarning(ex, $"Error getting the Display info from the server. We'll try to get it again during the PING");
			}
		}

		public void Start(string pairCode = null)
		{
			ThrowIfDisposed();

			var hasPairCode = !string.IsNullOrWhiteSpace(pairCode);

			// Only a Start made while no timer exists does anything. Later calls are ignored.
			lock (this)
			{
				if (_pairTimer is null)
				{
					if (hasPairCode)
					{
						// A supplied code becomes the current one, so the first attempt skips
						// requesting a new code.
						this.PairCode = pairCode;
						this.onChange(PairCodeStatus.NewPairCode);
					}

					// AutoReset is off because the handler restarts the timer itself after each
					// attempt, so attempts never overlap.
					_pairTimer = new Timer(15000) { AutoReset = false, Enabled = false };
					_pairTimer.Elapsed += PairTimerEllapsedAsync;
					// The first attempt runs on the calling thread up to its first await.
					PairTimerEllapsedAsync(this, EventArgs.Empty);
				}
			}
		}

		private async void PairTimerEllapsedAsync(object sender, EventArgs e)
		{
			try
			{
				var pairCode = await GetNewPairCodeAsync();

				// Null means the code request failed. Pairing is skipped, the timer still
				// restarts, and the next tick asks for a code again.
				if (pairCode != null)
				{
					var isDone = await this.PairDeviceAsync();

					if (isDone)
					{
						lock (this)
						{
							onChange(PairCodeStatus.Done);
							_pairTimer?.Dispose();
							_pairTimer = null;
							return;
						}
					}
					else
					{
						// Reported after an empty token or an expired code.
						onChange(PairCodeStatus.NewPairCode);
					}
				}
			}
			catch (OperationCanceledException ex)
			{
				logger.LogError(ex, $"Pair Timer Ellapsed Async, Operation Canceled");
				return;
			}
			catch (Exception ex)
			{
				if (this.disposed.IsCancellationRequested)
				{
					logger.LogInformation($"Pair Timer Ellapsed Async, Request Canceled");
					return;
				}

				logger.LogError(ex, $"Error pairing device");
				onChange(PairCodeStatus.ErrorLinkingDevice);
			}

			// Reached only when pairing is not yet done; the Done path returns before this and has
			// nulled the timer. A service disposed during the attempt has disposed its timer, so it
			// is not started again.
			lock (this)
			{
				if (!disposed.IsCancellationRequested) this._pairTimer.Start();
			}
		}

		private void ThrowIfDisposed()
		{
			if (disposed.IsCancellationRequested)
			{
				logger.LogInformation($"Disposed Is Cancellation Requested");
				throw new ObjectDisposedException(nameof(PairCodeService));
			}
		}

		public void Dispose()
		{
			// Repeated calls return here, including the finalizer's call after an explicit
			// Dispose.
			if (disposed.IsCancellationRequested) return;

			lock (this)
			{
				this._pairTimer?.Stop();
				this._pairTimer?.Dispose();

				GC.SuppressFinalize(this);

				// Cancelling aborts API calls in flight and stops the handler from restarting the
				// timer.
				this.disposedSource.Cancel();
				this.disposedSource.Dispose();
			}
		}

		~PairCodeService()
		{
			Dispose();
		}

		private async Task<string> GetNewPairCodeInternalAsync()
		{
			try
			{
				logger.LogInformation($"Pedindo novo pin!");
				var pin = await api.MakePairCodeAsync(disposed);
				logger.LogInformation($"Pin recebido:{pin}");
				this.PairCode = pin.Value;
				onChange(PairCodeStatus.NewPairCode);
			}
			catch (OperationCanceledException ex)
			{
				logger.LogError(ex, $"Get New Pair Code");
				throw;
			}
			catch (Exception ex)
			{
				// Once the service is disposed, any failure reaches the caller as cancellation.
				disposed.ThrowIfCancellationRequested();
				// Clearing the code makes the next tick request a fresh one.
				this.PairCode = null;
				logger.LogError(ex, $"Error generating pair code");
				onChange(PairCodeStatus.ErrorGettingPairCode);
			}

			return PairCode;
		}

		public readonly struct Options
		{
			public readonly Action<PairCodeStatus> OnChange;
			public readonly DisplayPlatformType Type;

			public Options(DisplayPlatformType type, Action<PairCodeStatus> onChange)
			{
				this.Type = type;
				this.OnChange = onChange;
			}
		}

		public enum PairCodeStatus : byte
		{
			NewPairCode = 0,
			ErrorGettingPairCode = 1,
			ErrorLinkingDevice = 2,
			Done = 3
		}
	}
}
