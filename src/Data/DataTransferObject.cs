/*
 * Holds imported quotes keyed by ID together with named quote collections, and merges another such
 * object into this one. AppendDataAsync runs the merge on a thread-pool task. It first adds quotes
 * whose IDs are new. It then folds collections by title: references are unioned into a collection
 * with the same title, and a collection with a new title is added as it stands. The merge changes
 * this instance's dictionary and collection, which both properties expose directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;



namespace Kindler.Data
{
	[Serializable]
	public sealed class DataTransferObject
	{
		/// <summary>
		/// Both stores must be non-null; the constructor keeps its arguments as given, so callers
		/// must pass non-null instances.
		/// </summary>
		[ContractInvariantMethod]
		protected void _ObjectInvariants()
		{
			Contract.Invariant(this._QuotesData.IsNotNull());
			Contract.Invariant(this._CollectionsData.IsNotNull());
		}
		
		
		private Dictionary<String, Quote> _QuotesData;
		private ObservableCollection<QuotesCollection> _CollectionsData;
		
		public DataTransferObject(	Dictionary<String, Quote> quotesData,
		                         	ObservableCollection<QuotesCollection> collectionsData)
		{
			this._QuotesData = quotesData;
			this._CollectionsData = collectionsData;
		}
		
		public Dictionary<String, Quote> QuotesData { get { return this._QuotesData; } }
		
		public ObservableCollection<QuotesCollection> CollectionsData { get { return this._CollectionsData; } }
		
		public async Task AppendDataAsync(DataTransferObject toBeAppendedData)
		{
			// The quote count can only grow, since the merge adds keys and never removes any.
			Contract.Ensures(Contract.OldValue(this._QuotesData.Count) <= this.QuotesData.Count);
			
			// A null argument, or one with no quotes, skips the whole merge, including its
			// collections.
			if (toBeAppendedData.IsNotNull() && (toBeAppendedData._QuotesData.Count > 0))
			{
				await Task.Run(
					new Action(
						() =>
						{
							foreach (String importingQuoteID in toBeAppendedData.QuotesData.Keys)
							{
								Quote importingQuote = toBeAppendedData.QuotesData[importingQuoteID];
								
								// Existing IDs win: if this holds A and B and the import holds B
								// and C, the result is A, B and C, with this instance's B kept.
								if (this.QuotesData.ContainsKey(importingQuoteID) == false)
								{
									this.QuotesData.Add(
										importingQuoteID,
										toBeAppendedData.QuotesData[importingQuoteID]
									);
								}
							}
							
							// Append collections
							foreach (QuotesCollection importingCollection in toBeAppendedData.CollectionsData)
							{
								// Collections are matched by Title only, and the first match is
								// used.
								QuotesCollection targetCollection = this.CollectionsData.FirstOrDefault(
									archiveCollection => archiveCollection.Title == importingCollection.Title
								);
								
								if (targetCollection.IsNotNull())
								{
									foreach (String importingCollectionQuoteID in importingCollection.References)
									{
										// References are unioned without duplicates: target [1,2]
										// plus importing [2,3] gives [1,2,3].
										if (targetCollection.References.Contains(importingCollectionQuoteID) == false)
											targetCollection.References.Add(importingCollectionQuoteID);
									}
								}
								else
								{
									this.CollectionsData.Add(importingCollection);
								}
							}
						}
					)
				).ConfigureAwait(false);
			}
		}
	}
}
