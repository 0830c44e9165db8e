using System;
using Lucene.Net.Search;

namespace Lucene.Net.Search
{
	
	/// <summary> Interface to parse bytes from document fields.</summary>
	/// <seealso cref="Lucene.Net.Search.FieldCache.GetBytes(Lucene.Net.Index.IndexReader, String, Lucene.Net.Search.ByteParser)">
	/// </seealso>
    public interface ByteParser : Parser
	{
		/// <summary>Return a single Byte representation of this field's value.</summary>
		sbyte ParseByte(System.String string_Renamed);
	}
}
