/*
 * Copies or downloads the update files listed in PUpdateItemInfos into the application's updates
 * directory, checks each by size, then checks the whole set against the manifest.
 * StartTransferingFilesToUpdatesDirectory first resolves the manifest, application root and data
 * root paths, using defaults for empty strings. It then gives each eligible item up to two
 * TransferFile attempts and adds to the updates and staging size and count fields. A changed
 * logger executable is copied into the bin directory while the logger process is stopped and then
 * restarted. The manifest moves from the user temp path to the updates directory only after
 * verification passes; otherwise it is deleted from both places. PCurrentlyTransfering stays true
 * while the call runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using Selneto.BaseFramework.Common.Win32;

namespace Selneto.Framework.Common
{
	public partial class JSInstallationManager
	{
		/// <summary>
		/// Returns true only when all three paths exist, VerifyAgainstManifest succeeds, the
		/// missing-file count is zero or less and nothing throws; every other outcome adds to
		/// PErrorMessage or is logged, and returns false.
		/// </summary>
		public bool StartTransferingFilesToUpdatesDirectory(string sFilePathToManifest, string sApplicationRootPath, string sApplicationDataRootPath, Version sAlreadyInstalledVersion, bool sShowDownloadMessages, bool sUseServer1, string sServerName, string sHTTPUsername, string sHTTPPassword, string sDestinationRelativePath)
		{
			// The finally block near the end clears this flag again, even when the body throws.
			this.PCurrentlyTransfering = true;
			bool result;
			string log_FunctionName = "StartTransferingFilesToUpdatesDirectory";
			_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, log_FunctionName, "");
			try
			{
				// Starts optimistic; each failed check below sets it to false and skips the rest
				// of the work.
				result = true;
				// Cleared so that PErrorMessage holds only the messages from this run.
				this.PErrorMessage.Clear();
				string ManifestFilePath = sFilePathToManifest;
				// An empty argument means the default manifest in the user temp path; a null
				// argument throws here, the outer catch handles it and the method returns false.
				if (ManifestFilePath.Equals(""))
				{
					ManifestFilePath = JSGItems.CombinePath(JSGItems.PUserTempPath, "", JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);
				}
				// Runs only if the combined temp-path result above is itself empty.
				if (ManifestFilePath.Equals(""))
				{
					ManifestFilePath = JSGItems.CombinePath(JSGItems.PJSGItems.PAppConfigDirPath, "", JSGItems.PJSGItems.PJSUpdateFileNameOfManifest);
				}
				// With no manifest, nothing is transferred, because verification at the end needs
				// this file.
				if (!File.Exists(ManifestFilePath))
				{
					this.PErrorMessage.Add("Manifest file could not be found.");
					result = false;
				}
				else
				{
					string ApplicationRootPath = sApplicationRootPath;
					// Same empty-string fallback as the manifest path, here to the application
					// directory.
					if (ApplicationRootPath.Equals(""))
					{
						ApplicationRootPath = JSGItems.PJSGItems.PAppDirPath;
					}
					if (!Directory.Exists(ApplicationRootPath))
					{
						this.PErrorMessage.Add("Application root directory does not exist");
						result = false;
					}
					else
					{
						string ApplicationDataRootPath = sApplicationDataRootPath;
						if (ApplicationDataRootPath.Equals(""))
						{
							ApplicationDataRootPath = JSGItems.PJSGItems.PAppDataDirectory;
						}
						if (!Directory.Exists(ApplicationDataRootPath))
						{
							this.PErrorMessage.Add("Application data root directory does not exist");
							result = false;
						}
						else
						{
							_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "AlreadyInstalledVersion = " + sAlreadyInstalledVersion);
							_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "FilePathToManifest      = " + ManifestFilePath);
							_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "ApplicationRootPath     = " + ApplicationRootPath);
							_Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "ApplicationDataRootPath = " + ApplicationDataRootPath);
							// Set again for each item from its StagingSourceDir before
							// TransferFile is called.
							bool UseInternet = false;
							// These per-run transfer counters are zeroed before any item is
							// handled, unlike the updates and staging totals further down, which
							// only grow.
							this._PClient1CountOfFilesAlreadyTransfered = 0;
							this._PClient1SizeOfFilesAlreadyTransfered = 0L;
							this._PClient1SizeOfFilesAlreadyTransferedBeforeCurrentFile = 0L;
							foreach (UpdateItemInfo ItemInfo in this.PUpdateItemInfos)
							{
								// Attempt counter for one item: the while loop allows attempts 0
								// and 1, and a verified transfer sets it to 100 to stop early.
								int LoopCounter = 0;
								// An item qualifies when its Action is CREATE or EXTRACT
								// (case-insensitive), it has one of the six file types, and either
								// ValidUntilVersion is blank or the installed version, cut to two
								// components, is not above it by GetVersionNumber. An item whose
								// ValidUntilVersion equals the installed version's first two parts
								// is still transferred.
								if ((ItemInfo.Action.ToUpperInvariant().Equals("CREATE") || ItemInfo.Action.ToUpperInvariant().Equals("EXTRACT")) && (ItemInfo.ValidUntilVersion.Trim().Equals("") || (!ItemInfo.ValidUntilVersion.Trim().Equals("") && JSGItems.GetVersionNumber(JSGItems.VersionToString(sAlreadyInstalledVersion, 2), 2) <= JSGItems.GetVersionNumber(ItemInfo.ValidUntilVersion.Trim(), 2))) && (ItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFile) || ItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemCompressedFile) || ItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.SystemFileOptional) || ItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFile) || ItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserCompressedFile) || ItemInfo.Type.Equals(UpdateItemInfo.EUpdateEntryType.UserFileOptional)))
								{
									while (LoopCounter <= 1)
									{
										try
										{
											// Items not meant for the updates folder skip the
											// transfer but still reach the logger check below.
											if (ItemInfo.InstallInUpdatesFolder)
											{
												// With no staging directory there is no local copy,
												// so TransferFile is asked to fetch from the server.
												if (ItemInfo.StagingSourceDir.Equals(""))
												{
													UseInternet = true;
												}
												else
												{
													UseInternet = false;
												}
												JSInstallationManager.EFileResultStatus FileResultStatus = JSInstallationManager.EFileResultStatus.Unknown;
												JSGItems.LogImportantStatusMessage(JSGItems.Translate("SM0173") + " (" + ItemInfo.DestinationName + ")");
												// When the destination already exists, the request
												// names DestinationName instead of SourceName. The
												// local target is always SourceName under the
												// updates directory.
												if (ItemInfo.InstallInUpdatesFolder && ItemInfo.DestinationExists)
												{
													FileResultStatus = this.TransferFile(UseInternet, sUseServer1, true, ItemInfo.StagingSourceDir, ItemInfo.DestinationName, sServerName, sDestinationRelativePath, sHTTPUsername, sHTTPPassword, Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, ItemInfo.SourceName), true, 1000, true, true, false, "dummy");
												}
												else
												{
													FileResultStatus = this.TransferFile(UseInternet, sUseServer1, true, ItemInfo.StagingSourceDir, ItemInfo.SourceName, sServerName, sDestinationRelativePath, sHTTPUsername, sHTTPPassword, Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, ItemInfo.SourceName), true, 1000, true, true, false, "dummy");
												}
												// Any other status is only logged below. LoopCounter
												// is not raised to 100, so the item gets its second
												// attempt.
												if (FileResultStatus == JSInstallationManager.EFileResultStatus.FileCopied || FileResultStatus == JSInstallationManager.EFileResultStatus.FileDownloaded)
												{
													try
													{
														FileInfo TransferedFileInfo = null;
														try
														{
															TransferedFileInfo = new FileInfo(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, ItemInfo.SourceName));
														}
														catch
														{
														}
														// A file counts as transferred only if its length
														// equals the manifest Filesize. Otherwise it is
														// deleted and the continue retries. Trace: attempt 0
														// with a wrong size raises the counter to 1; attempt
														// 1 with a wrong size raises it to 2, the loop ends
														// and the file is left absent for verification to
														// report.
														if (TransferedFileInfo != null && TransferedFileInfo.Exists && TransferedFileInfo.Length == ItemInfo.Filesize)
														{
															_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "'" + ItemInfo.SourceName + "' transfered.");
															// Setting attributes to Archive alone drops flags
															// such as read-only. Each local/UTC timestamp pair
															// gets the same value, so the Utc setter, run
															// second, decides the stored time.
															TransferedFileInfo.Attributes = FileAttributes.Archive;
															TransferedFileInfo.CreationTime = ItemInfo.ExpectedFileDatetime;
															TransferedFileInfo.CreationTimeUtc = ItemInfo.ExpectedFileDatetime;
															TransferedFileInfo.LastAccessTime = ItemInfo.ExpectedFileDatetime;
															TransferedFileInfo.LastAccessTimeUtc = ItemInfo.ExpectedFileDatetime;
															TransferedFileInfo.LastWriteTime = ItemInfo.ExpectedFileDatetime;
															TransferedFileInfo.LastWriteTimeUtc = ItemInfo.ExpectedFileDatetime;
															// Ends the retry loop; control still falls through
															// to the totals and the logger check, then the final
															// increment makes it 101.
															LoopCounter = 100;
														}
														else
														{
															try
															{
																File.Delete(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, ItemInfo.SourceName));
															}
															catch
															{
															}
															LoopCounter++;
															// Skips the shared increment at the loop end, so a
															// size mismatch uses up exactly one attempt.
															continue;
														}
														// These totals are not reset in this method, so they
														// add up across calls.
														this._PSizeOfFilesInUpdatesDirectory += ItemInfo.Filesize;
														this._PCountOfFilesInUpdatesDirectory++;
														// An item that had no staging copy now treats the
														// updates directory as its staging source, with the
														// transferred file's UTC write time.
														if (!ItemInfo.StagingExits)
														{
															this._PSizeOfFilesInStagingDirectory += ItemInfo.Filesize;
															this._PCountOfFilesInStagingDirectory++;
															ItemInfo.StagingExits = true;
															ItemInfo.StagingSourceDir = JSGItems.PJSGItems.PAppUpdatesDirPath;
															ItemInfo.StagingSourceDirFileDatetime = TransferedFileInfo.LastWriteTimeUtc;
														}
													}
													catch
													{
													}
												}
												else
												{
													_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Missing transfer " + ItemInfo.SourceName);
												}
											}
											// Handles the logger executable on its own when it has
											// no existing destination. The bin copy is replaced
											// only if IsFileIdentical reports a difference. The
											// break below ends this item's retry loop either way.
											if (ItemInfo.DestinationName.ToUpperInvariant() == JSGItems.PJSGItems.PFileNameOfLoggerApplication.ToUpperInvariant() && !ItemInfo.DestinationExists)
											{
												if (!JSFileHelper.IsFileIdentical(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, ItemInfo.SourceName), Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, ItemInfo.DestinationName), 5))
												{
													// Shutdown is stepwise: first a close command, then
													// a wait of up to 5 seconds in 50 ms polls, then a
													// kill with a second 5-second wait.
													bool loggerWasRunning = JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true);
													if (loggerWasRunning)
													{
														_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Logger is running, signal it to stop.");
														JSGItems.A0100SendCommand(JSGItems.CIPCMessageCommandClose);
														DateTime timeout = DateTime.Now.AddSeconds(5.0);
														while (timeout > DateTime.Now && JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
														{
															JSGItems.Sleep(50, 10, true);
														}
														if (JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
														{
															_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Logger is running, signal it to stop.");
															JSGItems.KillProcess(0, JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true);
															timeout = DateTime.Now.AddSeconds(5.0);
															while (timeout > DateTime.Now && JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
															{
																JSGItems.Sleep(50, 10, true);
															}
															// If even the kill fails, loggerWasRunning is
															// cleared so that no restart is tried.
															if (JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true))
															{
																_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Logger is still running, could not be killed.");
																loggerWasRunning = false;
															}
														}
													}
													// Setting the attribute to Archive clears read-only
													// so the delete can succeed; a failed delete is only
													// logged, and the copy below is then skipped.
													if (File.Exists(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication)))
													{
														try
														{
															_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Logger must be replaced, try to delete existing version in bin directory.");
															FileInfo LoggerFileInfo = null;
															try
															{
																LoggerFileInfo = new FileInfo(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication));
															}
															catch
															{
															}
															if (LoggerFileInfo != null && LoggerFileInfo.Exists)
															{
																LoggerFileInfo.Attributes = FileAttributes.Archive;
															}
															File.Delete(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication));
														}
														catch (Exception ex)
														{
															_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Existing Logger could not be deleted, error : " + ex.Message);
														}
													}
													if (!File.Exists(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication)))
													{
														// File.Copy is called without overwrite, so it runs
														// only after the old file is confirmed gone; a copy
														// error is caught by the attempt-level catch.
														File.Copy(Path.Combine(JSGItems.PJSGItems.PAppUpdatesDirPath, ItemInfo.SourceName), Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, ItemInfo.DestinationName));
														// The logger is restarted only if it was running and
														// stopped properly, then the code waits up to 5
														// seconds for the process to appear.
														if (loggerWasRunning && File.Exists(Path.Combine(JSGItems.PJSGItems.PAppBinDirPath, JSGItems.PJSGItems.PFileNameOfLoggerApplication)))
														{
															JSGItems.PJSGItems.CreateLogger(true, true, ItemInfo.StagingSourceDir, JSGItems.PAuthorizationKey);
															DateTime timeout = DateTime.Now.AddSeconds(5.0);
															while (!JSGItems.IsProcessRunning(JSGItems.PJSGItems.PFileNameOfLoggerApplication, "", true) && timeout > DateTime.Now)
															{
																JSGItems.Sleep(100, 50, true);
															}
														}
													}
												}
												break;
											}
										}
										catch (Exception ex)
										{
											// The error is logged and the increment below counts
											// it as a failed attempt, so a first failure is
											// retried once.
											_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, log_FunctionName + "(1)", ex.Message);
										}
										LoopCounter++;
									}
								}
							}
							// Verification checks the updates directory against the manifest, and
							// the missing-file count must also be zero or less.
							if (this.VerifyAgainstManifest(ManifestFilePath, ApplicationRootPath, ApplicationDataRootPath, JSGItems.PJSGItems.PAppUpdatesDirPath, false, JSInstallationManager.EOptionalUpdatesDownloadStatus.Unknown) && this._PCountOfFilesNotAvailable <= 0)
							{
								_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Update has been verified successfully.");
								FileInfo ManifestFileInfo = null;
								try
								{
									// Any old manifest in the updates directory is unprotected and
									// deleted first, because File.Move fails when the target
									// already exists.
									try
									{
										ManifestFileInfo = new FileInfo(JSGItems.CombinePath(ApplicationRootPath, JSGItems.CAppUpdatesDirName, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest));
										ManifestFileInfo.Attributes = FileAttributes.Archive;
									}
									catch
									{
									}
									File.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
								}
								catch
								{
								}
								try
								{
									ManifestFileInfo = new FileInfo(JSGItems.CombinePath(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
									ManifestFileInfo.Attributes = FileAttributes.Archive;
								}
								catch
								{
								}
								// The move always takes the manifest from the user temp path,
								// whatever path was used for verification; it has no local try, so
								// a failure reaches the outer catch and the method returns false.
								File.Move(JSGItems.CombinePath(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""), JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
								try
								{
									ManifestFileInfo = new FileInfo(JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
									ManifestFileInfo.Attributes = FileAttributes.Archive;
								}
								catch
								{
								}
								_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "Moved manifest from Temp to Updates directory.");
							}
							else
							{
								// The update is demarked by deleting the manifest from both the
								// temp and the updates directory; an exception in the first delete
								// skips the second one, since both share this try.
								try
								{
									_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", "The transfered update could not be verified successfully -> demarking it.");
									if (this._PCountOfFilesNotAvailable > 0)
									{
										_Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "StartTransferingFilesToUpdatesDirectory", this._PCountOfFilesNotAvailable.ToString() + " files are missing.");
									}
									FileInfo ManifestFileInfo = null;
									try
									{
										ManifestFileInfo = new FileInfo(JSGItems.CombinePath(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
										ManifestFileInfo.Attributes = FileAttributes.Archive;
									}
									catch
									{
									}
									File.Delete(JSGItems.CombinePath(JSGItems.PUserTempPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
									try
									{
										ManifestFileInfo = new FileInfo(JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
										ManifestFileInfo.Attributes = FileAttributes.Archive;
									}
									catch
									{
									}
									File.Delete(JSGItems.CombinePath(JSGItems.PJSGItems.PAppUpdatesDirPath, JSGItems.PJSGItems.PJSUpdateFileNameOfManifest, ""));
								}
								catch
								{
								}
								// A translated failure text is added for the caller, next to the
								// debug log entries above.
								this.PErrorMessage.Add(JSGItems.Translate("TM0151"));
								result = false;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Catches any unhandled failure, null arguments and the manifest move among them.
				_Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, log_FunctionName + "(2)", ex.Message);
				result = false;
			}
			finally
			{
				this.PCurrentlyTransfering = false;
			}
			return result;
		}
	}
}
