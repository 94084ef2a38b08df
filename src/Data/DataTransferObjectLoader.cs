/*
 * Loads a quotes data file into a DataTransferObject. The text is read asynchronously with the
 * given encoding, its format is detected from its content, and the parser chosen for that format
 * builds the result. The reader and recognizer are created once per loader and reused for every
 * call.
 */
using System;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;
using System.IO;



namespace Kindler.Data
{
	public sealed class DataTransferObjectLoader  :  iDataTransferObjectLoader
	{
		[ContractInvariantMethod]
		protected void _ObjectInvariants()
		{
			Contract.Invariant(this._AsyncTextReader.IsNotNull());
			Contract.Invariant(this._ImportingDataRecognizer.IsNotNull());
		}
		
		
		private readonly iAsyncTextReader _AsyncTextReader;
		private readonly iImportingDataRecognizer _ImportingDataRecognizer;
		
		public DataTransferObjectLoader()
		{
			this._AsyncTextReader = new AsyncTextReader();
			this._ImportingDataRecognizer = new ImportingDataRecognizer();
		}
		
		public async Task<DataTransferObject> WhenDataLoaded(String pathToDataSource, System.Text.Encoding encoding)
		{
			// The file must exist when called; the whole text is read before format recognition.
			Contract.Requires(File.Exists(pathToDataSource));
			
			String dataText = await this._AsyncTextReader.WhenReaded(pathToDataSource, encoding)
			                                                  .ConfigureAwait(false);
			
			iImportingDataParser dataParser = ImportingDataParserFactory.GetParser(this._ImportingDataRecognizer.Recognize(dataText));
			
			return await dataParser.WhenParsed(dataText)
			                       .ConfigureAwait(false);
		}
	}
}
