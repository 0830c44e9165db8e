using BooleanClause = Lucene.Net.Search.BooleanClause;

namespace Lucene.Net.Search
{
    /// <summary>The abstraction used in {@link BooleanClause} to represent Occurs (MUST, SHOULD, MUST NOT).</summary>
    public enum Occur
    {
        /// <summary>Use this operator for clauses that <i>must</i> appear in the matching documents.</summary>
        MUST,

        /// <summary>Use this operator for clauses that <i>should</i> appear in the 
        /// matching documents. For a BooleanQuery with no <c>MUST</c> 
        /// clauses one or more <c>SHOULD</c> clauses must match a document 
        /// for the BooleanQuery to match.
        /// </summary>
        /// <seealso cref="BooleanQuery.SetMinimumNumberShouldMatch"/>
        SHOULD,

        /// <summary>Use this operator for clauses that <i>must not</i> appear in the matching documents. 
        /// Note that it is not possible to search for queries that only consist
        /// of a <c>MUST_NOT</c> clause.
        /// </summary>
        MUST_NOT
    }
}
