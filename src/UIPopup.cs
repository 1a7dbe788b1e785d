/*
 * Tells the lobby to go back, but only while this element is its current popup.
 */
using UnityEngine;

public class UIPopup : UILobbyElement {

	public void GoBack()
    {
		UILobby lobby = Lobby ? Lobby : UILobby.Current;
		if (lobby.IsCurrentPopup(this))
        {
			lobby.GoBack();
		}
	}	
}
