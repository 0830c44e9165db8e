/*
 * Exception contract that exposes an associated Message object through a read-only property.
 */
namespace Lucene.Net.Messages
{
	
	public interface INLSException
	{
		Message MessageObject{get;}
	}
}
