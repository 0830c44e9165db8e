/*
 * Single-event contract for ProgressEvent notifications; the data and sync service interfaces here
 * inherit it.
 */
using System;

namespace Assets.Scripts.UI.Helpers
{
    public interface IProgressProvider
    {
        event EventHandler<ProgressEvent> Progress;
    }
}
