/*
 * Carries only a metadata dictionary, which this class never assigns, so it starts null.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.Metadata {
	public class SelectiveMetaData : IDiveLogMetaData {

		public Dictionary<string, object> metadata { get; set; }
	}
}
