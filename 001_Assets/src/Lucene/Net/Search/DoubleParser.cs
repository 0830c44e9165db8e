using System;
using Lucene.Net.Index;

namespace Lucene.Net.Search
{
	
	/// <summary> Interface to parse doubles from document fields.</summary>
	/// <seealso cref="Lucene.Net.Search.FieldCache.GetDoubles(Lucene.Net.Index.IndexReader, String, Lucene.Net.Search.DoubleParser)">
	/// </seealso>
    public interface DoubleParser : Parser
	{
		/// <summary>Return a double representation of this field's value.</summary>
		double ParseDouble(System.String string_Renamed);
	}
}
