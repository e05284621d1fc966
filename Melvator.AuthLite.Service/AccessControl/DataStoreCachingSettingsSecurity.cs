using log4net;
using System;
using System.Diagnostics;

using System.Threading;
using Melvator.AuthLite.DataStore;
using Melvator.Util;
using Melvator.AuthLite.Settings;
using System.Security.Principal;
using Melvator.AuthLite.AccessControl;

namespace Melvator.AuthLite.Service.AccessControl
{
    /// <summary>
    /// A security object for AuthLite securable objects such as adapters.  Access
    /// checks are delegated to the parent <see cref="Security"/> object, and the
    /// object takes part in cache coordination.
    /// </summary>
    /// <remarks>
    /// This class is not thread safe for modifications.
    /// </remarks>
    class DataStoreCachingSettingsSecurity : ICacheCoordinated, ISecurity, IDisposable
    {
        /// <summary>
        /// Log object for this type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DataStoreCachingSettingsSecurity));
        
        /// <summary>
        /// Encodes bool value if the settings have been initialzed.
        /// </summary>
        int isCacheInitialized;

        /// <summary>
        /// Data store if the cache is active.
        /// </summary>
        IDataStore dataStore;

        /// <summary>
        /// Security delegate.
        /// </summary>
        ISecurity security;

        /// <summary>
        /// Reader/writer lock for safety against the security object being
        /// deleted during operations.
        /// </summary>

        ReaderWriterLock securityLock = new ReaderWriterLock();

        /// <summary>
        /// Base lazy constructor.
        /// </summary>
        public DataStoreCachingSettingsSecurity()
        {
        }
        
        /// <summary>
        /// Safely dispose.
        /// </summary>
        public virtual void Dispose()
        {
            log.Debug("Dispose");
            
            // The writer lock waits until every CheckAccessGranted call holding the reader lock
            // has left, so the delegate is never disposed while a check is using it.
            securityLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                DisposeUtil.SafeDispose(security);
                // A null delegate is what CheckDisposed tests, so later calls throw
                // ObjectDisposedException instead of reaching a disposed object.
                security = null;
            }
            finally
            {
                securityLock.ReleaseWriterLock();
            }
        }
        
        /// <summary>
        /// Parent security object.
        /// </summary>
        public ISecurity Security
        {
            get
            {
                return security;
            }
            set
            {
                // Not guarded by the lock. Assigning null makes every later call behave as if this
                // object were disposed.
                security = value;
            }
        }

        /// <summary>
        /// Datastore instance if the cache is active.
        /// </summary>
        public IDataStore DataStore
        {
            get
            {
                return dataStore;
            }
            set
            {
                dataStore = value;
            }
        }


        /// <summary>
        /// Check if the the user has been granted access or not.
        /// </summary>
        /// <param name="username">Username of the account.</param>
        /// <param name="domain">Domain (NT4-style) of the account.</param>
        /// <param name="defaultSddl">Security description.</param>
        /// <returns>The check status indicating whether access should be
        ///     granted or not.</returns>
        public virtual AccessCheckStatus CheckAccessGranted(string setting, string username, string domain, string defaultSddl)
        {
            // Reader locks let many checks run at once but hold off Dispose until each check
            // releases.
            securityLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                CheckDisposed();
            
                return this.security.CheckAccessGranted(setting, username, domain, defaultSddl);
            }
            finally
            {
                // ReleaseLock drops every lock this thread holds here, regardless of how many
                // times it was acquired.
                securityLock.ReleaseLock();
            }
            
        }

        /// <summary>
        /// Lazily initializes the settings once.
        /// </summary>
        void LazyInitializeSetting()
        {
            if (0 == Interlocked.CompareExchange(ref this.isCacheInitialized, 1, 0))
            {
                log.Debug("Lazyily initializing setting.");
                
                try
                {
                    ReadSettings();
                }
                catch
                {
                    this.isCacheInitialized = 0;
                    throw;
                }
            }
        }

        /// <summary>
        /// Placeholder for reading settings into this object.
        /// </summary>
        void ReadSettings()
        {}

        /// <summary>
        /// Check if the object is disposed or not and throw an opration if it
        /// is.  Must be called from within one of the locks...
        /// </summary>
        public void CheckDisposed()
        {
            // Disposal is signalled only by a null Security, so an object whose Security was never
            // set also counts as disposed.
            if (null == this.Security)
            {
                throw new ObjectDisposedException(typeof(ISecurity).ToString());
            }
        }
        
        /// <summary>
        /// Write lock.
        /// </summary>
        public void AcquireWriteLock()
        {
            // Blocks with no timeout. Pair it with ReleaseWriteLock, and hold it while calling
            // LoadCache.
            securityLock.AcquireWriterLock(Timeout.Infinite);
        }
        
        /// <summary>
        /// Load settings into the cache.
        /// </summary>
        public void LoadCache()
        {
            // The caller must already hold the writer lock through AcquireWriteLock, otherwise
            // this throws.
            if (!securityLock.IsWriterLockHeld)
            {

                throw new System.InvalidOperationException("Write lock is not held");
            }
            
            CheckDisposed();
            
            if (null == dataStore)
            {
                throw new System.InvalidOperationException("No data store set.");
            }
            
            //
            // Avoid recursive loading in case read goes through this object...
            //
            if (operationPending)
            {
                return;
            }

            // The flag is set before reading, so a re-entrant LoadCache on this thread returns at
            // once. The finally clears it even when ReadSettings throws.
            operationPending = true;
            try
            {
                ReadSettings();
            }
            finally
            {
                operationPending = false;
            }
        }
        
        /// <summary>
        /// Recursion avoidance guard.
        /// </summary>
        bool operationPending = false;

        /// <summary>
        /// Release whatever lock is held.
        /// </summary>
        public void ReleaseWriteLock()
        {
            // Does nothing unless this thread holds the writer lock, so it can sit in a finally
            // block whether or not AcquireWriteLock was reached.
            if (securityLock.IsWriterLockHeld)
            {
                securityLock.ReleaseWriterLock();
            }
        }
    }
}
