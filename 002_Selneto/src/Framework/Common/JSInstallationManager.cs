/*
 * Holds the state, counters and events for a manager that moves files through two separate
 * transfer clients and installs them. Each client has its own WebClient, BackgroundWorker,
 * AutoResetEvent, event-firing flags and progress counters, and these are kept strictly apart.
 * Most properties simply read and write a backing field. The two error-message setters are the
 * exceptions: a changed, non-empty message calls CancelBackgroundWorker, releases the client's
 * wait event and may raise that client's error event. The percent properties derive their values
 * from the size counters and return 0 whenever the division cannot be done.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;

namespace Selneto.Framework.Common
{
	public partial class JSInstallationManager
	{

		#region properties

		public string PDVDSetupRootPath
		{
			get { return _PDVDSetupRootPath; }
			set { _PDVDSetupRootPath = value; }
		}

		public Version PCurrentlyInstalledVersion
		{
			get { return _PCurrentlyInstalledVersion; }
			set { _PCurrentlyInstalledVersion = value; }
		}

		public Version PAvailableUpdateVersion
		{
			get { return _PAvailableUpdateVersion; }
			set { _PAvailableUpdateVersion = value; }
		}
		public Version PAvailableInternetUpdateVersion
		{
			get { return _PAvailableInternetUpdateVersion; }
			set { _PAvailableInternetUpdateVersion = value; }
		}
		public Version PAvailableLocalSourceDirUpdateVersion
		{
			get { return _PAvailableLocalSourceDirUpdateVersion; }
			set { _PAvailableLocalSourceDirUpdateVersion = value; }
		}

		public Version PRequiredInstallationManagerVersion
		{
			get { return _PRequiredInstallationManagerVersion; }
			set { _PRequiredInstallationManagerVersion = value; }
		}

		public int PRequiredInstallationManagerFileSize
		{
			get { return _PRequiredInstallationManagerFileSize; }
			set { _PRequiredInstallationManagerFileSize = value; }
		}

		public long PRequiredInstallationManagerTimeStamp
		{
			get { return _PRequiredInstallationManagerTimeStamp; }
			set { _PRequiredInstallationManagerTimeStamp = value; }
		}

		public string PRequiredInstallationManagerDownloadLocation
		{
			get { return _PRequiredInstallationManagerDownloadLocation; }
			set { _PRequiredInstallationManagerDownloadLocation = value; }
		}

		public bool PRequiredInstallationManagerIsRunning
		{
			get { return _PRequiredInstallationManagerIsRunning; }
			set { _PRequiredInstallationManagerIsRunning = value; }
		}

		public bool PRequiredInstallationManagerInTempDir
		{
			get { return _PRequiredInstallationManagerInTempDir; }
			set { _PRequiredInstallationManagerInTempDir = value; }
		}

		public bool PRequiredInstallationManagerInUpdatesDir
		{
			get { return _PRequiredInstallationManagerInUpdatesDir; }
			set { _PRequiredInstallationManagerInUpdatesDir = value; }
		}

		public bool PRequiredInstallationManagerInBinDir
		{
			get { return _PRequiredInstallationManagerInBinDir; }
			set { _PRequiredInstallationManagerInBinDir = value; }
		}


		public bool PRequiredInstallationManagerIsInLocalSourceDir
		{
			get { return _PRequiredInstallationManagerIsInLocalSourceDir; }
			set { _PRequiredInstallationManagerIsInLocalSourceDir = value; }
		}

		/// <summary>
		/// Setting a message is how a transfer failure on client 1 gets reported, so an assignment
		/// here has side effects and is more than storing text.
		/// </summary>
		public string PClient1ErrorMessage
		{
			get { return _PClient1ErrorMessage; }
			set
			{
				// vIsEmpty is true when the new value differs from the stored one. It is read
				// before the assignment because afterwards the two values would always be equal.
				bool vIsEmpty = _PClient1ErrorMessage != value;
				_PClient1ErrorMessage = value;
				// Assigning the empty string only stores it and has no side effect. Any other
				// changed value, including one non-empty message replacing another, runs the error
				// path. Assigning the same message a second time does nothing more.
				if (value != "")
				{
					if (vIsEmpty)
					{
						// Client 1 passes true as the first argument, where the client 2 setter
						// passes false. The second argument is false in both setters.
						CancelBackgroundWorker(true, false);
						// AutoResetEvent.Set releases one thread waiting on this event and then
						// resets, so code blocked on client 1's file operation is not left waiting
						// after an error.
						_Client1FileEvent.Set();
						// The event is raised only when client 1's error flag is set and at least
						// one handler is attached. The null check avoids invoking an event that
						// has no subscribers.
						if (_Client1FireErrorEvent && EvFileTransferErrorClient1 != null)
						{
							// Handlers receive only the file-name part of the source path together
							// with the stored message; for example "updates/app.dll" is passed as
							// "app.dll".
							EvFileTransferErrorClient1(Path.GetFileName(_Client1SourcePath), PClient1ErrorMessage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors the client 1 setter but works on client 2's worker, its
		/// _Client2FileTransferEvent and its own error flag and event. An error on one client
		/// therefore does not signal the other.
		/// </summary>
		public string PClient2ErrorMessage
		{
			get { return _PClient2ErrorMessage; }
			set
			{
				bool vIsEmpty = _PClient2ErrorMessage != value;
				_PClient2ErrorMessage = value;
				if (value != "")
				{
					if (vIsEmpty)
					{
						CancelBackgroundWorker(false, false);
						_Client2FileTransferEvent.Set();
						if (_Client2FireErrorEvent && EvFileTransferErrorClient2 != null)
						{
							EvFileTransferErrorClient2(Path.GetFileName(_Client2SourcePath), PClient2ErrorMessage);
						}
					}
				}
			}
		}

		/// <summary>
		/// Setting replaces the list object. Callers who get the list can change its contents
		/// directly, because the getter returns the stored reference.
		/// </summary>
		public ArrayList PErrorMessage
		{
			get { return _PErrorMessage; }
			set { _PErrorMessage = value; }
		}

		public ArrayList PDownloadMessages
		{
			get { return _PDownloadMessages; }
			set { _PDownloadMessages = value; }
		}

		public ArrayList PInstallationMessages
		{
			get { return _PInstallationMessages; }
			set { _PInstallationMessages = value; }
		}

		public ArrayList PUpdateItemInfos
		{
			get { return _PUpdateItemInfos; }
			set { _PUpdateItemInfos = value; }
		}

		public int PCountOfAllFiles
		{
			get { return _PCountOfAllFiles; }
			set { _PCountOfAllFiles = value; }
		}


		public long PSizeOfAllFiles
		{
			get { return _PSizeOfAllFiles; }
			set { _PSizeOfAllFiles = value; }
		}

		public int PCountOfFilesInDestination
		{
			get { return _PCountOfFilesInDestination; }
			set { _PCountOfFilesInDestination = value; }
		}


		public long PSizeOfFilesInDestination
		{
			get { return _PSizeOfFilesInDestination; }
			set { _PSizeOfFilesInDestination = value; }
		}

		public int PCountOfFilesInUpdatesDirectory
		{
			get { return _PCountOfFilesInUpdatesDirectory; }
			set { _PCountOfFilesInUpdatesDirectory = value; }
		}


		public long PSizeOfFilesInUpdatesDirectory
		{
			get { return _PSizeOfFilesInUpdatesDirectory; }
			set { _PSizeOfFilesInUpdatesDirectory = value; }
		}

		public int PCountOfFilesInStagingDirectory
		{
			get { return _PCountOfFilesInStagingDirectory; }
			set { _PCountOfFilesInStagingDirectory = value; }
		}


		public long PSizeOfFilesInStagingDirectory
		{
			get { return _PSizeOfFilesInStagingDirectory; }
			set { _PSizeOfFilesInStagingDirectory = value; }
		}

		public int PCountOfFilesNotAvailable
		{
			get { return _PCountOfFilesNotAvailable; }
			set { _PCountOfFilesNotAvailable = value; }
		}


		public long PSizeOfFilesNotAvailable
		{
			get { return _PSizeOfFilesNotAvailable; }
			set { _PSizeOfFilesNotAvailable = value; }
		}

		public bool PCurrentlyTransfering
		{
			get { return _PCurrentlyTransfering; }
			set { _PCurrentlyTransfering = value; }
		}

		public bool PCurrentlyInstalling
		{
			get { return _PCurrentlyInstalling; }
			set { _PCurrentlyInstalling = value; }
		}

		public int PClient1CountOfFilesToBeTransfered
		{
			get { return _PClient1CountOfFilesToBeTransfered; }
			set { _PClient1CountOfFilesToBeTransfered = value; }
		}

		public long PClient1SizeOfFilesToBeTransfered
		{
			get { return _PClient1SizeOfFilesToBeTransfered; }
			set { _PClient1SizeOfFilesToBeTransfered = value; }
		}

		public int PClient1CountOfFilesAlreadyTransfered
		{
			get { return _PClient1CountOfFilesAlreadyTransfered; }
			set { _PClient1CountOfFilesAlreadyTransfered = value; }
		}

		public long PClient1SizeOfFilesAlreadyTransfered
		{
			get { return _PClient1SizeOfFilesAlreadyTransfered; }
			set { _PClient1SizeOfFilesAlreadyTransfered = value; }
		}

		public long PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile
		{
			get { return _PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile; }
			set { _PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile = value; }
		}

		/// <summary>
		/// Integer division on longs gives a truncated percentage. For example, 512 of 2048 bytes
		/// gives 51200 / 2048 = 25, and 2047 of 2048 gives 99. A zero total throws
		/// DivideByZeroException, and a result too large for int throws OverflowException; both are
		/// caught and reported as 0.
		/// </summary>
		public int PClient1TransferProgressInPercent
		{
			get
			{
				try
				{
					return Convert.ToInt32((PClient1SizeOfFilesAlreadyTransfered * 100) / PClient1SizeOfFilesToBeTransfered);
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		public int PClient1CountOfFilesToBeInstalled
		{
			get { return _PClient1CountOfFilesToBeInstalled; }
			set { _PClient1CountOfFilesToBeInstalled = value; }
		}

		public long PClient1SizeOfFilesToBeInstalled
		{
			get { return _PClient1SizeOfFilesToBeInstalled; }
			set { _PClient1SizeOfFilesToBeInstalled = value; }
		}

		public bool PClient1CurrentlyInFileOperation
		{
			get { return _PClient1CurrentlyInFileOperation; }
			set { _PClient1CurrentlyInFileOperation = value; }
		}

		public int PClient2CountOfFilesToBeTransfered
		{
			get { return _PClient2CountOfFilesToBeTransfered; }
			set { _PClient2CountOfFilesToBeTransfered = value; }
		}

		public long PClient2SizeOfFilesToBeTransfered
		{
			get { return _PClient2SizeOfFilesToBeTransfered; }
			set { _PClient2SizeOfFilesToBeTransfered = value; }
		}

		public int PClient2CountOfFilesAlreadyTransfered
		{
			get { return _PClient2CountOfFilesAlreadyTransfered; }
			set { _PClient2CountOfFilesAlreadyTransfered = value; }
		}

		public long PClient2SizeOfFilesAlreadyTransfered
		{
			get { return _PClient2SizeOfFilesAlreadyTransfered; }
			set { _PClient2SizeOfFilesAlreadyTransfered = value; }
		}

		public long PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile
		{
			get { return _PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile; }
			set { _PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile = value; }
		}

		public bool PClient2CurrentlyInFileOperation
		{
			get { return _PClient2CurrentlyInFileOperation; }
			set { _PClient2CurrentlyInFileOperation = value; }
		}

		/// <summary>
		/// Same calculation as client 1, using client 2's counters. With nothing queued, the total
		/// is zero and the result is 0.
		/// </summary>
		public int PClient2TransferProgressInPercent
		{
			get
			{
				try
				{
					return Convert.ToInt32((PClient2SizeOfFilesAlreadyTransfered * 100) / PClient2SizeOfFilesToBeTransfered);
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Measures installation as bytes already in the destination against the size of all files.
		/// For example, 300 of 1200 gives 25. Before PSizeOfAllFiles is set it is 0, so the result
		/// is 0.
		/// </summary>
		public int PInstallationProgressInPercent
		{
			get
			{
				try
				{
					return Convert.ToInt32((PSizeOfFilesInDestination * 100) / PSizeOfAllFiles);
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Static, so the subscriber list is shared by every instance of the class and is not tied
		/// to any one manager.
		/// </summary>
		public static ArrayList PSubscriberOfStatusMessagesViaIPC
		{
			get { return _PSubscriberOfStatusMessagesViaIPC; }
			set { _PSubscriberOfStatusMessagesViaIPC = value; }
		}

		/// <summary>
		/// Also static and shared across instances, alongside the subscriber list above.
		/// </summary>
		public static ArrayList PSubscribedStatusMessagesViaIPC
		{
			get { return _PSubscribedStatusMessagesViaIPC; }
			set { _PSubscribedStatusMessagesViaIPC = value; }
		}

		#endregion

		#region events
		/// <summary>
		/// Each client has its own set of four events (progress, one file finished, all files
		/// finished, error), so subscribers choose which client to follow.
		/// </summary>
		public event DTransferProgressChanged EvTransferProgressChangedClient1;

		public event DTransferOfOneFileFinished EvTransferOfOneFileFinishedClient1;

		public event DTransferOfAllFilesFinished EvTransferOfAllFilesFinishedClient1;

		public event DFileTransferError EvFileTransferErrorClient1;

		public event DTransferProgressChanged EvTransferProgressChangedClient2;

		public event DTransferOfOneFileFinished EvTransferOfOneFileFinishedClient2;

		public event DTransferOfAllFilesFinished EvTransferOfAllFilesFinishedClient2;

		public event DFileTransferError EvFileTransferErrorClient2;

		/// <summary>
		/// Installation events are not split by client, unlike the transfer events above.
		/// </summary>
		public event DInstallationProgressChanged EvInstallationProgressChanged;

		public event DInstallationOfOneFileFinished EvInstallationOfOneFileFinished;

		public event DFileInstallationError EvFileInstallationError;

		/// <summary>
		/// These three events use delegate types from JSGItems rather than the transfer delegates.
		/// </summary>
		public event JSGItems.DOneBoolHandler EvSetProgressbarVisibilty;


		public event JSGItems.DOneIntHandler EvRequestApplicationShutdown;

		public event JSGItems.DOneStringHandler EvIPCCommandMessage;
		#endregion

		/// <summary>
		/// Client 1 state starts here. Client 2 repeats the same layout further down, so a change
		/// to one client's fields usually needs the same change in the other's.
		/// </summary>
		private System.Net.WebClient _WebClient1;

		private string _PClient1ErrorMessage;

		/// <summary>
		/// The client 1 error setter signals this event, which lets any thread waiting on a client
		/// 1 file operation continue.
		/// </summary>
		private AutoResetEvent _Client1FileEvent;

		private BackgroundWorker _Client1BWDownloadOrCopyFile;

		/// <summary>
		/// Chooses between an internet source and a local one for client 1's transfers; it is a
		/// separate flag from client 2's.
		/// </summary>
		private bool _Client1UseInternet;

		private bool _Client1FireProgressEvents;

		private bool _Client1FireOneFileTransferFinishedEvent;

		private bool _Client1FireAllFilesTransferedEvent;

		private bool _Client1FireOneFileInstalledEvent;

		private bool _Client1FireAllFilesInstalledEvent;

		/// <summary>
		/// Read by the PClient1ErrorMessage setter to decide whether EvFileTransferErrorClient1 is
		/// raised.
		/// </summary>
		private bool _Client1FireErrorEvent;

		private int _PClient1CountOfFilesToBeTransfered;

		private long _PClient1SizeOfFilesToBeTransfered;

		private int _PClient1CountOfFilesAlreadyTransfered;

		/// <summary>
		/// Numerator of PClient1TransferProgressInPercent; _PClient1SizeOfFilesToBeTransfered above
		/// is its denominator.
		/// </summary>
		private long _PClient1SizeOfFilesAlreadyTransfered;

		private long _PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile;

		private int _PClient1CountOfFilesToBeInstalled;

		private long _PClient1SizeOfFilesToBeInstalled;

		private bool _PClient1CurrentlyInFileOperation;

		/// <summary>
		/// Client 2 state starts here, matching the client 1 fields one for one, except that client
		/// 2 has no count or size of files to be installed.
		/// </summary>
		private WebClient _WebClient2;

		private string _PClient2ErrorMessage;

		/// <summary>
		/// Signaled by the PClient2ErrorMessage setter, in the same way client 1's setter signals
		/// _Client1FileEvent.
		/// </summary>
		private AutoResetEvent _Client2FileTransferEvent;

		private BackgroundWorker _Client2BWDownloadOrCopyFile;

		private bool _Client2UseInternet;

		private bool _Client2FireProgressEvents;

		private bool _Client2FireOneFileTransferFinishedEvent;

		private bool _Client2FireAllFilesTransferedEvent;

		private bool _Client2FireOneFileInstalledEvent;

		private bool _Client2FireAllFilesInstalledEvent;

		/// <summary>
		/// Read by the PClient2ErrorMessage setter to decide whether EvFileTransferErrorClient2 is
		/// raised.
		/// </summary>
		private bool _Client2FireErrorEvent;

		private int _PClient2CountOfFilesToBeTransfered;

		private long _PClient2SizeOfFilesToBeTransfered;

		private int _PClient2CountOfFilesAlreadyTransfered;

		private long _PClient2SizeOfFilesAlreadyTransfered;

		private long _PClient2SizeOfFilesAlreadyTransferedBeforeCurrentFile;

		private bool _PClient2CurrentlyInFileOperation;


		private JSGItems.DCheckAndCreateBasicApplicationDirectories _DCheckAndCreateBasicApplicationDirectories;

		private System.Threading.Timer _CloseTimer;


		public JSIPC PJSIPC;

		private bool _ManifestVerified;

		private bool _PRequiredInstallationManagerIsRunning;

		private bool _PRequiredInstallationManagerInTempDir;

		private bool _PRequiredInstallationManagerInUpdatesDir;

		private bool _PRequiredInstallationManagerInBinDir;

		private bool _PRequiredInstallationManagerIsInLocalSourceDir;

		private int _PCountOfAllFiles;

		/// <summary>
		/// Denominator of PInstallationProgressInPercent. It stays 0 until set, which makes that
		/// property report 0.
		/// </summary>
		private long _PSizeOfAllFiles;

		private int _PCountOfFilesInDestination;

		/// <summary>
		/// Numerator of PInstallationProgressInPercent.
		/// </summary>
		private long _PSizeOfFilesInDestination;

		private int _PCountOfFilesInUpdatesDirectory;

		private long _PSizeOfFilesInUpdatesDirectory;

		private int _PCountOfFilesInStagingDirectory;

		private long _PSizeOfFilesInStagingDirectory;

		private int _PCountOfFilesNotAvailable;

		private long _PSizeOfFilesNotAvailable;

		private bool _PCurrentlyTransfering;

		private bool _PCurrentlyInstalling;

	}
}
