/*
 * A selectable button linked to a UITabPage. A click reports to the page before the usual sound
 * and event. Selecting shows or hides the tab content, through the lobby's tween manager when the
 * content has a UITweenElement.
 */
using UnityEngine;

public class UITabButton : UISelectableButton
{
	public GameObject	m_TabContent;

	private UITabPage	m_TabPage;

	public void Initialize(UITabPage page)
    {
		m_TabPage = page;
	}
	
	public override void Select(bool select)
    {
		base.Select (select);
		if(m_TabContent != null)
        {
			UITweenElement uiTween = m_TabContent.GetComponent<UITweenElement>();
			if(uiTween != null)
            {
				// This path reads m_TabPage.Lobby, so Initialize must have been called before
				// selecting tweened content.
				uiTween.SetActiveUI (m_TabPage.Lobby.TweenManager, select);
			}
            else
            {
				m_TabContent.gameObject.SetActive(select);
			}
		}
	}
	
	protected override void OnClicked()
    {
		// Without Initialize, a click still plays the sound and raises the event, but no page is
		// told.
		if(m_TabPage != null)
        {
			m_TabPage.OnTabButtonClicked(this);
		}
		base.OnClicked ();
	}
}
