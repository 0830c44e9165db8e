using Payload = Lucene.Net.Index.Payload;
using Lucene.Net.Util;

namespace Lucene.Net.Analysis.Tokenattributes
{
    /// <summary> The payload of a Token. See also <see cref="Lucene.Net.Index.Payload" />.</summary>
	public interface IPayloadAttribute:IAttribute
	{
        /// <summary> 
        /// the payload of this Token
        /// </summary>
        /// <remarks><see cref="Lucene.Net.Index.Payload" /> for more details</remarks>
		Payload Payload { get; set; }
	}
}
