/*
 * Holds a target index and a gas mix string; ToString renders them in brackets, e.g.
 * "[TargetIndex: 2][Gas Mix: …]" for index 2.
 */
using UnityEngine;

namespace Assets.Scripts.Graph {
	public class AnnotationGraphOverlayDO {

		public int targetIndex;
		public string gasMix;

		public AnnotationGraphOverlayDO(int _targetIndex, string _gasMix) {
			targetIndex = _targetIndex;
			gasMix = _gasMix;
		}

		public override string ToString() {
			return "[TargetIndex: " + targetIndex + "]" + "[Gas Mix: " + gasMix + "]";
		}
	}
}
