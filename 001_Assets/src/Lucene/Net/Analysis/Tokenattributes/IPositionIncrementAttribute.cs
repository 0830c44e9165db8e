using Lucene.Net.Util;

namespace Lucene.Net.Analysis.Tokenattributes
{
    /// <summary> The positionIncrement determines the position of this token
    /// relative to the previous Token in a <see cref="TokenStream" />, used in phrase
    /// searching.
    /// 
    /// <p/>The default value is one.
    /// 
    /// <p/>Some common uses for this are:
    /// 
    /// <list type="bullet">
    /// 
    /// <item>Set it to zero to put multiple terms in the same position.  This is
    /// useful if, e.g., a word has multiple stems.  Searches for phrases
    /// including either stem will match.  In this case, all but the first stem's
    /// increment should be set to zero: the increment of the first instance
    /// should be one.  Repeating a token with an increment of zero can also be
    /// used to boost the scores of matches on that token.</item>
    /// 
    /// <item>Set it to values greater than one to inhibit exact phrase matches.
    /// If, for example, one does not want phrases to match across removed stop
    /// words, then one could build a stop word filter that removes stop words and
    /// also sets the increment to the number of stop words removed before each
    /// non-stop word.  Then exact phrase queries will only match when the terms
    /// occur with no intervening stop words.</item>
    /// 
    /// </list>
    /// </summary>
	/// <seealso cref="Lucene.Net.Index.TermPositions">
	/// </seealso>
	public interface IPositionIncrementAttribute : IAttribute
	{	
		/// <summary>Gets or sets the position increment of this Token, the distance
		/// from the prior term. The default value is one.
		/// </summary>
		int PositionIncrement
        {
		    // In "quick the fox" with "the" dropped, fox gets increment 2. Quick then sits at
		    // position 0 and fox at 2, so the phrase "quick fox" no longer matches exactly. An
		    // increment of 0 puts a term at the same position as the one before it.
		    get;
            set;
		}
	}
}
