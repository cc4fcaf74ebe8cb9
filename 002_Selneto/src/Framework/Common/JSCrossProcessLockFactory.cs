/*
 * Wraps a named Mutex so that only one process at a time enters a guarded section. The factory
 * converts milliseconds to a TimeSpan and builds a ProcessLock. ProcessLock creates or opens the
 * mutex, asking for initial ownership, and waits up to the timeout if another holder already has
 * it. Callers should check OwningMutex before doing guarded work. Dispose releases the mutex only
 * when it is owned.
 */
using System;
using System.Threading;
using System.Security.AccessControl;
using Selneto.Framework.Common;

namespace Selneto.Framework.Common
	{
	public class CrossProcessLockFactory
		{
		private static int DefaultTimoutInMinutes = 2;

		public static IDisposable CreateCrossProcessLock(string mutexName, bool isGlobalMutex, int timespanInMilliSeconds)
			{
			return new ProcessLock(mutexName, isGlobalMutex, TimeSpan.FromMilliseconds(timespanInMilliSeconds));
			}
		}

	public class ProcessLock : IDisposable
		{

		private Mutex mutex;
		public bool OwningMutex;

		public ProcessLock(string mutexName, bool isGlobalMutex, TimeSpan timeToWait)
			{
			try
				{
				// The "Global\" prefix is added only when a global mutex is requested and the name
				// does not already start with it. The prefix check ignores case.
				if (isGlobalMutex && !mutexName.ToLowerInvariant().StartsWith("global\\"))
					this.mutex = new Mutex(true, @"Global\" + mutexName, out this.OwningMutex);

				else
					this.mutex = new Mutex(true, mutexName, out this.OwningMutex);
				// When OwningMutex comes back false, the mutex already existed and initial
				// ownership was not granted, so WaitOne blocks up to timeToWait. Exceptions from
				// creating or waiting propagate to the caller.
				if (!OwningMutex)
					this.OwningMutex = mutex.WaitOne(timeToWait);
				}
			catch(Exception)
				{
				throw;
				}
			}

		/// <summary>
		/// Checks whether the mutex exists without creating it
		/// </summary>
		public static bool MutexExists(string mutexName, bool isGlobalMutex = false)
			{
			try
				{
				Mutex TestMutex = null;

				// Opens the mutex only to test that it exists, asking for Synchronize rights. Any
				// failure, such as the mutex not existing or access being denied, makes the method
				// return false.
				if (isGlobalMutex && !mutexName.ToLowerInvariant().StartsWith("global\\"))
					TestMutex = Mutex.OpenExisting(@"Global\" + mutexName, MutexRights.Synchronize);
				else
					TestMutex = Mutex.OpenExisting(mutexName, MutexRights.Synchronize);
				return (TestMutex != null);
				}
			catch
				{ }
			return false; //anders bestaat Mutex niet
			}

		public void Dispose()
			{
			// ReleaseMutex throws when the calling thread does not own the mutex, so it is called
			// only after ownership was gained.
			if (OwningMutex)
				{
				mutex.ReleaseMutex();
				}
			mutex = null;
			}

		static Mutex singleInstanceMutex;
		}
	}
