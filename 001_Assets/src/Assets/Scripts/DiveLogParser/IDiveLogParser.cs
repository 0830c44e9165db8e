/*
 * Turns one raw dive log into a list of parsed dive logs.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser
{
    public interface IDiveLogParser
    {
        List<DiveLog> GetDiveLogs(RawDiveLog rawDiveLog);
    }
}
