using System;
using System.Collections.Generic;
using System.Threading;
using Melvator.AuthLite.Auth;
using Melvator.Configuration;
using Melvator.AuthLite.RegistryDataStore;
using log4net;


namespace Melvator.AuthLite.Service.MessageHandlers
{
	/// <summary>
	/// A message handler factory that handles OTP validation against
	/// a backing store of user credentials and information.
	/// </summary>
	public class StandardValidationHandlerFactory : IMessageHandlerFactory, IDisposable, IConfigurable
	{
		internal static TimeSpan DEFAULT_OTP_REPLAY_WINDOW = TimeSpan.FromSeconds( 0 );
		internal static TimeSpan DEFAULT_CLEANUP_THREAD_POLLING_INTERVAL = TimeSpan.FromSeconds( 37 );

		private static readonly ILog log = LogManager.GetLogger( typeof( StandardValidationHandlerFactory ) );

		private TimeSpan cleanupThreadPollingInterval = DEFAULT_CLEANUP_THREAD_POLLING_INTERVAL;
		private Thread cleanupThread;
		private bool cleanupThreadRunning = false;
		/// <summary>
		/// Shared by every handler this factory creates. Guarded by replayWindowsLock together with
		/// recentOaths.
		/// </summary>
		private Dictionary<string, IList<ReplayWindow>> replayWindows = new Dictionary<string, IList<ReplayWindow>>();
		private Dictionary<string, RecentOath> recentOaths = new Dictionary<string, RecentOath>();
		private ReaderWriterLock replayWindowsLock = new ReaderWriterLock();

		/// <summary>
		/// Creates a new standard validation handler factory.
		/// </summary>
		public StandardValidationHandlerFactory()
		{
		}

		/// <summary>
		/// Called when the GC decides that this instance is no longer necessary.
		/// </summary>
		~StandardValidationHandlerFactory()
		{
			Dispose();
		}

		/// <summary>
		/// Gets or sets how often the cleanup thread (which truncates
		/// expired replay windows and recent OTPs) is polled.  You should only need
		/// to adjust this in highly volatile situations.
		/// </summary>
		public TimeSpan CleanupThreadPollingInterval
		{
			get { return cleanupThreadPollingInterval; }
			set { cleanupThreadPollingInterval = value; }
		}

		/// <summary>
		/// Stops the cleanup thread and clears all replay windows and recent OTPs.
		/// </summary>
		public void Dispose()
		{
			// If no handler was ever created, the thread was never started, and Dispose does
			// nothing, not even clearing.
			if ( cleanupThread != null )
			{
				lock ( this )
				{
					if ( cleanupThread != null )
					{
						log.DebugFormat( "Interrupting replay window cleanup thread." );
						// Clear the flag before interrupting, so the loop sees false when the
						// interrupt wakes it from Sleep, and then exits.
						cleanupThreadRunning = false;
						cleanupThread.Interrupt();
						cleanupThread = null;
					}

					log.DebugFormat( "Clearing all replay windows." );
					// An infinite timeout waits for handlers to release the lock.
					replayWindowsLock.AcquireWriterLock( Timeout.Infinite );
					try
					{
						replayWindows.Clear();
						recentOaths.Clear();
					}
					finally
					{
						replayWindowsLock.ReleaseLock();
					}

					log.DebugFormat( "Factory dispoal complete." );
				}
			}
		}

		/// <summary>
		/// Configures the OTP replay window cleanup interval.  If not specified, the default value
		/// is 37 seconds.
		/// </summary>
		/// <param name="config"></param>
		public void Configure( IConfiguration config )
		{
			long millis = ConfigUtil.GetLong( config, "OtpReplayWindowCleanupInterval",
				(long) DEFAULT_CLEANUP_THREAD_POLLING_INTERVAL.TotalMilliseconds );
			// The setting is in milliseconds: the default 37000 gives 37 seconds. It takes effect
			// at the thread's next sleep.
			cleanupThreadPollingInterval = TimeSpan.FromMilliseconds( millis );
		}

		/// <summary>
		/// Creates a new message handler to process the specified source.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public IMessageHandler CreateNewMessageHandler( IAuthContext context )
		{
			// Starts the thread lazily on first use. It restarts if a handler is requested after
			// Dispose.
			StartCleanupThread();

			StandardValidationHandler handler = new StandardValidationHandler();
			handler.InitializeReplayWindows( replayWindows, recentOaths, replayWindowsLock );
			return handler;
		}

