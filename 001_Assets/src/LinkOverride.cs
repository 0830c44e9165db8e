/*
 * Component holding two public positions; DrawLine and Update are empty.
 */
using UnityEngine;
public class LinkOverride : MonoBehaviour
{

	public Vector3 pos_0;
	public Vector3 pos_1;

	public void DrawLine()
	{
	}

	void Update()
	{
	}

}
