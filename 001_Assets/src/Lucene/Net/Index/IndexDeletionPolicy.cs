using System.Collections.Generic;

namespace Lucene.Net.Index
{

	/// <summary>
	/// OnInit runs once when the writer is created and OnCommit after each commit. Both get the
	/// same list shape, so one pruning routine can serve both.
	/// </summary>
	public interface IndexDeletionPolicy
    {
        /// <summary> This is called once when a writer is first
        /// instantiated to give the policy a chance to remove old
        /// commit points.
        /// 
        /// </summary>
        /// <param name="commits">List of commits</param>
        void OnInit<T>(IList<T> commits) where T : IndexCommit;

        /// <summary> This is called each time the writer completed a commit. 
        /// This gives the policy a chance to remove old commit points,
        /// or analyze.
        /// </summary>
        /// <param name="commits">List of commits</param>
        void OnCommit<T>(IList<T> commits) where T : IndexCommit;
	}
}
