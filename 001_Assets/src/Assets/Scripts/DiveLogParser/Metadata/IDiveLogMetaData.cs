/*
 * Exposes a settable dictionary of metadata keyed by string, with untyped values.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.Metadata
{
    public interface IDiveLogMetaData
    {
        Dictionary<string, object> metadata { get; set; }
    }
}
