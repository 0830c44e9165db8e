namespace Lucene.Net.Documents
{
	
	/// <summary> Similar to a {@link java.io.FileFilter}, the FieldSelector allows one to make decisions about
	/// what Fields get loaded on a {@link Document} by {@link Lucene.Net.Index.IndexReader#Document(int,Lucene.Net.Documents.FieldSelector)}
	/// </summary>
	public interface FieldSelector
	{
		/// <param name="fieldName">the field to accept or lazy load or...
		/// </param>
		/// <returns> the {@link FieldSelectorResult} for the {@link Field}
		/// </returns>
		FieldSelectorResult Accept(System.String fieldName);
	}
}
