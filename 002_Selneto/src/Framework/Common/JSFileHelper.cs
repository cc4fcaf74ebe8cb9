using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Management;
using System.Windows.Forms;
using System.Linq;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// Helper class for files
    /// </summary>

    public class JSFileHelper
    {
        #region Common variables

        /// <summary>
        /// Class name
        /// </summary>
        public static string CClassname = "JSFileHelper";
        /// <summary>
        /// Version number
        /// </summary>
        public static string CVersionStr = "01.00.00.00";

        /// <summary>
        /// Transfer protocoll
        /// </summary>
        public enum ETransferProtocol
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Local
            /// </summary>
            Local = 1,
            /// <summary>
            /// HTTP
            /// </summary>
            HTTP = 2,
            /// <summary>
            /// FTP
            /// </summary>
            FTP = 3
        }

        /// <summary>
        /// Data structure to store information about a file.
        /// </summary>
        public struct SFileInfoEntry
        {
            /// <summary>
            /// Filesize is an int, so it holds sizes up to about 2 GB, while FileInfo.Length is a
            /// long.
            /// </summary>
            public string Filename;
            public int Filesize;
            public long FileTimestamp;
        }
        #endregion

        /// <summary>
        /// The constructor only logs; all members of this class are static.
        /// </summary>
        public JSFileHelper()
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, CClassname, "");
        }

        /// <summary>
        /// Protokolliert den Text
        /// </summary>
        /// <param name="sLogMsgType">LogMsgArt</param>
        /// <param name="sLogPriority">Lognachrichtenpriorität</param>
        /// <param name="sMethodname">Methodenname</param>
        /// <param name="sMessage">Nachricht für den Eintrag ins Logfile</param>
        public static void _Log(JSGItems.ELogMsgType sLogMsgType, JSGItems.ELogPriority sLogPriority, String sMethodname, String sMessage)
        {
            // Log failures are shown as an error message instead of being thrown, so logging never
            // breaks the calling operation.
            try
            {
                JSGItems.LogIPC(sLogMsgType, sLogPriority, "<" + CClassname + "." + sMethodname + ">", sMessage, true);
            }
            catch (Exception ex)
            {
                JSGItems.ShowErrorMessage(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Highest, "<" + CClassname + "._Log>", ex.Message);
            }
        }

        /// <summary>
        /// File comparison
        /// </summary>
        /// <param name="sFile1FileInfo">FileInfo of file 1</param>
        /// <param name="sFile2UpdateItemInfo">UpdateItemInfo of file 2</param>
        /// <param name="sToleranzInSecs">Timestamp tolerance in seconds</param>
        /// <returns>True, or False in case of an error or if file doesn't exist</returns>
        public static bool IsFileIdentical(FileInfo sFile1FileInfo, UpdateItemInfo sFile2UpdateItemInfo, int sToleranzInSecs)
        {
            // Compares a local file against expected size and UTC timestamp from an update entry;
            // the update entry's time is used as is, so it has to be in UTC for the tick
            // difference to be meaningful.
            try
            {
                // Log
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Lowest, "IsFileIdentical(1)", "");

                // Only the local file is checked for null; a null update item throws inside the
                // try and ends in the catch, which also returns false.
                if(sFile1FileInfo == null){ return false; }

                // Is same size...
                if (sFile1FileInfo.Length.ToString().Equals(sFile2UpdateItemInfo.Filesize.ToString()))
                {
                    // Compare timestamp with a tolerance of a few seconds
                    if (Math.Abs(sFile1FileInfo.LastWriteTimeUtc.Ticks - sFile2UpdateItemInfo.ExpectedFileDatetime.Ticks) < (sToleranzInSecs * 10000000))   // unit = ticks
                    {
                        // Log
                        _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Lowest, "FileIdentical", "File is identical");
                        return true;
                    }
                }

                if (JSGItems.PDebugmode)
                {
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FileIdentical(1)", "File is different, Size : " + sFile2UpdateItemInfo.Filesize.ToString() + "/" + sFile1FileInfo.Length.ToString() + ", Timestamp : " + sFile2UpdateItemInfo.ExpectedFileDatetime.ToLongTimeString() + "/" + sFile1FileInfo.LastWriteTimeUtc.ToLongTimeString());
                }
                return false;

            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "IsFileIdentical", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// File comparison
        /// </summary>
        /// <param name="sFile1Path">Path of file 1</param>
        /// <param name="sFile2Path">Path of file 2</param>
        /// <param name="sToleranzInSecs">Timestamp tolerance in seconds</param>
        /// <returns>True, or False in case of an error or if a file doesn't exist</returns>
        public static bool IsFileIdentical(string sFile1Path, string sFile2Path, int sToleranzInSecs)
        {
            try
            {
                // Log
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Lowest, "IsFileIdentical(2)", "");
                
                // Both files must exist; a missing or null path returns false without comparing
                // anything.
                if(sFile1Path == null || sFile2Path == null || !File.Exists(sFile1Path) || !File.Exists(sFile2Path)){ return false; }

                FileInfo sFile1FileInfo = new FileInfo(sFile1Path);
                FileInfo sFile2FileInfo = new FileInfo(sFile2Path);

                if (sFile1FileInfo.Exists && sFile2FileInfo.Exists)
                {
                    // Is same size...
                    if (sFile1FileInfo.Length.Equals(sFile2FileInfo.Length))
                    {
                        // Compare timestamp with a tolerance of a few seconds
                        if (Math.Abs(sFile1FileInfo.LastWriteTimeUtc.Ticks - sFile2FileInfo.LastWriteTimeUtc.Ticks) < (sToleranzInSecs * 10000000))   // unit = ticks
                        {
                            return true;
                        }
                    }
                }

                if (JSGItems.PDebugmode)
                {
                    _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FileIdentical(2)", "File is different, Size : " + sFile1FileInfo.Length.ToString() + "/" + sFile2FileInfo.Length.ToString() + ", Timestamp : " + sFile1FileInfo.LastWriteTimeUtc.ToLongTimeString() + "/" + sFile2FileInfo.LastWriteTimeUtc.ToLongTimeString());
                }
                return false;

            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "IsFileIdentical(2)" , ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Check if source timestamp is newer / older then a second one ...
        /// </summary>
        /// <param name="sFile1Path">Path of file 1</param>
        /// <param name="sOperation">Operation to check : <, <=, >=, >, =</param>
        /// <param name="sFile2Path">Path of file 2</param>
        /// <param name="sFile2LastWriteTimeUtc">LastWriteTimeUtc</param>
        /// <param name="sToleranzInSecs">Timestamp tolerance in seconds</param>
        /// <returns>true / false</returns>
        public static bool? FileCompare(string sFile1Path, string sOperation, string sFile2Path, DateTime sFile2LastWriteTimeUtc, int sToleranzInSecs)
        {
            try
            {
                // Log
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Lowest, "FileCompare", "");

                // The existence check only applies when both paths are non-empty; with an empty
                // second path the given sFile2LastWriteTimeUtc is used as the comparison time
                // instead of a file.
                if(!sFile1Path.Equals("") && !sFile2Path.Equals(""))
                {
                    if (!File.Exists(sFile1Path) || !File.Exists(sFile2Path)) { return false; }
                }

                long sFile2TickValue = sFile2LastWriteTimeUtc.Ticks;
                // A non-empty second path always overrides the passed timestamp with the file's
                // own last write time.
                if(!sFile2Path.Equals(""))
                {
                    sFile2TickValue = File.GetLastWriteTimeUtc(sFile2Path).Ticks;
                }

                long sFile1TickValue = File.GetLastWriteTimeUtc(sFile1Path).Ticks;
                long ticksDiff = Math.Abs(File.GetLastWriteTimeUtc(sFile1Path).Ticks - sFile2TickValue);
                long sFile1Ticks = File.GetLastWriteTimeUtc(sFile1Path).Ticks;

                // Timestamp identical?
                if ((sOperation.IndexOf("=") >= 0))
                {
                    if (ticksDiff <= (10000000 * sToleranzInSecs) || sFile1Ticks.Equals(sFile2TickValue))
                    {
                        return true;
                    }
                }

                // "<" and "<=" require file 1 to be older by at least the tolerance; with a 2 s
                // tolerance, 10:00:00 against 10:00:02 is true and against 10:00:01 is false.
                if (sOperation.Equals("<") || sOperation.Equals("<="))
                {
                    return sFile1Ticks + (sToleranzInSecs * 10000000) <= sFile2TickValue;
                }
                else if (sOperation.Equals(">") || sOperation.Equals(">="))
                {
                    return sFile1Ticks >= sFile2TickValue + (sToleranzInSecs * 10000000);
                }
            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "FileCompare", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Read a line of a file
        /// </summary>
        /// <param name="FilePath">Path of file</param>
        /// <param name="LineNumber">LineNumber with valid value from 1...n</param>
        /// <returns>Line from file or "" in case of an error</returns>
        public static string FileReadLine(string FilePath, int LineNumber)
        {
            try
            {
                // Log
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FileReadLine", "");

                if (File.Exists(FilePath))
                {
                    string[] sTxtArr = File.ReadAllLines(FilePath);
                    // LineNumber is 1-based; 0, negative or past the last line give "" just like a
                    // missing file, so an empty line in the file and an error cannot be told
                    // apart.
                    if (LineNumber > 0 && LineNumber <= sTxtArr.Length)
                    {
                        return sTxtArr[LineNumber - 1];
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "FileReadLine", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Remove files and empty files in directory
        /// </summary>
        /// <param name="sDirectory">Directory</param>
        /// <param name="sFileExtension">File extension</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool RemoveFilesInDirectory(string sDirectory, string sFileExtension)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "RemoveFilesInDirectory", ""); 
                if (!Directory.Exists(sDirectory)) { return false; }

                string[] sItemsArr;

                sItemsArr = Directory.GetFileSystemEntries(sDirectory);

                foreach (string item in sItemsArr)
                {
                    // Subdirectories are skipped; only files directly in sDirectory are removed.
                    if (!Directory.Exists(item))
                    {
                        // An extension of "*" or "" deletes every file; otherwise the match
                        // ignores case and a leading dot, so "txt", ".txt" and "TXT" all match
                        // "a.Txt".
                        if (!sFileExtension.Equals("*") && !sFileExtension.Equals(""))
                        {
                            if (!Path.GetExtension(item).ToUpperInvariant().Equals("." + sFileExtension.ToUpperInvariant().TrimStart('.')))
                            {
                                continue;
                            }
                        }

                        var fileInfo = new FileInfo(item);
                        // Resetting attributes to Archive clears ReadOnly, Hidden and System, so
                        // File.Delete does not fail on read-only files.
                        fileInfo.Attributes = FileAttributes.Archive;
                        // A failed delete stops the loop and returns false, leaving the files
                        // already deleted gone.
                        File.Delete(item);
                    }
                }
                return true;

            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "RemoveFilesInDirectory", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Get file size in bytes
        /// </summary>
        /// <param name="sFilePath">Path of file</param>
        /// <returns>Size in bytes or -1 in case of an error</returns>
        public static long GetFileSize(string sFilePath)
        {
            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Lowest, "GetFileSize", "");

                FileInfo fileToWorkWith = new FileInfo(sFilePath);

                // A FileInfo is always created or an exception is thrown, so the null test never
                // decides; a missing file returns -1.
                if (fileToWorkWith != null && fileToWorkWith.Exists)
                {
                    return fileToWorkWith.Length;   // Length in bytes
                }

                return -1;
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "GetFileSize", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Write a string to file
        /// </summary>
        /// <param name="sString">String to write</param>
        /// <param name="sFilePath">Path of file</param>
        /// <returns>True, or False in case of an error</returns>
        public static Boolean WriteStringToFile(String sString, String sFilePath)
        {
            Boolean Success = false;

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Lowest, "WriteStringToFile", "");
                StreamWriter writer = null;

                if (File.Exists(sFilePath))
                {
                    // An existing file is appended to, a missing one is created; either way one
                    // line with a trailing newline is written.
                    writer = new StreamWriter(sFilePath, true);
                }
                else
                {
                    writer = new StreamWriter(sFilePath);
                }

                if (writer != null)
                {
                    writer.WriteLine(sString);
                    // The writer is only closed on success; an exception during WriteLine leaves
                    // the file handle to the finalizer.
                    writer.Close();
                    Success = true;
                }
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "WriteStringToFile", ex.Message);
            }

            return Success;
        }

        /// <summary>
        /// Read a string from file
        /// </summary>
        /// <param name="sFilePath">Path of file</param>
        /// <returns>Content of file or empty string in case of an error</returns>
        public static String ReadStringFromFile(String sFilePath)
        {
            string Content = "";

            try
            {
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Lowest, "ReadStringFromFile", "");
                StreamReader reader = null;

                if (File.Exists(sFilePath))
                {
                    // The second argument enables byte order mark detection, so the encoding
                    // follows the file's BOM and otherwise uses UTF-8.
                    reader = new StreamReader(sFilePath, true);
                }

                if (reader != null)
                {
                    Content = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "ReadStringFromFile", ex.Message);
            }

            // A missing file and a read failure both return "", the same as an empty file.
            return Content;
        }

        /// <summary>
        /// Gets all the file lines
        /// </summary>
        /// <param name="FilePath">Path of file</param>
        /// <returns>All lines or null in case of an error</returns>
        public static string[] FileReadAllLines(string FilePath)
        {
            string[] sTxtArr = null;

            try
            {
                // Log
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FileReadAllLines", "");

                if (File.Exists(FilePath))
                {
                    sTxtArr = File.ReadAllLines(FilePath);
                }
            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "FileReadAllLines", ex.Message);
            }

            // Returns null both for a missing file and for a read error, but an empty array for an
            // existing empty file.
            return sTxtArr;
        }

		/// <summary>
        /// Create file
        /// </summary>
        /// <param name="sCompleteFilePath">Directory and Filename</param>
        /// <param name="sContentLines">Content of file</param>
        /// <param name="sDeleteExisting">True : If exists, delete existing</param>
		/// <param name="sAppend">True : Append</param>
        /// <param name="sEncoding">e.g. Encoding.Default</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool CreateFile(string sCompleteFilePath, string[] sContentLines, bool sDeleteExisting, bool sAppend, Encoding sEncoding)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "CreateFile", "");

            try
            {
                if (File.Exists(sCompleteFilePath))
                {
                    if (sDeleteExisting)
                    {
                        File.Delete(sCompleteFilePath);
                    }
                    // With sDeleteExisting false and sAppend false an existing file is left
                    // untouched and false is returned; with sAppend true the lines are added to
                    // the end.
                    if (File.Exists(sCompleteFilePath) && !sAppend){ return false; }
                }

                // The constructor either returns a writer or throws, so the false return below is
                // not reached in practice.
                StreamWriter writer = new StreamWriter(sCompleteFilePath, sAppend, sEncoding);

                if (writer != null)
                {
                    // A null sContentLines throws and is reported as false; an empty array writes
                    // nothing but still creates the file.
                    foreach (string lieNewEntity in sContentLines)
                    {
                        writer.WriteLine(lieNewEntity);
                    }
                    writer.Close();
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "CreateFile", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Replace a line in a file
        /// </summary>
        /// <param name="sCompleteFilePath">Directory and Filename</param>
        /// <param name="sLineIndex">Line index 0...n</param>
        /// <param name="sNewLineContent">Content to replace</param>
        /// <param name="sEncoding">e.g. Encoding.Default</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool ReplaceLineInFile(string sCompleteFilePath, int sLineIndex, string sNewLineContent, Encoding sEncoding)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "ReplaceLineInFile", "");

            try
            {
                if (!File.Exists(sCompleteFilePath)) { return false; }

                ArrayList sContentLines = new ArrayList();

                // Read file
                using (StreamReader reader = new StreamReader(sCompleteFilePath, sEncoding))
                {
                    try
                    {
                        // Read file
                        int i = 0;
                        // sLineIndex is 0-based here, unlike FileReadLine; an index past the last
                        // line replaces nothing and the file is rewritten unchanged.
                        while (!reader.EndOfStream)
                        {
                            if (i == sLineIndex)
                            {
                                // The original line is read and discarded so the reader stays
                                // aligned with the line counter.
                                reader.ReadLine();
                                sContentLines.Add(sNewLineContent);
                            }
                            else
                            {
                                sContentLines.Add(reader.ReadLine());
                            }
                            i++;
                        }
                    }
                    catch{ return false; }
                        
                    // Close Reader
                    reader.Close();
                }

                // Error ?
                if(sContentLines.Count <=0)
                {
                    return false;
                }

                // Convert to a string array
                string[] sArrStrings = new string[sContentLines.Count];
                for(int i=0; i < sContentLines.Count; i++)
                {
                    sArrStrings[i] = (string)sContentLines[i];
                }

                // Pauses before rewriting; the reader has already been closed, so the file is free
                // to be deleted and recreated by CreateFile.
                JSGItems.Sleep(300, 10, false);

                // Write file
                return CreateFile(sCompleteFilePath, sArrStrings, true, false, sEncoding);
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "ReplaceLineInFile", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Create lock file -> If the file is not able to open, other proccesses couldn't access the file
        /// </summary>
        /// <param name="sCompleteFilePath">Directory and Filename</param>
        /// <returns>FileStream or null in case of an error</returns>
        public static FileStream CreateLockFile(string sCompleteFilePath)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "CreateLockFile", "");

            try
            {
                // An existing lock file is deleted first; if another process still holds it open
                // the delete fails silently and CreateNew below throws, so null is returned.
                if (File.Exists(sCompleteFilePath))
                {
                    try { File.Delete(sCompleteFilePath); }
                    catch { }
                }

                // FileMode.CreateNew with the default share mode; while the returned stream stays
                // open, other processes cannot open the file. The caller owns the stream and must
                // dispose it to release the lock.
                FileStream lockFile = new FileStream(sCompleteFilePath, FileMode.CreateNew);

                if (lockFile != null)
                {
                    return lockFile;
                }

                return null;
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Lowest, "CreateLockFile", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Checks for a existing directory on a FTP server.
        /// </summary>
        /// <param name="sServerName">FTP server name</param>
        /// <param name="sFTPUsername">FTP login username</param>
        /// <param name="sFTPPassword">FTP login password</param>
        /// <param name="sDestinationRelativePath">Remote directory path for example : 'home/www/ea', Null or "" is root directory</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool FTPRemoteDirectoryExists(string sServerName, string sFTPUsername, string sFTPPassword, string sDestinationRelativePath)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FTPRemoteDirectoryExists", "");
            bool success = false;
            FtpWebRequest req = null;
            try
            {
                string HOST = "ftp://"; // only ftp !!!
                string address = sServerName.TrimEnd('/');
                // An empty path gives the server root.
                string uristr = HOST + address + "/" + sDestinationRelativePath.TrimEnd('/');
                req = (FtpWebRequest)WebRequest.Create(uristr);
                req.Credentials = new NetworkCredential(sFTPUsername, sFTPPassword);
                // Timeout is in milliseconds, so each request waits at most 20 seconds for a
                // response.
                req.Timeout = 20000;
                // NLST is a directory listing; any response counts as existing, any error (missing
                // directory, login failure, timeout) as not existing.
                req.Method = "NLST";

                WebResponse resp;
                using (resp = req.GetResponse())
                {
                    success = true;
                }
            }
            catch (Exception ex) 
            { 
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FTPRemoteDirectoryExists", ex.Message);
            }
            finally
            {
                // Abort releases the connection; the empty catch covers the case where req is
                // still null because URI creation failed.
                try { req.Abort(); }
                catch { }
            }
            return success;
        }

        /// <summary>
        /// Create a new directory on FTP site and checks if new directory exists
        /// </summary>
        /// <param name="sServerName">FTP server name</param>
        /// <param name="sFTPUsername">FTP login username</param>
        /// <param name="sFTPPassword">FTP login password</param>
        /// <param name="sDestinationRelativePath">Remote directory path for example : 'home/www/ea'</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool FTPCreateRemoteDirectory(string sServerName, string sFTPUsername, string sFTPPassword, string sDestinationRelativePath)
        {
            // Log
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FTPCreateRemoteDirectory", "");

            FtpWebRequest req = null;
            try
            {
                string HOST = "ftp://"; // only ftp !!!
                string address = sServerName.TrimEnd('/');
                string uristr = HOST + address + "/" + sDestinationRelativePath.TrimEnd('/');
                req = (FtpWebRequest)WebRequest.Create(uristr);
                req.Credentials = new NetworkCredential(sFTPUsername, sFTPPassword);
                req.Timeout = 20000;
                // MKD creates only the last path segment; the parent directories have to exist
                // already.
                req.Method = "MKD";

                WebResponse resp;
                using (resp = req.GetResponse())
                {
                }
            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FTPCreateRemoteDirectory", ex.Message);
            }
            finally
            {
                try { req.Abort(); }
                catch { }
            }
            // The result comes from a fresh NLST check, so a directory that already existed and
            // made MKD fail still yields true.
            return FTPRemoteDirectoryExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath);
        }

        /// <summary>
        /// Remove a directory on FTP site and checks if directory doesn't exist anymore
        /// </summary>
        /// <param name="sServerName">FTP server name</param>
        /// <param name="sFTPUsername">FTP login username</param>
        /// <param name="sFTPPassword">FTP login password</param>
        /// <param name="sDestinationRelativePath">Remote directory path for example : 'home/www/ea'</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool FTPRemoveRemoteDir(string sServerName, string sFTPUsername, string sFTPPassword, string sDestinationRelativePath)
        {
            // Log
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FTPRemoveRemoteDir", "");
            bool success = false;
            FtpWebRequest req = null;
            try
            {
                string HOST = "ftp://"; // only ftp !!!
                string address = sServerName.TrimEnd('/');
                string uristr = HOST + address + "/" + sDestinationRelativePath.TrimEnd('/');
                req = (FtpWebRequest)WebRequest.Create(uristr);
                req.Credentials = new NetworkCredential(sFTPUsername, sFTPPassword);
                req.Timeout = 20000;
                // RMD is only checked afterwards; an error from the server, such as a non-empty
                // directory, lands in the catch and returns false.
                req.Method = "RMD";

                WebResponse resp;
                using (resp = req.GetResponse())
                {
                    return !FTPRemoteDirectoryExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath);
                }
            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FTPRemoveRemoteDir", ex.Message);
            }
            finally
            {
                try { req.Abort(); }
                catch { }
            }
            return success;
        }

        /// <summary>
        /// Delete a file on FTP site and checks is file is weg existing
        /// </summary>
        /// <param name="sServerName">FTP server name</param>
        /// <param name="sFTPUsername">FTP login username</param>
        /// <param name="sFTPPassword">FTP login password</param>
        /// <param name="sDestinationRelativePath">Remote directory path for example : 'home/www/ea'</param>
        /// <param name="sFilename">Filename to delete</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool FTPDeleteFile(string sServerName, string sFTPUsername, string sFTPPassword, string sDestinationRelativePath, string sFilename)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FTPDeleteFile", "");
            bool success = false;
            FtpWebRequest req = null;
            try
            {
                string HOST = "ftp://"; // only ftp !!!
                string address = sServerName.TrimEnd('/');
                string uristr = HOST + address + "/" + sDestinationRelativePath.TrimEnd('/') + "/" + sFilename;
                req = (FtpWebRequest)WebRequest.Create(uristr);
                req.Credentials = new NetworkCredential(sFTPUsername, sFTPPassword);
                // No timeout is set here, so the request uses the FtpWebRequest default.
                req.Method = "DELE";

                WebResponse resp;
                using (resp = req.GetResponse())
                {
                    // Checking if file exists ?
                    success = !FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sFilename);
                }
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FTPDeleteFile", ex.Message);
            }
            finally
            {
                req.Abort();
            }
            return success;
        }

        /// <summary>
        /// Checks if a file exists on FTP site
        /// </summary>
        /// <param name="sServerName">FTP server name</param>
        /// <param name="sFTPUsername">FTP login username</param>
        /// <param name="sFTPPassword">FTP login password</param>
        /// <param name="sDestinationRelativePath">Remote directory path for example : 'home/www/ea'</param>
        /// <param name="sFilename">Filename to check</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool FTPFileExists(string sServerName, string sFTPUsername, string sFTPPassword, string sDestinationRelativePath, string sFilename)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FTPFileExists", "");
            bool Success = false;
            FtpWebRequest req = null;
            try
            {
                string HOST = "ftp://"; // only ftp !!!
                string address = sServerName.TrimEnd('/');
                string uristr = HOST + address + "/" + sDestinationRelativePath.TrimEnd('/') + "/" + sFilename;
                req = (FtpWebRequest)WebRequest.Create(uristr);
                req.Credentials = new NetworkCredential(sFTPUsername, sFTPPassword);
                req.Timeout = 20000;
                // MDTM asks for the file's modification time; a reply means the file exists. Only
                // WebException is caught, so other errors propagate to the caller.
                req.Method = "MDTM";

                WebResponse resp;
                using (resp = req.GetResponse())
                {
                    Success = true;
                }
            }
            catch (WebException ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FTPFileExists", ex.Message);
            }
            finally
            {
                try { req.Abort(); }
                catch { }
            }
            return Success;
        }

        /// <summary>
        /// Renames a file on FTP site and checks new filename exists
        /// </summary>
        /// <param name="sServerName">FTP server name</param>
        /// <param name="sFTPUsername">FTP login username</param>
        /// <param name="sFTPPassword">FTP login password</param>
        /// <param name="sDestinationRelativePath">Remote directory path for example : 'home/www/ea'</param>
        /// <param name="sOldFilename">Filename to rename</param>
        /// <param name="sNewFilename">New filename</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool FTPFileRename(string sServerName, string sFTPUsername, string sFTPPassword, string sDestinationRelativePath, string sOldFilename, string sNewFilename)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FTPFileRename", "");
            bool Success = false;
            FtpWebRequest req = null;
            try
            {
                // The rename is only tried if the old name exists; otherwise false is returned
                // without contacting the server further.
                if (FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sOldFilename))
                {
                    string HOST = "ftp://"; // only ftp !!!
                    string address = sServerName.TrimEnd('/');
                    string uristr = HOST + address + "/" + sDestinationRelativePath.TrimEnd('/') + "/" + sOldFilename;
                    req = (FtpWebRequest)WebRequest.Create(new Uri(uristr));
                    req.Credentials = new NetworkCredential(sFTPUsername, sFTPPassword);
                    req.KeepAlive = false;
                    req.Timeout = 20000;
                    req.UseBinary = true;
                    // RenameTo is a bare name, so the file stays in the same remote directory.
                    req.RenameTo = sNewFilename;
                    req.Method = "RENAME";

                    WebResponse resp;
                    using (resp = req.GetResponse())
                    {
                        Success = true;
                    }

                    req.Abort();
                }
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FTPFileRename", ex.Message);
            }
            finally
            {
                try { req.Abort(); }
                catch { }
            }
            return Success;
        }
        
        /// <summary>
        /// Upload a source stream to FTP
        /// </summary>
        /// <param name="sServerName">FTP server name</param>
        /// <param name="sFTPUsername">FTP login username</param>
        /// <param name="sFTPPassword">FTP login password</param>
        /// <param name="sDestinationRelativePath">Remote directory path for example : 'home/www/ea'</param>
        /// <param name="sDestinationFilename">Remote filename</param>
        /// <param name="sSourceStream">Source stream to upload</param>
        /// <param name="sCreateMissingDirectories">True : Try to create missing dir</param>
        /// <param name="sDeleteExistingFile">True : Delete existing file before upload</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool FTPUploadStream(string sServerName, string sFTPUsername, string sFTPPassword, string sDestinationRelativePath, string sDestinationFilename, Stream sSourceStream, bool sCreateMissingDirectories, bool sDeleteExistingFile)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FTPUploadStream", "");

            try
            {
                // The temporary name is the current tick count followed by an underscore and the
                // target name, so with 638000000000000000 ticks and "app.zip" the upload first
                // lands as "638000000000000000_app.zip" and only becomes "app.zip" through the
                // rename at the end.
                string sTempFilename = DateTime.Now.Ticks.ToString();
                string ftpURL = "ftp://" + sServerName.TrimEnd('/') + "/" + sDestinationRelativePath.TrimEnd('/') + "/" + sTempFilename + "_" + sDestinationFilename;

                if (sSourceStream == null)
                {
                    return false;
                }

                // Remote Directory exists ?
                if (!FTPRemoteDirectoryExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath))
                {
                    // Try to create remote directory
                    if (!sCreateMissingDirectories)
                    {
                        return false;
                    }
                    if (!FTPCreateRemoteDirectory(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath))
                    {
                        return false;
                    }
                }

                // Check for existing temporary file ?
                if (FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sTempFilename + "_" + sDestinationFilename))
                {
                    if (!sDeleteExistingFile)
                    {
                        return false;
                    }
                    else
                    {
                        if (!FTPDeleteFile(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sTempFilename + "_" + sDestinationFilename))
                        {
                            return false;
                        }
                    }
                }

                // Check for existing destination file ?
                if (FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sDestinationFilename))
                {
                    if (!sDeleteExistingFile)
                    {
                        return false;
                    }
                    else
                    {
                        if (!FTPDeleteFile(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sDestinationFilename))
                        {
                            return false;
                        }
                    }
                }

                // Get the request object.
                FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(new Uri(ftpURL));

                // Set credentials
                ftpRequest.Credentials = new NetworkCredential(sFTPUsername, sFTPPassword);

                ftpRequest.KeepAlive = false;
                ftpRequest.Timeout = 20000;

                // Specify the command to be executed.
                ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;

                // Specify data transfer type.
                ftpRequest.UseBinary = true;

                // Notify the server about the size of the uploaded file
                ftpRequest.ContentLength = sSourceStream.Length;

                // The buffer size is set to 2kb
                int buffLength = 2048;
                byte[] buff = new byte[buffLength];

                // Get a request stream
                Stream strm = ftpRequest.GetRequestStream();

                // Stream is a local Stream
                int contentLen = sSourceStream.Read(buff, 0, buffLength);

                // Try to upload file
                while (contentLen != 0)
                {
                    // Write Content from the file stream to the FTP Upload Stream
                    strm.Write(buff, 0, contentLen);
                    contentLen = sSourceStream.Read(buff, 0, buffLength);
                }

                // Close the streams
                strm.Close();
                strm.Dispose();

                // The caller's stream is closed and disposed here, so it cannot be reused after a
                // successful transfer; on an exception it stays open.
                sSourceStream.Close();
                sSourceStream.Dispose();

                // Rename by removing tempaorary prefix and check for success ...
                if (FTPFileRename(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sTempFilename + "_" + sDestinationFilename, sDestinationFilename))
                {
                    return FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sDestinationFilename);
                }  
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FTPUploadStream", ex.Message);
            }

            // Reached after an exception or a failed rename; the result then depends only on
            // whether a file with the final name is present on the server, not on whether this
            // upload wrote it.
            return FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sDestinationFilename);
        }

        /// <summary>
        /// Upload a file to a FTP server
        /// </summary>
        /// <param name="sServerName">FTP server name</param>
        /// <param name="sFTPUsername">FTP login username</param>
        /// <param name="sFTPPassword">FTP login password</param>
        /// <param name="sDestinationRelativePath">Remote directory path for example : 'home/www/ea'</param>
        /// <param name="sDestinationFilename">Remote filename</param>
        /// <param name="sCompleteSourceFilePath">Source file path</param>
        /// <param name="sCreateMissingDirectories">True : Try to create missing dir</param>
        /// <param name="sDeleteExistingFile">True : Delete existing file before upload</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool FTPUploadFile(string sServerName, string sFTPUsername, string sFTPPassword, string sDestinationRelativePath, string sDestinationFilename, string sCompleteSourceFilePath, bool sCreateMissingDirectories, bool sDeleteExistingFile)
        {
            _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "FTPUploadFile", "");
            bool Success = false;
            FtpWebRequest req = null;
            try
            {
                // Check for existing source file ?
                if (!File.Exists(sCompleteSourceFilePath))
                {
                    return false;
                }

                // Remote Directory exists ?
                if (!FTPRemoteDirectoryExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath))
                {
                    // Try to create remote directory
                    if (!sCreateMissingDirectories)
                    {
                        return false;
                    }
                    if (!FTPCreateRemoteDirectory(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath))
                    {
                        return false;
                    }
                }

                // Create source FileInfo
                FileInfo fileInfo = new FileInfo(sCompleteSourceFilePath);

                // Build remote URI
                string sTempFilename = DateTime.Now.Ticks.ToString();
                // Unlike the stream upload, this URL keeps the server name as given and also
                // strips leading slashes from the path, while the existence, delete and rename
                // helpers build their own URLs without the leading trim.
                string ftpURL = "ftp://" + sServerName + "/" + sDestinationRelativePath.TrimStart('/').TrimEnd('/') + "/" + sTempFilename + "_" + sDestinationFilename;

                // Check for existing temporary file ?
                if (FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sTempFilename + "_" + sDestinationFilename))
                {
                    if (!sDeleteExistingFile)
                    {
                        return false;
                    }
                    else
                    {
                        if (!FTPDeleteFile(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sTempFilename + "_" + sDestinationFilename))
                        {
                            return false;
                        }
                    }
                }

                // Check for existing destination file ?
                if (FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sDestinationFilename))
                {
                    if (!sDeleteExistingFile)
                    {
                        return false;
                    }
                    else
                    {
                        if (!FTPDeleteFile(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sDestinationFilename))
                        {
                            return false;
                        }
                    }
                }

                // Get the request object.
                req = (FtpWebRequest)WebRequest.Create(new Uri(ftpURL));

                // Set credentials
                req.Credentials = new NetworkCredential(sFTPUsername, sFTPPassword);

                req.KeepAlive = false;
                req.Timeout = 20000;

                // Specify the command to be executed.
                req.Method = WebRequestMethods.Ftp.UploadFile;

                // Specify data transfer type.
                req.UseBinary = true;

                // Notify the server about the size of the uploaded file
                req.ContentLength = fileInfo.Length;

                // The buffer size is set to 4kb
                int buffLength = 4096;
                byte[] buff = new byte[buffLength];

                // Opens a file to read
                FileStream fs = fileInfo.OpenRead();
                // Get a request stream
                Stream strm = req.GetRequestStream();
                // Stream is a local Stream
                int contentLen = fs.Read(buff, 0, buffLength);
                // Try to upload file
                while (contentLen != 0)
                {
                    // Write Content from the file stream to the FTP Upload Stream
                    strm.Write(buff, 0, contentLen);
                    contentLen = fs.Read(buff, 0, buffLength);
                }

                // Close the streams
                strm.Close();
                strm.Dispose();
                fs.Close();
                fs.Dispose();

                // Rename by removing tempaorary prefix and check for success ...
                if (FTPFileRename(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sTempFilename + "_" + sDestinationFilename, sDestinationFilename))
                {
                    return FTPFileExists(sServerName, sFTPUsername, sFTPPassword, sDestinationRelativePath, sDestinationFilename);
                }
            }
            catch (Exception ex)
            {
                _Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "FTPUploadFile", ex.Message);
            }
            finally
            {
                if (req != null) { req.Abort(); }
            }

            // Success is never set to true, so every path that does not return from inside the try
            // reports false, even if the final file is present.
            return Success;
        }

        /// <summary>
        /// Get a save filename
        /// </summary>
        /// <param name="filename">Desired filename</param>
        /// <returns>Safe filename</returns>
        public static string GetSafeFilename(string filename)
        {
            // Every invalid file name character is replaced by an underscore, so "a:b?c" becomes
            // "a_b_c"; a null filename throws.
            return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Create a directory
        /// </summary>
        /// <param name="sDirectoryPath">Directory path</param>
        /// <param name="sDropExistingAndSubDirsBefore">True : Drop existing and sub directories before</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool CreateDirectory(string sDirectoryPath, bool sDropExistingAndSubDirsBefore = false)
        {
            try
            {
                // Log
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "CreateDirectory", "");

                // Directory exists ?
                if (Directory.Exists(sDirectoryPath))
                {
                    // Remove existing directory and all sub directories
                    if (sDropExistingAndSubDirsBefore)
                    {
                        // Deletes the whole tree before recreating it, so all existing content is
                        // lost when the flag is set.
                        Directory.Delete(sDirectoryPath, true);
                        Directory.CreateDirectory(sDirectoryPath);
                    }
                }
                else
                {
                    Directory.CreateDirectory(sDirectoryPath);
                }

                return Directory.Exists(sDirectoryPath);
            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "CreateDirectory", ex.Message);
                // Even after an exception the result reflects whether the directory exists, so a
                // failed delete of an existing tree can still return true.
                return Directory.Exists(sDirectoryPath);
            }
        }

        /// <summary>
        /// Get the directory size size in bytes
        /// </summary>
        /// <param name="sDirectoryPath">Directory path</param>
        /// <param name="sIncludeSubDirectories">True : With sub directories ?</param>
        /// <returns>Size in bytes or -1 in case of an error</returns>
        public static double GetDirectorySize(string sDirectoryPath, bool sIncludeSubDirectories)
        {
            try
            {
                // Log
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Lowest, "GetDirectorySize", "");

                DirectoryInfo directoryInfo = new DirectoryInfo(sDirectoryPath);

                // Summed as a double so large trees do not need a long; a size of -1 means an
                // error anywhere in the tree.
                double DirectorySize = 0;

                // Sizeof files
                foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                {
                    DirectorySize = DirectorySize + fileInfo.Length;
                }

                if (sIncludeSubDirectories)
                {
                    // Sizeof sub directories
                    foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
                    {
                        // Recurses into each subdirectory; a -1 from a failed subdirectory is
                        // added to the total rather than reported on its own.
                        DirectorySize = DirectorySize + GetDirectorySize(subDirectoryInfo.FullName, sIncludeSubDirectories);
                    }
                }

                return DirectorySize;   // Size in bytes
            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "GetDirectorySize", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Copy a directory
        /// </summary>
        /// <param name="sourceDir">Source</param>
        /// <param name="destDir">Destination</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool CopyDirectory(string sourceDir, string destDir)
        {
            try
            {
                // Log
                _Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Low, "CopyDirectory", "");

                // Same ?
                if (sourceDir.Equals(destDir)) { return true; }

                // Appends a separator so file names can be concatenated directly; an empty destDir
                // throws here and returns false.
                if (destDir[destDir.Length - 1] != Path.DirectorySeparatorChar)
                    destDir += Path.DirectorySeparatorChar;

                // Create destination as directory
                if (!Directory.Exists(destDir))
                    CreateDirectory(destDir, false);

                String[] fileEntries = Directory.GetFileSystemEntries(sourceDir);
                foreach (string item in fileEntries)
                {
                    // Sub directory ?
                    if (Directory.Exists(item))
                    {
                        if (!CopyDirectory(item, destDir + Path.GetFileName(item))) { return false; }
                    }

                    else
                    {
                        // Existing files are overwritten, and the copy's attributes are reset to
                        // Archive so it does not stay read-only or hidden.
                        File.Copy(item, destDir + Path.GetFileName(item), true);
                        var fileInfo = new FileInfo(destDir + Path.GetFileName(item));
                        fileInfo.Attributes = FileAttributes.Archive;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Log
                _Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "CopyDirectory", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Delete sub directories
        /// Exceptions ignored by design
        /// </summary>
        /// <param name="sourceDir">Source directory</param>
        /// <returns>True, or False in case of an error</returns>
        public static bool RemoveSubDirectories(string sourceDir)
        {
            // Listed outside the try, so a missing sourceDir throws to the caller instead of
            // returning false.
            String[] fileEntries = Directory.GetDirectories(sourceDir);

            try
            {
                if (fileEntries == null || fileEntries.Length.Equals(0))
                {
                    return true;
                }

                foreach (string item in fileEntries)
                {
                    Directory.Delete(item, true);
                }
            }
            catch (Exception)
            {
            }

            fileEntries = Directory.GetDirectories(sourceDir);
            if (fileEntries != null)
            {
                // True only if no subdirectory is left; files in sourceDir itself are kept and do
                // not matter.
                return fileEntries.Length.Equals(0);
            }

            return true;
        }

        /// <summary>
        /// Get free space on the drive in bytes
        /// </summary>
        /// <param name="sDriveName">Drive</param>
        /// <returns>Free space in bytes or -1 in case of an error</returns>
        public static long GetTotalFreeSpaceInBytes(string sDriveName)
        {
            try
            {
                foreach (System.IO.DriveInfo di in System.IO.DriveInfo.GetDrives())
                {
                    // Drive names must match exactly as DriveInfo reports them, for example "C:\\"
                    // with the trailing backslash; "C:" does not match and gives -1.
                    if (di.IsReady && (di.Name == sDriveName))
                        return di.TotalFreeSpace;
                }
                // -1 means no ready drive with that name was found.
                return -1;
            }
            catch
            {
                return -1;
            }
        }
    }
}
