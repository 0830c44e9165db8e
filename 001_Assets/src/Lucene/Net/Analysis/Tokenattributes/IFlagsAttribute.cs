using Lucene.Net.Util;

namespace Lucene.Net.Analysis.Tokenattributes
{
    /// <summary> This attribute can be used to pass different flags down the tokenizer =>
    /// filter =>
    /// chain. You can use it for example to specify that a certain token is a
    /// complete identifier or part of it by setting one or multiple flags which
    /// can be extended by other local Token providers.
    /// 
    /// Note that flags from all Tokenizers/Filters are OR'ed together.
    /// </summary>
	public interface IFlagsAttribute:IAttribute
	{
		/// <summary> EXPERIMENTAL:  While we think this is here to stay, we may want to change it to be a long.
		/// <p/>
		/// 
		/// Get the bitset for any bits that have been set.  This is completely distinct from <see cref="ITypeAttribute.Type" />, although they do share similar purposes.
		/// The <see cref="Flags" /> can be used to distinguish between different types of tokens (such as
		/// a <c>Token</c> vs.  an <c>Identifier</c>).
		///
		/// <p/>The default value is 0.
		/// </summary>
		/// <returns> The bits
		/// </returns>
		int Flags
		{
			// Because flags are OR'ed, one filter setting 4 and another setting 1 leave 5. Two
			// filters using the same bit cannot be told apart afterwards.
			get;
			set;
		}
	}
}
