/*
 * Watches WMI for USB controller devices appearing or disappearing, and reports a connect or
 * disconnect only once both of two configured identifier strings have been seen in the same
 * direction. Start subscribes USBEventArrived to __InstanceOperationEvent notifications. The
 * handler compares each string property of the embedded instance with the two strings,
 * case-insensitively and as a substring, and updates six shared flags. When the second half of a
 * pair arrives, PDeviceConnected changes and EVDeviceConnected is raised with the new value.
 * SetConnectStatus seeds the flags to a known state, and Stop ends the subscription.
 */
using System;
/*
This Class USBDetect detects if a device has been inserted or removed.
The detect is based on the recognition of 2 USB Hardware ID Strings of the Device.
These 2 Strings must match, so no other USB device will be recognized.
*/
using System.Management;

namespace Selneto.Framework.Common
{
	public class USBDetect
	{
		/// <summary>
		/// Raised with the new value of PDeviceConnected each time a pair of matching inserts or
		/// removals completes. It is not raised while no handler is attached.
		/// </summary>
		public event JSGItems.DOneBoolHandler EVDeviceConnected;

		private ManagementEventWatcher _ManagementEventWatcher;

		private bool _PDeviceConnected = false;
		public bool PDeviceConnected
		{
			get{return _PDeviceConnected;}
		}

		private string _DevicePropertyStringOfInterest1 = "";
		/// <summary>
		/// Each string has an Inserted and a Removed flag that record which half of a pair has
		/// already been seen. A completed pair clears the opposite direction's flags for both
		/// strings.
		/// </summary>
		private bool _ReceivedDevicePropertyStringOfInterest1Inserted = false;
		private bool _ReceivedDevicePropertyStringOfInterest1Removed = false;

		private string _DevicePropertyStringOfInterest2 = "";
		private bool _ReceivedDevicePropertyStringOfInterest2Inserted = false;
		private bool _ReceivedDevicePropertyStringOfInterest2Removed = false;

		public USBDetect( string sDevicePropertyStringOfInterest1, string sDevicePropertyStringOfInterest2 ) 
		{
			JSGItems._Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "USBDetect", "USBDetect()");
			this._DevicePropertyStringOfInterest1 = sDevicePropertyStringOfInterest1;
			this._DevicePropertyStringOfInterest2 = sDevicePropertyStringOfInterest2;
		}

