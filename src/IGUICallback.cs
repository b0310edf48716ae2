/*
 * Callbacks for GUI input: buttons for mobile, view change, turn, target and item use, plus splash
 * and screen taps.
 */
using UnityEngine;
using Item;

//-----------------------------------------------------------------------------
public interface IGUICallback
{
	void Button_Mobile();
	void Button_View( Viewer.ChangeType _Type );
	void Button_Turn();
	void Button_Target( Mobile _Target );
	void Button_UseItem( Item.Item _Item );
	void Splash_Tap();
	void Screen_Tap( Vector2 _MousePos );
}
