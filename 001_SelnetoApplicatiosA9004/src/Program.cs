/*
 * Builds and runs a temporary batch file of netsh commands that open inbound firewall ports for
 * one application to the local subnet. Main takes an application name, a protocol and a
 * comma-separated port list, and checks the name, the protocol and each port with IsPlainToken. It
 * counts and splits the list with CountOccurences and GiveStringElement, and CountOccurences uses
 * GiveRestOfString. The command syntax depends on the OS version: the older netsh firewall form
 * for WinXP and Vista, advfirewall for the rest. The batch file is written, run hidden, waited on
 * and then deleted, and any exception ends the program without output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Selneto.Framework.Common;

namespace Selneto.Applicatios.A9004
{
    class Program
    {
        /// <summary>
        /// Exits at once when fewer than three arguments are given, and ignores any arguments after
        /// the third.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                // Check argument counts for invalid arg values.
                if (args == null || args.Length < 3)
                    return;

                string tmpBatName = "";

                // Getting parameters.
                string Application = args[0];
                //Protocol "Tcp" or "Udp"
                string Protocol = args[1];
                // Ports are expected as a comma-separated list such as "80,443". The trim below
                // drops trailing commas, so "80,443," gives the same result.
                string PortList = args[2];

                if (!IsPlainToken(Application) || !IsPlainToken(Protocol))
                    return;

                // Remove trailing comma if any.
                string localPortList = PortList.TrimEnd(',');
                string localPort = "";

                // A list made only of commas or spaces ends here. For example, ",," trims to ""
                // and " " trims to "".
                if (localPortList.Trim().Equals(""))
                    return;

                // Revert trim ... who cares....
                localPortList += ",";


                // Counting port numbers from list...
                int portCount = CountOccurences(localPortList, ",");

                //what is the OS ?
                OperatingSystemVersion aOSVersion = new OperatingSystemVersion();

                // Has one slot per comma plus one, so "80,443," gets 3 slots for 2 ports. The last
                // slot, and the slot of any skipped port, stays null and is written out as an
                // empty line.
                string[] szCommands = new string[CountOccurences(localPortList, ",") + 1];

                // Generating strings for netsh commands...
                for (int i = 0; i < portCount; i++)
                {
                    // Getting the port number.
                    localPort = GiveStringElement(localPortList, ",", i + 1);

                    // Empty elements from doubled commas, as in "80,,443", fail this check and are
                    // skipped.
                    if (!IsPlainToken(localPort))
                        continue;

                    // Both branches name the rule Application + port + Protocol, so "App", "443"
                    // and "Tcp" give "App443Tcp".
                    if (OSVersionInfo.GetOSVersionInfo(aOSVersion.OSVersion) == OSVersionInfo.WinXP ||
                        OSVersionInfo.GetOSVersionInfo(aOSVersion.OSVersion) == OSVersionInfo.Vista)
                        szCommands[i] = "netsh firewall set portopening protocol = " +
                                        Protocol + " port = " +
                                        localPort + " name = \"" + Application +
                                        localPort +
                                        Protocol + "\" mode = ENABLE scope = SUBNET profile = all";
                    else
                        szCommands[i] = "netsh advfirewall firewall add rule name=\"" + Application +
                                        localPort +
                                        Protocol + "\" dir=in action=allow protocol=" +
                                        Protocol + " localport=" +
                                        localPort + " remoteip=localsubnet profile=any";
                }

                if (portCount > 0)
                {
                    // The tick count makes a fresh name on each run. The Personal special folder
                    // is used when the temp path does not exist.
                    if (Directory.Exists(Path.GetTempPath()))
                        tmpBatName = Path.Combine(Path.GetTempPath(), Application +
                            System.DateTime.Now.Ticks.ToString() + ".bat");
                    else
                        tmpBatName = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                            Application + System.DateTime.Now.Ticks.ToString() + ".bat");

                    // A leftover file with the same name is removed first. If it is still there
                    // afterwards, the program stops without running anything.
                    if (File.Exists(tmpBatName))
                    {
                        File.Delete(tmpBatName);
                        if (File.Exists(tmpBatName))
                        {
                            return;
                        }
                    }

                    // Passing false overwrites rather than appends. The writer is closed before
                    // the launch so every line is on disk when the batch starts.
                    StreamWriter sWriter = new StreamWriter(tmpBatName, false, Encoding.ASCII);
                    if (sWriter != null)
                    {
                        foreach (string sItem in szCommands)
                            sWriter.WriteLine(sItem);

                        sWriter.Close();
                    }

                    Process localProcess = null;
                    ProcessStartInfo pStartInfo = null;

                    // Only WinXP launches the batch through cmd /c with the path quoted. Other
                    // versions start the .bat path directly.
                    if (OSVersionInfo.GetOSVersionInfo(aOSVersion.OSVersion) == OSVersionInfo.WinXP)
                    {
                        pStartInfo = new ProcessStartInfo("cmd");
                        pStartInfo.Arguments = "/c \"" + tmpBatName + "\"";
                        pStartInfo.UseShellExecute = true;
                    }
                    else
                    {
                        pStartInfo = new ProcessStartInfo(tmpBatName);
                        pStartInfo.Arguments = "";
                    }
                    pStartInfo.WorkingDirectory = Path.GetDirectoryName(tmpBatName);
                    pStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                    localProcess = Process.Start(pStartInfo);
                    // Waiting here keeps the delete below from running while the batch is still
                    // executing.
                    localProcess.WaitForExit();

                    // A failed delete is ignored, so the batch file may stay in the folder.
                    try
                    {
                        File.Delete(tmpBatName);
                    }
                    catch
                    {
                    }
                }
               }
            catch (Exception)
            {

            }
        }

        // Only letters, digits, spaces, dots, underscores and dashes may reach the batch file.
        private static bool IsPlainToken(string value)
        {
            // Returns false for null or empty input and at the first character outside the allowed
            // set, so "80;81" fails at ';'.
            if (string.IsNullOrEmpty(value))
                return false;

            foreach (char ch in value)
            {
                if (!char.IsLetterOrDigit(ch) && ch != ' ' && ch != '.' && ch != '_' && ch != '-')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the tail starting at StartIdx, or "" when StartIdx is at or past the end. For
        /// example, ("80,443,", 3) gives "443," and ("80,", 3) gives "".
        /// </summary>
        public static string GiveRestOfString(string aString, int StartIdx)
        {
            try
            {
                if (aString.Length >= StartIdx + 1)
                    return aString.Substring(StartIdx, aString.Length - StartIdx);
                else
                    return "";
            }
            catch
            {
                return "";
            }
        }

        public static int CountOccurences(string SourceString, string SearchFor)
        {
            int result = 0;

            try
            {
                // Source string must not be null.
                int fIndex = -1;
                String localstring = SourceString;
                // Finds the first match, counts it and cuts the string just after it, then
                // repeats. For "80,443," this counts 2. A null SourceString throws inside the try,
                // so 0 is returned.
                do
                {
                    fIndex = localstring.IndexOf(SearchFor);
                    if (fIndex >= 0)
                    {
                        result++;
                        localstring = GiveRestOfString(localstring, fIndex + SearchFor.Length);
                    }
                } while (fIndex >= 0);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Returns the piece numbered sElementNumber, counting from 1, after adding a separator if
        /// the string lacks a trailing one. For example, ("80,443,", ",", 2) splits into
        /// {"80","443",""} and returns "443".
        /// </summary>
        public static string GiveStringElement(string sString, string sSeparator, int sElementNumber)
        {
            String result = "";

            try
            {
                string localsString = sString;

                if (!sString.EndsWith(sSeparator))
                {
                    localsString += sSeparator;
                }
                string[] locals_string = localsString.Split(new string[] {sSeparator}, StringSplitOptions.None);
                // An out-of-range number such as 0, or null input, throws here and is caught, so
                // the method returns "".
                result = locals_string[sElementNumber - 1];
            }
            catch (Exception)
            {

            }
            return result;
        }
    }
}
