/*
 * Tracks which Kindle volumes are mounted and keeps an observable list of eBookDevice objects for
 * them, using WMI. The static constructor creates a single instance. Its watchers report
 * logical-disk creation and deletion, and their handlers add or remove devices by drive ID,
 * sending list changes through the WPF dispatcher. RefreshPluggedDevicesList surveys volumes that
 * are already mounted. Listening is switched by the static NowListening property, and Dispose
 * releases the WMI objects.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using System.Diagnostics.Contracts;



namespace Kindler.Devices
{
	public class eBookDevicesManager	:	INotifyPropertyChanged
	{
		#region fields
		
		private static readonly eBookDevicesManager _singleton;
		private static readonly String _kindleName = "Kindle";
		/// <summary>
		/// Mirrors the last value given to NowListening; the watchers do not run until it is set to
		/// true.
		/// </summary>
		private static Boolean _NowListening;
		/// <summary>
		/// Stays false while the constructor runs, so the Initialize methods do their work; it is
		/// then set true, after which they do nothing.
		/// </summary>
		private readonly Boolean _isInitialized;
		
		private ManagementObjectSearcher _alreadyPluggedDevicesMonitorer;	// Used for surveying the already plugged Kindles
		private ManagementEventWatcher _devicePluggedEventWatcher;	// Fires evenets when some device is just plugged
		private ManagementEventWatcher _deviceUnpluggedEventWatcher;	// Fires event when some device is just unplugged
		private ObservableCollection<eBookDevice> _pluggedDevices;
		
		/// <summary>
		/// Set while a plug event is loading a device, so that overlapping plug events skip
		/// loading.
		/// </summary>
		private Boolean _Processing;
		
		private Boolean _IsDisposed;
		
		#endregion
		
		#region properties
		
		public static eBookDevicesManager Singleton { get { return eBookDevicesManager._singleton; } }
		
		/// <summary>
		/// Setting true attaches the handlers and starts both watchers; setting false stops them,
		/// and a later true starts them again. They are disposed on exit.
		/// </summary>
		public static Boolean NowListening
		{
			get { return eBookDevicesManager._NowListening; }
			set
			{
				if (value == true)
				{
					eBookDevicesManager._NowListening = value;
					eBookDevicesManager._singleton.ResumeDevicesIOListening();
				}
				else
				{
					eBookDevicesManager._NowListening = false;
					eBookDevicesManager._singleton.PauseDevicesIOListening();
				}
			}
		}
		
		#endregion
		
		#region events
		
		/// <summary>
		/// Only AtLeastOneDeviceIsPlugged is reported through this, from the list's
		/// CollectionChanged handler.
		/// </summary>
		private void OnPropertyChanged(String propName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		
		#endregion
		
		#region ctors
		
		// Static ctor (to be sure that initialization will be performed before _singleton creation)
		static eBookDevicesManager()
		{
			eBookDevicesManager._singleton = new eBookDevicesManager();
		}
		
		private eBookDevicesManager()
		{
			// The watchers and searcher are created before the list, but nothing is started here;
			// listening begins only when NowListening is set to true.
			this.InitializeDeviceIOEventsWatchers();
			this.InitializePluggedDevicesMonitorer();
			this.InitializePluggedDevicesList();
			this._isInitialized = true;
		}
		
		#endregion
		
		#region methods
		
		private void InitializeDeviceIOEventsWatchers()
		{
			// WMI polls for created and deleted Win32_LogicalDisk instances every two seconds, so
			// plug and unplug events can arrive up to that long after the change.
			if (this._isInitialized == false)
			{
				// Initializing the device plugged event watcher
				this._devicePluggedEventWatcher = new ManagementEventWatcher(
					new WqlEventQuery()
					{
						EventClassName = "__InstanceCreationEvent",
						WithinInterval = new TimeSpan(0, 0, 2),
						Condition = "TargetInstance ISA 'Win32_LogicalDisk'",
					}
				);
				// The handler is attached now even though the watcher is not started.
				this._devicePluggedEventWatcher.EventArrived += this._DevicePluggedEventWatcher_EventArrived;
				
				// Initializing the device unplugged event watcher
				this._deviceUnpluggedEventWatcher = new ManagementEventWatcher(
					new WqlEventQuery()
					{
						EventClassName = "__InstanceDeletionEvent",
						WithinInterval = new TimeSpan(0, 0, 2),
						Condition = "TargetInstance ISA 'Win32_LogicalDisk'",
					}
				);
				this._deviceUnpluggedEventWatcher.EventArrived += this._DeviceUnpluggedEventWatcher_EventArrived;
			}
		}
		
		private void InitializePluggedDevicesMonitorer()
		{
			if (this._isInitialized == false)
			{
				// Matches only disks whose volume name is exactly "Kindle".
				this._alreadyPluggedDevicesMonitorer = new ManagementObjectSearcher(
					String.Format("SELECT * FROM Win32_LogicalDisk WHERE VolumeName='{0}'", eBookDevicesManager._kindleName)
				);
			}
		}
		
		private void InitializePluggedDevicesList()
		{
			if (this._isInitialized == false)
			{
				this._pluggedDevices = new ObservableCollection<eBookDevice>();
				// Add and Remove raise AtLeastOneDeviceIsPlugged; Reset, Replace and Move raise
				// nothing.
				this._pluggedDevices.CollectionChanged += (s, args) =>
				{
					if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
					    args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
					{
						OnPropertyChanged("AtLeastOneDeviceIsPlugged");
					}
				};
				// Notify collection contains at least one item
			}
		}
		
		#endregion
		
		#region members you should know
		
		public ObservableCollection<eBookDevice> PluggedDevices{ get { return this._pluggedDevices; } }
		
		public Boolean AtLeastOneDeviceIsPlugged
		{
			// This is derived from the list on each read and has no stored state, which is why the
			// list handler raises its change notification.
			get { return (this.PluggedDevices.Count > 0); }
		}
		
		#endregion
		
		
		/// <summary>
		/// Adds every currently mounted Kindle volume in turn; volumes already in the list are
		/// skipped by TryAddDeviceToThePluggedDevicesList, and so are volumes with no clippings file.
		/// </summary>
		public async Task RefreshPluggedDevicesList()
		{
			// Trying to load existing eBooks readers with MyClippings one by one
			// Retreiving collection of plugged eBooks readers
			ManagementObjectCollection pluggedDevicesCollection = this._alreadyPluggedDevicesMonitorer.Get();
			
			// Each volume is awaited in turn, so devices load one after another and are added in
			// the order WMI returns them.
			foreach (ManagementObject pluggedDevice in pluggedDevicesCollection)
			{
				// DeviceID is the drive designator, for example "E:", which eBookDevice expects as
				// its ID.
				String currentDeviceID = pluggedDevice["DeviceID"] as String;
				try
				{
					await this.TryAddDeviceToThePluggedDevicesList(
						deviceID: currentDeviceID,
						deviceType: eBookDeviceType.Kindle
					);
				}
				catch (FileNotFoundException)
				{
					// A reader with no clippings file yet has nothing to import.
				}
			}
		}
		
		/// <summary>
		/// The watchers are stopped and their handlers detached, so no events arrive until
		/// ResumeDevicesIOListening runs.
		/// </summary>
		private void PauseDevicesIOListening()
		{
			this._devicePluggedEventWatcher.Stop();
			this._devicePluggedEventWatcher.EventArrived -= eBookDevicesManager._singleton._DevicePluggedEventWatcher_EventArrived;
			
			this._deviceUnpluggedEventWatcher.Stop();
			this._deviceUnpluggedEventWatcher.EventArrived -= eBookDevicesManager._singleton._DeviceUnpluggedEventWatcher_EventArrived;
		}
		
		private void ResumeDevicesIOListening()
		{
			// Detached first, as the constructor has already attached them once.
			this._devicePluggedEventWatcher.EventArrived -= eBookDevicesManager._singleton._DevicePluggedEventWatcher_EventArrived;
			// Removing a handler that is not attached does nothing, so however many times this
			// runs, each watcher keeps exactly one subscription.
			this._devicePluggedEventWatcher.EventArrived += eBookDevicesManager._singleton._DevicePluggedEventWatcher_EventArrived;
			this._devicePluggedEventWatcher.Start();
			
			this._deviceUnpluggedEventWatcher.EventArrived -= eBookDevicesManager._singleton._DeviceUnpluggedEventWatcher_EventArrived;
			this._deviceUnpluggedEventWatcher.EventArrived += eBookDevicesManager._singleton._DeviceUnpluggedEventWatcher_EventArrived;
			this._deviceUnpluggedEventWatcher.Start();
		}
		
		/// <summary>
		/// Runs on a WMI thread for every new logical disk, and then filters by volume name.
		/// </summary>
		private void _DevicePluggedEventWatcher_EventArrived(Object sender, EventArrivedEventArgs e)
		{
			var targetInstance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
			if (targetInstance["VolumeName"] as String == eBookDevicesManager._kindleName)
			{
				String deviceID = targetInstance["DeviceID"] as String;
				
				// A device is loaded only while the list is empty, so plug events that arrive
				// while a device is listed are ignored.
				if (deviceID.IsNotNull() && (this.AtLeastOneDeviceIsPlugged == false))
				{
					Application.Current.Dispatcher.Invoke(
						new Func<Task>(async () =>
						               {
						               	// Listening is paused for the whole load; only the call
						               	// that claimed _Processing resumes it in finally.
						               	this.PauseDevicesIOListening();
						               	Boolean thisCallLoads = false;
						               	
						               	try
						               	{
							if (this._Processing == false)
							{
								// Claims the load, so a concurrent call sees _Processing as true
								// and does nothing, including in its finally block.
								this._Processing = thisCallLoads = true;
								await this.TryAddDeviceToThePluggedDevicesList(deviceID, eBookDeviceType.Kindle);
							}
						} 
						               	catch (FileNotFoundException)
						               	{
						               		throw;
						               	}
						               	finally
						               	{
						               		if (thisCallLoads == true)
						               		{
						               			this._Processing = false;
						               			this.ResumeDevicesIOListening();
						               		}
						               	}
						})
					);
				}
			}
		}
		
		/// <summary>
		/// Does nothing if a device with this ID is already listed. Exceptions from CreateAsync,
		/// such as FileNotFoundException, propagate and leave the list unchanged.
		/// </summary>
		private async Task TryAddDeviceToThePluggedDevicesList(String deviceID, eBookDeviceType deviceType)
		{
			Contract.Ensures(Contract.OldValue(this.PluggedDevices.Count) <= this.PluggedDevices.Count);
			
			Contract.Requires(deviceID.IsNotNull());
			
			if (this.PluggedDevices.FirstOrDefault(pluggedDevice => pluggedDevice.ID == deviceID)
			    .IsNull() == true)
			{
				eBookDevice newPluggedDevice = await eBookDevice.CreateAsync(deviceID, deviceType);
				this.PluggedDevices.Add(newPluggedDevice);
			}
		}
		
		private void _DeviceUnpluggedEventWatcher_EventArrived(Object sender, EventArrivedEventArgs e)
		{
			var targetInstance = (ManagementBaseObject)e.NewEvent["TargetInstance"];
			if (targetInstance["VolumeName"] as String == eBookDevicesManager._kindleName)
			{
				String deviceID = targetInstance["DeviceID"] as String;
				if (deviceID.IsNotNull())
				{
					// Each listed device with the unplugged drive's ID is removed through the
					// dispatcher, so the observable list changes on the dispatcher's thread.
					for (Int32 i = 0; i < this.PluggedDevices.Count; i++)
					{
						if (this.PluggedDevices[i].ID == deviceID)
						{
							Application.Current.Dispatcher.Invoke( new Action(() => this.PluggedDevices.RemoveAt(i)) );
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The _IsDisposed flag makes a second call do nothing; it releases both watchers and the
		/// searcher.
		/// </summary>
		internal void Dispose()
		{
			if (this._IsDisposed == false)
			{
				this._devicePluggedEventWatcher.Dispose();
				this._deviceUnpluggedEventWatcher.Dispose();
				this._alreadyPluggedDevicesMonitorer.Dispose();
				this._IsDisposed = true;
			}
		}
	}
}
