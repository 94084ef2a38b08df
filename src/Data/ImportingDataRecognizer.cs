/*
 * Identifies an import format from the text alone by looking for a marker string exposed by each
 * parser type.
 */
using System;
using System.Diagnostics.Contracts;
using Kindler.Bookeen.Cybook_Ocean;
using Kindler.MyClippings;

namespace Kindler.Data
{
	public class ImportingDataRecognizer	:	iImportingDataRecognizer
	{
		public ImportingDataTypeEnum Recognize(String dataText)
		{
			Contract.Requires(!String.IsNullOrWhiteSpace(dataText));
			
			// The checks run in order, so text containing both markers is reported as MyClippings,
			// and text with neither is Unrecognized, which the parser factory rejects.
			if (_TryApplyMyClippingsChecks(dataText))
			{
				return ImportingDataTypeEnum.MyClippings;
			}
			else if (_TryApplyExportsChecks(dataText))
			{
				return ImportingDataTypeEnum.Exports;
			}
			
			return ImportingDataTypeEnum.Unrecognized;
		}
		
		private static Boolean _TryApplyMyClippingsChecks(String dataText)
		{
			return dataText.Contains(MyClippingsToQuoteParser._LineBreaker);
		}
		
		private static Boolean _TryApplyExportsChecks(String dataText)
		{
			return dataText.Contains(ExportsToQuoteParser.PathToRootFolder);
		}
	}
}