		public void Start()
		{
			try
			{
				JSGItems._Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "USBDetect.Start", "");
				WqlEventQuery eventQuery = null;
				ManagementOperationObserver watcher = new ManagementOperationObserver();
				ManagementScope scope = new ManagementScope("root\\CIMV2");
				scope.Options.EnablePrivileges = true;
				eventQuery = new WqlEventQuery();
				// __InstanceOperationEvent covers creation, deletion and modification. The handler
				// ignores modifications: the device is still attached.
				eventQuery.EventClassName = "__InstanceOperationEvent";
				// WMI polls for these instance events every three seconds, so a plug or unplug can
				// be reported up to that long after it happens.
				eventQuery.WithinInterval = new TimeSpan(0, 0, 3);
				eventQuery.Condition = @"TargetInstance ISA 'Win32_USBControllerDevice'";
	
				this._ManagementEventWatcher = new ManagementEventWatcher(scope, eventQuery);
				this._ManagementEventWatcher.EventArrived += new EventArrivedEventHandler(this.USBEventArrived);
				this._ManagementEventWatcher.Start();
			}
			catch( Exception e )
			{
				JSGItems._Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "USBDetect.Start", e.Message);
			}
		}

		public void Stop()
		{
			try
			{
				JSGItems._Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "USBDetect.Stop", "");
				// If Start never created the watcher, this throws. The exception is logged at
				// Error priority instead of propagating.
				this._ManagementEventWatcher.Stop();
			}
			catch( Exception e )
			{
				JSGItems._Log(JSGItems.ELogMsgType.Error, JSGItems.ELogPriority.Low, "USBDetect.Stop", e.Message);
			}
		}

		/// <summary>
		/// Sets every flag to match the given state. Trace with true: both Inserted flags become
		/// true and both Removed flags false. Removing string 1 then only sets its Removed flag,
		/// and removing string 2 completes the pair, sets PDeviceConnected to false and raises the
		/// event.
		/// </summary>
		public void SetConnectStatus( bool sConnectStatus )
		{
			try
			{
				this._PDeviceConnected = sConnectStatus;
				this._ReceivedDevicePropertyStringOfInterest1Inserted = sConnectStatus;
				this._ReceivedDevicePropertyStringOfInterest2Inserted = sConnectStatus;
				this._ReceivedDevicePropertyStringOfInterest1Removed = !sConnectStatus;
				this._ReceivedDevicePropertyStringOfInterest2Removed = !sConnectStatus;
			}
			catch{}
		}

        public void USBEventArrived(Object sender, EventArrivedEventArgs e)
		{
			try
			{
				JSGItems._Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "USBDetect.USBEventArrived", "");
				/*
					Get the ClassPath value to check for event type (InstanceCreationEvent or InstanceDeletionEvent)
				*/
				ManagementBaseObject mo = (ManagementBaseObject)e.NewEvent;
				bool inserted;
				// The event class name alone decides the direction for every match found in this
				// notification.
				if (mo.ClassPath.ClassName == "__InstanceCreationEvent")
				{
					inserted = true;
				}			
				else if (mo.ClassPath.ClassName == "__InstanceDeletionEvent")
				{
					inserted = false;
				}
				else
				{
					return;
				}

				bool eventfired = false;
                foreach (PropertyData pd in e.NewEvent.Properties)
				{
					// Only properties whose value is itself a WMI object, such as the event's
					// target instance, are searched. The properties of that embedded object are
					// what get compared.
					ManagementBaseObject managementBaseObject = pd.Value as ManagementBaseObject;
					if (managementBaseObject != null)
					{
						foreach (PropertyData prop in managementBaseObject.Properties)
						{
							string _Value = "";
							if (prop.Value is String)
							{
								// Only string properties are matched. Numbers and other values stay "".
								_Value = ((String) prop.Value).ToLowerInvariant();
							}
							if (!_Value.Equals(""))
							{
								// String 1 is tested first, so a value containing both strings
								// counts only for string 1.
								if (_Value.Contains(this._DevicePropertyStringOfInterest1.ToLowerInvariant()))
								{
									JSGItems._Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "USBDetect.USBEventArrived", "PDevicePropertyStringOfInterest1 = " + this._DevicePropertyStringOfInterest1 + ", _Value = " + _Value + ", _Inserted = " + inserted.ToString());
									if (inserted)
									{
										// Trace: the insert of string 2 arrives first and only
										// sets its own flag. The later insert of string 1 finds
										// that flag, sets PDeviceConnected to true and marks the
										// event to fire.
										if (this._ReceivedDevicePropertyStringOfInterest2Inserted)
										{
											this._ReceivedDevicePropertyStringOfInterest1Inserted = true;
											this._ReceivedDevicePropertyStringOfInterest1Removed = false;
											this._ReceivedDevicePropertyStringOfInterest2Removed = false;
											this._PDeviceConnected = true;
											eventfired = true;
										}
										else
										{
											this._ReceivedDevicePropertyStringOfInterest1Inserted = true;
										}
									}
									else
									{
										if (this._ReceivedDevicePropertyStringOfInterest2Removed) 
										{
											this._ReceivedDevicePropertyStringOfInterest1Removed = true;
											this._ReceivedDevicePropertyStringOfInterest1Inserted = false;
											this._ReceivedDevicePropertyStringOfInterest2Inserted = false;
											this._PDeviceConnected = false;
											eventfired = true;
										}
										else
										{
											this._ReceivedDevicePropertyStringOfInterest1Removed = true;
										}
									}
								}
								else if (_Value.Contains(this._DevicePropertyStringOfInterest2.ToLowerInvariant()))
								{
									JSGItems._Log(JSGItems.ELogMsgType.Methodcall, JSGItems.ELogPriority.Normal, "USBDetect.USBEventArrived", "PDevicePropertyStringOfInterest2 = " + this._DevicePropertyStringOfInterest2 + ", _Value = " + _Value + ", _Inserted = " + inserted.ToString());
									if (inserted)
									{
										if (this._ReceivedDevicePropertyStringOfInterest1Inserted)
										{
											this._ReceivedDevicePropertyStringOfInterest2Inserted = true;
											this._ReceivedDevicePropertyStringOfInterest2Removed = false;
											this._ReceivedDevicePropertyStringOfInterest1Removed = false;
											this._PDeviceConnected = true;
											eventfired = true;
										}
										else
										{
											this._ReceivedDevicePropertyStringOfInterest2Inserted = true;
										}
									}
									else
									{
										if (this._ReceivedDevicePropertyStringOfInterest1Removed) 
										{
											this._ReceivedDevicePropertyStringOfInterest2Removed = true;
											this._ReceivedDevicePropertyStringOfInterest2Inserted = false;
											this._ReceivedDevicePropertyStringOfInterest1Inserted = false;
											this._PDeviceConnected = false;
											eventfired = true;
										}
										else
										{
											this._ReceivedDevicePropertyStringOfInterest2Removed = true;
										}
									}
								}
								// Raised right after the property that completed a pair. Resetting
								// eventfired means only a further completed pair raises it again.
								if (eventfired && this.EVDeviceConnected != null)
								{
									eventfired = false;
									this.EVDeviceConnected(this._PDeviceConnected);
								}
							}
						}
					}
				}
			}
			catch( Exception f )
			{
				// Any exception while handling the notification is logged at Debug priority and
				// not rethrown to WMI.
				JSGItems._Log(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Normal, "UsbEventArrived.Start", f.Message);
			}
		}
	}
}
