namespace Lucene.Net.Index
{
	
	/// <summary> Provides access to stored term vector of 
	/// a document field.  The vector consists of the name of the field, an array of the terms tht occur in the field of the
	/// {@link Lucene.Net.Documents.Document} and a parallel array of frequencies.  Thus, getTermFrequencies()[5] corresponds with the
	/// frequency of getTerms()[5], assuming there are at least 5 terms in the Document.
	/// </summary>
	public interface ITermFreqVector
	{
		/// <summary> The {@link Lucene.Net.Documents.Field} name.</summary>
		/// <returns> The name of the field this vector is associated with.
		/// </returns>
		System.String Field{get;}

        /// <summary> The number of terms in the term vector.</summary>
		int Size{get;}

		/// <summary> An Array of term texts in alphabetical order.</summary>
		/// <returns> An array of terms in alphabetical order.  If this field was stored w/ offsets and positions (using {@link Lucene.Net.Documents.Field#TermVector#WITH_POSITIONS_OFFSets}) then this 
		/// array may be cast into {@link TermPositionVector}.
		/// </returns>
		System.String[] GetTerms();
		
		/// <summary>Array of term frequencies. Locations of the array correspond one to one
		/// to the terms in the array obtained from <code>getTerms</code>
		/// method. Each location in the array contains the number of times this
		/// term occurs in the document or the document field.
		/// </summary>
		int[] GetTermFrequencies();
		
		/// <summary>Return an index in the term numbers array returned from
		/// <code>getTerms</code> at which the term with the specified
		/// <code>term</code> appears. If this term does not appear in the array,
		/// return -1.
		/// </summary>
		int IndexOf(System.String term);
		
		/// <summary>Just like <code>indexOf(int)</code> but searches for a number of terms
		/// at the same time. Returns an array that has the same size as the number
		/// of terms searched for, each slot containing the result of searching for
		/// that term number.
		/// 
		/// </summary>
		/// <param name="terms">array containing terms to look for
		/// </param>
		/// <param name="start">index in the array where the list of terms starts
		/// </param>
		/// <param name="len">the number of terms in the list
		/// </param>
		int[] IndexesOf(System.String[] terms, int start, int len);
	}
}
