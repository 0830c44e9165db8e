/*
 * Supplies a single last-modified DateTime value.
 */
using System;

namespace Assets.Scripts.Persistence
{
    public interface IDateTimeProvider
    {
        DateTime LastModified();
    }
}
