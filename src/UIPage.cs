/*
 * Tells the lobby to go back, but only while this element is its current page.
 */
using UnityEngine;

public class UIPage : UILobbyElement {
	
	public void GoBack()
    {
		UILobby lobby = Lobby ? Lobby : UILobby.Current;
		if (lobby.IsCurrentPage(this))
        {
			lobby.GoBack();
		}
	}
}
