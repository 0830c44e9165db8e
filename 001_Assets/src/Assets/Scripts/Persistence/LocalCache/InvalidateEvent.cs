/*
 * Event arguments saying what changed in the cache: a set of IDs or a flag covering everything,
 * plus whether the change came from a local or a remote source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Persistence.LocalCache
{
    public class InvalidateEvent<T> : EventArgs
    {
        public enum ChangeSources
        {
            Local,
            Remote,
        }

        public IEnumerable<T> Ids { get; set; }

        public bool InvalidateAll { get; set; }

        public ChangeSources ChangeSource;

        public override string ToString()
        {
            // When Ids is null, only the InvalidateAll line is produced.
            return "InvalidateEvent: InvalidateAll [" + InvalidateAll + "] \n" + (Ids == null ? string.Empty : string.Join(" ", Ids.Select(x => "ID [" + x + "]")));
        }
    }
}
