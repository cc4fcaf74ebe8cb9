using System;
using System.Collections;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Net;
using Selneto.Framework.Common;

namespace Selneto.Framework.Common
	{
	/// <summary>
	/// Class for handling automatic time correction
	/// </summary>
	public class JSTimeSync
		{
		#region BEGIN STATIC FUNCTIONS
		#region BEGIN CLASS VARIABLES AND CONSTRUCTION FUNCTION
		public static string CClassname = "JSTimeSync";

		public static string CNtpOrgServer = "pool.ntp.org";


		public static DateTime? PComputerTimeUTCWhenReceivedResponse = null;

		/// <summary>
		/// Time agreed as being unquestionably accurate by a globally agreed body.
		/// </summary>
		public static DateTime? PInternetTimeUTCWhenReceivedResponse = null;
		#endregion END CLASS VARIABLES AND CONSTRUCTION FUNCTION
		#region BEGIN DLL IMPORTS



		/// <summary>
		/// Sets the current system time and date. The system time is
		/// expressed in Coordinated Universal Time (UTC).
		/// Platforms:
		/// Windows 98 and later
		/// Required DLL: 
		/// Kernel32.dll
		/// </summary>
		/// <param name="lpSystemTime">SYSTEMTIME</param>
		/// <returns>nonzero for success</returns>
		[DllImport("kernel32.dll", EntryPoint = "SetSystemTime")]
		public extern static uint SetSystemTime(ref SYSTEMTIME lpSystemTime);
		/// <summary>
		/// This structure is used to specify the calendar date and time. The fields are listed in order of significance.
		/// </summary>
		public struct SYSTEMTIME
			{
			public ushort wYear;
			public ushort wMonth;
			public ushort wDayOfWeek;
			public ushort wDay;
			public ushort wHour;
			public ushort wMinute;
			public ushort wSecond;
			public ushort wMilliseconds;
			}
		#endregion END DLL IMPORTS
		#region BEGIN SPECIAL FUNCTION TO GET HIGH PRECISION TIME FROM NIST INTERNET TIME SERVER

		/// <summary>
		/// Gets the Internet time in UTC from one of the NIST (National Institute of Standards and Technology) internet time servers
		/// See http://tf.nist.gov/service/time-servers.html
		/// The protocol is not the latest NTP server protocol but they still work
		/// </summary>
		private static DateTime? GetNISTDate(bool convertToLocalTime)
			{
			// Seeded from the millisecond, so two calls within the same millisecond pick the same
			// server sequence.
			Random r = new Random(DateTime.Now.Millisecond);
			DateTime? dt = null;
			string data = string.Empty;
			string[] servers = {
         "time.nist.gov",          // NIST, Gaithersburg, Maryland
         "64.90.182.55",           // NIST, Gaithersburg, Maryland
         "206.246.118.250",        // NIST, Boulder, Colorado
         "207.200.81.113",         // NIST, Boulder, Colorado
         "128.138.188.172",        // NIST, Boulder, Colorado
         "64.113.32.5",            // NIST, Ft Collins, Colorado
         "64.147.116.229",         // NIST, Gaithersburg, Maryland
         "64.125.78.85",           // NIST, Los Angeles, California
         "128.138.188.172"         // NIST, West Lafayette, Indiana
         };
			// The first attempt always uses time.nist.gov; the next four pick servers at random,
			// so a server may be retried.
			for (int index = 0; index < 5; index++)
				{
				try
					{
					StreamReader stream = null;
					if (index == 0)
						{
						stream = new StreamReader(new TcpClient(servers[0], 13).GetStream());
						}
					else
						{
						int i = r.Next(0, servers.Length);
						stream = new StreamReader(new TcpClient(servers[i], 13).GetStream());
						}
					data = stream.ReadToEnd();
					stream.Close();
					// If a valid response is received, parse it to set the time.
					if (data.Length > 47 && data.Substring(38, 9).Equals("UTC(NIST)"))
						{
						int Jd = int.Parse(data.Substring(1, 5));
						int Yr = int.Parse(data.Substring(7, 2));
						int Mo = int.Parse(data.Substring(10, 2));
						int Dy = int.Parse(data.Substring(13, 2));
						int Hr = int.Parse(data.Substring(16, 2));
						int Mm = int.Parse(data.Substring(19, 2));
						int Sc = int.Parse(data.Substring(22, 2));
						// Modified Julian Day 51544 is 2000-01-01; a later MJD means a two-digit
						// year in the 2000s, e.g. yy 24 becomes 2024.
						if (Jd > 51544)
							Yr += 2000;
						else
							Yr += 1999;
						// The DateTime has Kind Unspecified, so ToLocalTime treats it as UTC and
						// shifts it by the local offset.
						dt = new DateTime(Yr, Mo, Dy, Hr, Mm, Sc);

						if (convertToLocalTime)
							{
							dt = dt.Value.ToLocalTime();
							}
						break;
						}
					}
				catch (Exception) { }
				}
			return dt;
			}

		/// <summary>
		/// Attempt to get the best match on Internet time
		/// </summary>
		private static DateTime GetUTCTimeFromInternet()
			{
			DateTime? dtm = null;
			try
				{
				// Sources are tried in order: pool.ntp.org, time.windows.com, time-a.nist.gov,
				// then the NIST daytime servers. If all fail, the local clock is used, so the
				// difference from it is zero and the clock is never corrected.
				dtm = GetNetworkTimeUtcFromNtpOrg(2000);
				if (!dtm.HasValue)
					dtm = GetNetworkTimeUtc("time.windows.com");
				if (!dtm.HasValue)
					dtm = GetNetworkTimeUtc("time-a.nist.gov");
				if (!dtm.HasValue)
					dtm = GetNISTDate(false);
				if (!dtm.HasValue)
					dtm = DateTime.UtcNow;
				}
			catch
				{
				}
			if (dtm.HasValue)
				{
				// The local time of the reply is kept with the internet time so the worker can
				// compare the two.
				PComputerTimeUTCWhenReceivedResponse = DateTime.UtcNow;
				PInternetTimeUTCWhenReceivedResponse = dtm.Value;
				}
			else
				{
				PComputerTimeUTCWhenReceivedResponse = null;
				PInternetTimeUTCWhenReceivedResponse = null;
				}

			// dtm always has a value after the UtcNow fallback, unless an exception was thrown
			// before that step.
			return dtm.Value;
			}
		#endregion END SPECIAL FUNCTION TO GET HIGH PRECISION TIME FROM NIST INTERNET TIME SERVER
		#region BEGIN SPECIAL FUNCTION TO GET HIGH PRECISION TIME FROM NETWORK TIME PROTOCOL INTERNET SERVER
		/// <summary>
		/// Gets the Internet time in UTC from one of the NTP (Network Time Protocol) internet time servers
		/// </summary>
		public static DateTime? GetNetworkTimeUtcFromNtpOrg(int sTimeoutInMilliSeconds)
			{
			try
				{
				byte[] data = new byte[48];
				// 27 (0x1B) is the NTP header byte for leap 0, version 3, mode 3 (client). The
				// rest of the 48 bytes is left zero.
				data[0] = 27;
				using (Socket UDPSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
					{
					UDPSocket.ReceiveTimeout = sTimeoutInMilliSeconds;
					// Only the first resolved address is used, over IPv4 UDP on port 123.
					UDPSocket.Connect(new IPEndPoint(Dns.GetHostEntry(CNtpOrgServer).AddressList[0], 123));
					UDPSocket.Send(data);
					UDPSocket.Receive(data);
					UDPSocket.Close();
					}
				ulong Intpart = 0;
				ulong Fractpart = 0;
				// Bytes 40-47 of the reply are the transmit timestamp: big-endian seconds since
				// 1900, followed by a 32-bit fraction.
				for (int i = 40; i <= 43; i++) Intpart = (Intpart << 8) | data[i];
				for (int i = 44; i <= 47; i++) Fractpart = (Fractpart << 8) | data[i];
				// The fraction is scaled to milliseconds, e.g. 0x80000000 gives 500 ms.
				ulong milliseconds = (Intpart * 1000 + (Fractpart * 1000) / 0x100000000L);
				DateTime NtpDateTime = new DateTime(1900, 1, 1);
				NtpDateTime = NtpDateTime.AddMilliseconds((long)milliseconds);
				return NtpDateTime;
				}
			catch
				{
				return null;
				}
			}

		private static DateTime? GetNetworkTimeUtc(string ntpServer)
			{
			DateTime? datetime = null;
			try
				{
				IPAddress[] addressList = Dns.GetHostEntry(ntpServer).AddressList;
				if (addressList != null && addressList.Length > 0)
					{
					IPEndPoint ep = new IPEndPoint(addressList[0], 123);
					datetime=GetNetworkTimeUtc(ep);
					}
				}
			catch
				{
				}
			return datetime;
			}


		/// <summary>
		/// Uses the same request and decoding as GetNetworkTimeUtcFromNtpOrg, but with a fixed 2000
		/// ms receive timeout.
		/// </summary>
		private static DateTime? GetNetworkTimeUtc(IPEndPoint ep)
			{
			DateTime? ntpDateTime = null;
			try
				{
				Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				socket.ReceiveTimeout = 2000;

				socket.Connect(ep);

				byte[] ntpData = new byte[48];
				ntpData[0] = 0x1B;  // LeapIndicator = 0, VersionNum = 3, Mode = 3 (client).

				// Set the rest of the data in the packet to zero.
				for (int i = 1; i < 48; ++i) ntpData[i] = 0;

				socket.Send(ntpData);
				socket.Receive(ntpData);

				byte offsetTransmitTime = 40;
				ulong intpart = 0;
				ulong fractpart = 0;

				for (int i = 0; i <= 3; i++) intpart = 256 * intpart + ntpData[offsetTransmitTime + i];

				for (int i = 4; i <= 7; i++) fractpart = 256 * fractpart + ntpData[offsetTransmitTime + i];

				ulong milliseconds = (intpart * 1000 + (fractpart * 1000) / 0x100000000);

				socket.Close();
				// There are 10,000 ticks per millisecond.
				TimeSpan time = TimeSpan.FromTicks((Int64)milliseconds * 10000);

				{
					ntpDateTime = new DateTime(1900, 1, 1);
					DateTime? nullable2 = ntpDateTime;
					TimeSpan span2 = time;
					DateTime? nullable = nullable2.HasValue ? new DateTime?(((DateTime)nullable2) + span2) : null;
					ntpDateTime = nullable;
				}

				}
			catch
				{
				}
			return ntpDateTime;
			}


		#endregion END SPECIAL FUNCTION TO GET HIGH PRECISION TIME FROM NETWORK TIME PROTOCOL INTERNET SERVER
		#region BEGIN CLOCK SET FUNCTIONS
		/// <summary>
		/// Returns false without doing anything when the user does not have administrator
		/// privileges. Returns true once SetSystemTime has been called, whatever that call returns.
		/// </summary>
		public static bool SetComputerClockUtc(DateTime sDateTimeUTC)
			{
			if (!JSGItems.DoesCurrentUserUseAdministratorPrivileges())
				return false;

			bool Ok = false;
			try
				{
				SYSTEMTIME st = new SYSTEMTIME();
				st.wYear = Convert.ToUInt16(sDateTimeUTC.Year);
				st.wMonth = Convert.ToUInt16(sDateTimeUTC.Month);
				// wDayOfWeek and wMilliseconds stay 0; SetSystemTime ignores the day of week.
				st.wDay = Convert.ToUInt16(sDateTimeUTC.Day);
				st.wHour = Convert.ToUInt16(sDateTimeUTC.Hour);
				st.wMinute = Convert.ToUInt16(sDateTimeUTC.Minute);
				st.wSecond = Convert.ToUInt16(sDateTimeUTC.Second);
				SetSystemTime(ref st);
				Ok = true;
				}
			catch
				{ }
			return Ok;
			}
		#endregion END CLOCK SET FUNCTION

		/// <summary>
		/// Compares the absolute difference, so the order of the two arguments does not matter. A
		/// difference exactly equal to sMaxDifference gives false.
		/// </summary>
		public static bool DateTimeDifferenceIsGreaterThan(DateTime sDateTime1, DateTime sDateTime2, TimeSpan sMaxDifference)
			{
			bool Ok = false;
			try
				{
				TimeSpan ts;
				if (sDateTime1 >= sDateTime2)
					ts = sDateTime1.Subtract(sDateTime2);
				else
					ts = sDateTime2.Subtract(sDateTime1);

				if (ts > sMaxDifference)
					Ok = true;
				}
			catch
				{ }
			return Ok;
			}

		public static void QueryInternetTime(int sTimeoutInMilliSeconds, TimeSpan sMaxDifference, bool sSetComnputerTimeWhenAdministrator, bool sWaitUntilCompleted)
			{
			try
				{
				// The indexes are a contract with GetUtcTimeFromInternetWorker: [0] is the worker
				// thread, [2] the timeout, [3] the maximum difference and [4] the set flag.
				ArrayList parameters = new ArrayList(2);
				parameters.Add("WorkerThreadPlaceholder");					// 0 - object with which this worker thread was created; we need it to switch the thread to a waiting mode
				parameters.Add("WorkerReturnParametersPlaceholder");
				parameters.Add(sTimeoutInMilliSeconds);
				parameters.Add(sMaxDifference);
				parameters.Add(sSetComnputerTimeWhenAdministrator);



				JSWorkerThread Wt = new JSWorkerThread("GetCheckAndSetComputerTime" + DateTime.UtcNow.Ticks.ToString(), new ParameterizedThreadStart(GetUtcTimeFromInternetWorker),
						ref parameters, sTimeoutInMilliSeconds,
						false, false,
						JSGItems.EWindowWaitStateOption.Unknown, JSGItems.EWindowWaitStateOption.Unknown, "", sWaitUntilCompleted, false, null);
				}
			catch
				{ }
			}


		/// <summary>
		/// The administrator check is made again here because this runs on the worker thread, apart
		/// from the caller.
		/// </summary>
		private static void GetUtcTimeFromInternetWorker(object sParameter)
			{
			// allocate the arguments from the passed object to the correct type of objects
			ArrayList Parameters = (ArrayList)sParameter;
			JSWorkerThread Wt = (JSWorkerThread)Parameters[0];
			int TimeoutInMilliSeconds = (int)Parameters[2];
			TimeSpan MaxDifference = (TimeSpan)Parameters[3];
			bool SetComputerTimeIfAdministrator = (bool)Parameters[4];

			try
				{
				GetUTCTimeFromInternet();

				// optionally set clock
				if (SetComputerTimeIfAdministrator && JSGItems.DoesCurrentUserUseAdministratorPrivileges() &&
						PComputerTimeUTCWhenReceivedResponse != null && PInternetTimeUTCWhenReceivedResponse != null &&
						DateTimeDifferenceIsGreaterThan(PComputerTimeUTCWhenReceivedResponse.Value, PInternetTimeUTCWhenReceivedResponse.Value, MaxDifference)
						)
					SetComputerClockUtc(PInternetTimeUTCWhenReceivedResponse.Value);
				}
			catch
				{ }
			}
		#endregion END STATIC FUNCTIONS
		}
	}
