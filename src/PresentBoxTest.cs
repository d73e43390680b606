/*
 * A test receiver for a checked button: a parent name ending in 1 opens the shop scene, and one
 * ending in 3 goes back a scene or logs that none exists.
 */
using UnityEngine;
using System;

#pragma warning disable 0219

public class PresentBoxTest : MonoBehaviour, UIReceiver
{
	private void e_checkedBT(UIEvent ev)
	{
		GameObject parent = ev.parts.gameObject ;
		Debug.Log( parent.name ) ;

		if( parent.name.EndsWith( "1" ) ) {
			Singleton<SceneManager>.instance.changeScene( "shop" ) ;
		}

		if( parent.name.EndsWith( "3" ) ) {
			if( Singleton<SceneManager>.instance.backScene() ) {

			}
			else {
				Debug.Log( "============== Scene is TopLevel !!!! ===============" ) ;
			}
		}
	}

	public void UIReceiverReset()
	{
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}
