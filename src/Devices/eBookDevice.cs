/*
 * Represents one mounted reader volume, identified by its drive ID, together with the clippings
 * data loaded from it. The constructor is private, so instances come from CreateAsync. CreateAsync
 * looks for the clippings file under the volume's Documents folder and loads it through one loader
 * shared by all devices. If the file is absent, it throws FileNotFoundException.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics.Contracts;
using Kindler.Data;



namespace Kindler.Devices
{
	public partial class eBookDevice
	{
		private static readonly iDataTransferObjectLoader _DTOLoader = new DataTransferObjectLoader();
		
		private readonly String _ID;
		private readonly eBookDeviceType _DeviceType;
		private DataTransferObject _clippingsData;
		
		#region ctors
		
		private eBookDevice(String deviceID, eBookDeviceType deviceType, DataTransferObject clippingsData)
		{
			this._ID = deviceID;
			this._DeviceType = deviceType;
			this._clippingsData = clippingsData;
		}
		
		#endregion
		
		[ContractInvariantMethod]
		protected void _ObjectInvariants()
		{
			// The ID must be a drive designator such as "E:", a letter then a colon, because file
			// paths are built by prefixing it.
			Contract.Invariant(this._ID.Length == 2);
			Contract.Invariant(Char.IsLetter(this._ID[0]));
			Contract.Invariant(this._ID[1] == ':');
		}
		
		public static async Task<eBookDevice> CreateAsync(String deviceID, eBookDeviceType deviceType)
		{
			// Reading My Clippings.txt on the background thread
			String pathToMyClippingsDocument = String.Format(@"{0}\Documents\My Clippings.txt", deviceID);
			
			if (File.Exists(pathToMyClippingsDocument) == true)
			{
				// The file is read as UTF-8, and ConfigureAwait(false) lets the rest of creation
				// run off the caller's context.
				DataTransferObject myClippings = await _DTOLoader.WhenDataLoaded(pathToMyClippingsDocument, System.Text.Encoding.UTF8)
				                                                 .ConfigureAwait(false);
				return new eBookDevice(deviceID, deviceType, myClippings);
			}
			else
			{
				// Checking if the device text documents collection folder exist
				Boolean ebookDeviceTextDocumentsCollectionExists = System.IO.Directory.Exists(String.Format(@"{0}\Documents\", deviceID));
				// Either way the caller gets FileNotFoundException carrying the expected clippings
				// path.
				if (ebookDeviceTextDocumentsCollectionExists == true)
				{
					// Device text documents collection exists, but come clippings file is not present
					throw new FileNotFoundException(pathToMyClippingsDocument);
				}
				else
				{
					// Device does not have any text documents
					throw new FileNotFoundException(pathToMyClippingsDocument);
				}
			}
		}
		
		#region members

		public String ID { get { return this._ID; } }
		
		public eBookDeviceType DeviceType { get { return this._DeviceType; } }
		
		public DataTransferObject ClippingsData { get { return this._clippingsData; } }
		
		#endregion
	}
}
