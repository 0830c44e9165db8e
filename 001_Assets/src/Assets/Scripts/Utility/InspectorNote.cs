/*
 * Holds free-form multi-line notes editable in the Unity Inspector.
 */
using UnityEngine;

namespace Assets.Scripts.Utility
{
public class InspectorNote : MonoBehaviour {
	[TextArea(8, 20)]
	[SerializeField]
	private string _notes;
}
}