		private void StartCleanupThread()
		{
			if ( cleanupThread == null )
			{
				lock ( this )
				{
					if ( cleanupThread == null )
					{
						log.Debug( "Starting replay window cleanup thread." );
						cleanupThreadRunning = true;
						cleanupThread = new Thread( new ThreadStart( CleanupReplayWindows ) );
						// Background, so it never keeps the process alive at shutdown.
						cleanupThread.IsBackground = true;
						cleanupThread.Name = "Replay Window Cleanup Thread";
						cleanupThread.Priority = ThreadPriority.AboveNormal;
						cleanupThread.Start();
					}
				}
			}
		}

		private void CleanupReplayWindows()
		{
			log.DebugFormat( "Replay window cleanup thread is now running." );
			while ( cleanupThreadRunning )
			{
				try
				{
					log.DebugFormat( "Replay window cleanup thread sleeping for {0} ms.", cleanupThreadPollingInterval.TotalMilliseconds );
					Thread.Sleep( cleanupThreadPollingInterval );

					log.Debug( "Replay window cleanup thread awake." );
					uint truncatedReplayWindows = 0, truncatedOaths = 0;
					// The writer lock blocks every handler while both collections are rebuilt.
					replayWindowsLock.AcquireWriterLock( Timeout.Infinite );
					try
					{
						// We copy the collection so we don't get a concurrent write
						// exception as the dictionary changes on us.  This is more of an issue
						// in situations where high user authentication volume is combined with
						// a fast polling rate.
						Dictionary<string, IList<ReplayWindow>> newReplayWindows =
							new Dictionary<string, IList<ReplayWindow>>( replayWindows.Count );
						uint replayWindowCount = 0, activeReplayWindows = 0;
						foreach ( KeyValuePair<string, IList<ReplayWindow>> kvp in replayWindows )
						{
							// A key is kept even when all its windows have expired, leaving an
							// empty list.
							IList<ReplayWindow> activeWindows = new List<ReplayWindow>();
							foreach ( ReplayWindow window in kvp.Value )
							{
								++replayWindowCount;
								if ( !window.IsExpired )
								{
									++activeReplayWindows;
									activeWindows.Add( window );
								}
							}
							newReplayWindows[ kvp.Key ] = activeWindows;
						}
						// For example, 5 windows with 3 still active gives 2 truncated.
						truncatedReplayWindows = replayWindowCount - activeReplayWindows;

						// Copy the new collection into the live one, which every handler holds.
						replayWindows.Clear();
						foreach ( KeyValuePair<string, IList<ReplayWindow>> kvp in newReplayWindows )
						{
							replayWindows.Add( kvp.Key, kvp.Value );
						}

						{
							uint oathCount = 0, activeOaths = 0;
							Dictionary<string, RecentOath> newRecentOaths = new Dictionary<string, RecentOath>();
							foreach ( KeyValuePair<string, RecentOath> kvp in recentOaths )
							{
								++oathCount;
								if ( !kvp.Value.IsExpired )
								{
									++activeOaths;
									newRecentOaths.Add( kvp.Key, kvp.Value );
								}
							}
							truncatedOaths = oathCount - activeOaths;

							// Copy the new collection into the live one, which every handler holds.
							recentOaths.Clear();
							foreach ( KeyValuePair<string, RecentOath> kvp in newRecentOaths )
							{
								recentOaths.Add( kvp.Key, kvp.Value );
							}
						}
					}
					finally
					{
						replayWindowsLock.ReleaseLock();
					}
					log.DebugFormat( "Cleaned up {0} replay windows and {1} OATH OTPs.",
						truncatedReplayWindows, truncatedOaths );
				}
				catch ( ThreadInterruptedException )
				{
					// An interrupt only ends the sleep; the loop then re-checks the running flag.
					log.Debug( "Sleep interrupted." );
				}
				catch ( ThreadAbortException )
				{
					log.Debug( "Replay window cleanup thread aborting." );
					throw;
				}
				catch ( Exception ex )
				{
					// Errors are logged and the loop continues, so one failure does not stop later
					// cleanups.
					log.Error( "Unepxected exception in replay window cleanup thread.", ex );
				}
			}
			log.Debug( "Replay window cleanup thread exiting cleanly." );
		}
	}
}
