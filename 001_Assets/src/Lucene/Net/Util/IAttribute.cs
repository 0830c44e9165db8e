using System;

namespace Lucene.Net.Util
{
    /// <summary> 
    /// Base interface for attributes.
	/// </summary>
    [CLSCompliant(false)]
	public interface IAttribute
	{
	}
}
