/*
 * Ripple source contract that supplies RippleData and is notified when ripples are created and
 * destroyed.
 */
using UnityEngine;

namespace MaterialUI
{
	public interface IRippleCreator
	{

		void OnCreateRipple();

		void OnDestroyRipple();

		RippleData rippleData { get; }

	}
}
