using System;
using Lucene.Net.Search;

namespace Lucene.Net.Search
{
	
	/// <summary> Interface to parse floats from document fields.</summary>
	/// <seealso cref="Lucene.Net.Search.FieldCache.GetFloats(Lucene.Net.Index.IndexReader, String, Lucene.Net.Search.FloatParser)">
	/// </seealso>
    public interface FloatParser : Parser
	{
		/// <summary>Return a float representation of this field's value.</summary>
		float ParseFloat(System.String string_Renamed);
	}
}
