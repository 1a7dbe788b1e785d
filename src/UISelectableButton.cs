/*
 * A Selectable that acts as a button with its own selected state. Select fades the m_Selected
 * overlay and tweens the text's colour and scale between remembered normal values and the selected
 * ones. The pointer handlers track press and hover, show m_Pressed while both hold and hide the
 * selection overlay meanwhile. A release inside without dragging calls OnClicked. Each image fade
 * first kills earlier tweens on that image, so quick changes do not overlap.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UISelectableButton : Selectable
{
    /// <summary>
    /// Writing this field alone plays no fades; Select is what updates the visuals.
    /// </summary>
    public bool m_IsSelected = false;
    public Image m_Selected;
	public Image m_Pressed;

	public float m_Fade = 0.2f;

	public Text	m_Text;
	private Color m_TextNormalColor;
	public Color m_TextSelectedColor = Color.white;
	private Vector3 m_TextNormalScale;
	public Vector3 m_TextSelectedScale = new Vector3(1,1,1);
	
    public AudioItem m_SoundClicked = null;
	public UnityEvent onButtonClicked;
	
	private bool m_PointerDown = false;
	private bool m_PointerEnter = false;

	/// <summary>
	/// The normal text colour and scale are captured on the first Select that has a text, from
	/// whatever the text shows at that moment.
	/// </summary>
	private bool m_InitializedTextNormal = false;


	/// <summary>
	/// DOKill(false) stops tweens without completing them, so no OnComplete callback runs on the
	/// destroyed button. On m_Selected, this happens only while it is selected.
	/// </summary>
	protected override void OnDestroy()
    {
		if(m_Pressed != null)
        {
			m_Pressed.DOKill (false);
		}
		if(m_Selected != null)
        {	
			if( m_IsSelected )
				m_Selected.DOKill (false);
		}
		base.OnDestroy ();
	}
	
	public virtual void Select(bool select)
    {
		m_IsSelected = select;
		
		if (m_Selected != null)
        {
			if (select)
            {
                m_Selected.gameObject.SetActive(true);
				// Killing first stops an unfinished fade-out, whose completion would otherwise
				// deactivate the overlay after this fade-in.
				m_Selected.DOKill (false);
				m_Selected.DOFade (1, m_Fade);
			} 
			else 
			{
				m_Selected.DOKill (false);
                // The overlay is deactivated only when the fade-out completes, so it stays visible
                // while fading.
                m_Selected.DOFade (0, m_Fade).OnComplete(()=>{m_Selected.gameObject.SetActive(false);} );
			}
		}

		if (m_Text != null)
        {
			if( !m_InitializedTextNormal)
            {
				m_TextNormalColor = m_Text.color;
				m_TextNormalScale = m_Text.rectTransform.localScale;
				m_InitializedTextNormal = true;
			}

			if(select)
            {
				m_Text.DOColor(m_TextSelectedColor, m_Fade);
				m_Text.rectTransform.DOScale(m_TextSelectedScale, m_Fade);
			}
			else
			{
				m_Text.DOColor(m_TextNormalColor, m_Fade);
				m_Text.rectTransform.DOScale(m_TextNormalScale, m_Fade);
			}
		}
	}
	
	/// <summary>
	/// Plays the click sound, then raises onButtonClicked; overrides can add behaviour around this.
	/// </summary>
	protected virtual void OnClicked()
    {
		SoundManager.PlayOnce(m_SoundClicked);
		onButtonClicked.Invoke();
	}

	public override void OnPointerUp(PointerEventData eventData)
    {
		if( m_PointerEnter )
        {
			FadePressedOut();
			// A click needs the press to have started on this button and the release to happen
			// inside it. A drag, such as a swipe in a scroll list, does not count.
			if( m_PointerDown && !eventData.dragging)
            {	
				OnClicked();
			}
		}
		// The press ends on every release, inside or outside, so a later release cannot click.
		m_PointerDown = false;
		base.OnPointerUp (eventData);
	}

	public override void OnPointerDown(PointerEventData eventData)
    {
		m_PointerDown = true;
		if( m_PointerEnter)
        {
			FadePressedIn();
		}
		base.OnPointerDown (eventData);
	}
	
	/// <summary>
	/// Sliding off while pressed hides the pressed overlay, and sliding back on restores it.
	/// </summary>
	public override void OnPointerExit(PointerEventData eventData)
    {
		m_PointerEnter = false;
		if( m_PointerDown )
        {
			FadePressedOut();
		}
		base.OnPointerExit(eventData);
	}
	
	public override void OnPointerEnter(PointerEventData eventData)
    {
		m_PointerEnter = true;
		if( m_PointerDown)
        {
			FadePressedIn();
		}
		base.OnPointerEnter(eventData);	
	}
	
	private void FadePressedIn()
    {
		if (m_Pressed != null)
        {
            m_Pressed.gameObject.SetActive(true);
			m_Pressed.DOKill (false);
			m_Pressed.DOFade(1, m_Fade);
		}
		// While pressed, a selected button's selection overlay fades out; FadePressedOut brings it
		// back if the button is still selected.
		if (m_Selected != null && m_IsSelected)
        {
			m_Selected.DOKill (false);
            m_Selected.DOFade(0, m_Fade).OnComplete(()=>{m_Selected.gameObject.SetActive(false);} );
		}
	}
	
	private void FadePressedOut()
    {
		if (m_Pressed != null)
        {
			m_Pressed.DOKill (false);
            m_Pressed.DOFade(0, m_Fade).OnComplete(()=>{m_Pressed.gameObject.SetActive(false);} );
		}
		if (m_Selected != null && m_IsSelected)
        {
            m_Selected.gameObject.SetActive(true);
			m_Selected.DOKill (false);
			m_Selected.DOFade(1, m_Fade);
		}
	}
}
