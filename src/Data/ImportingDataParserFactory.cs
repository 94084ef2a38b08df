/*
 * Maps a detected import format to its parser, handing out one shared parser instance per format
 * so that repeated loads reuse it.
 */
using System;
using Kindler.Bookeen.Cybook_Ocean;
using Kindler.MyClippings;

namespace Kindler.Data
{
	public static class ImportingDataParserFactory
	{
		private static readonly MyClippingsToQuoteParser _MyClippingsToQuoteParser = new MyClippingsToQuoteParser();
		private static readonly ExportsToQuoteParser _ExportsToQuoteParser = new ExportsToQuoteParser();
		
		public static iImportingDataParser GetParser(ImportingDataTypeEnum dataType)
		{
			switch (dataType)
			{
				case (ImportingDataTypeEnum.MyClippings): return ImportingDataParserFactory._MyClippingsToQuoteParser;
				case (ImportingDataTypeEnum.Exports): return ImportingDataParserFactory._ExportsToQuoteParser;
			}
			
			// Unrecognized, or any other value, ends here, so an undetected format fails with this
			// exception instead of returning a null parser.
			throw new InvalidOperationException("Unable to recognize importing data file.");
		}
	}
}
