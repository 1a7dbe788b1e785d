using UnityEngine;

/// <summary>
/// Sits beside a FlowerButton: holding it down sends another flower every
/// Settings.flowerContinueInterval seconds until it is let go.
/// </summary>
public class InGameFlowerContinueButton : MonoBehaviour
{
    FlowerButton m_FlowerButton;

    void Start()
    {
        m_FlowerButton = GetComponent<FlowerButton>();
        EventTriggerListener listener = EventTriggerListener.Get(gameObject);
        listener.onDown += OnDown;
        listener.onUp += OnUp;
        listener.onExit += OnUp;
    }

    void OnDown()
    {
        float interval = LocalPlayerDatabase.Settings.flowerContinueInterval;
        CancelInvoke("SendOne");
        // The press itself sends the first flower through the button's click.
        if (interval > 0)
            InvokeRepeating("SendOne", interval, interval);
    }

    void SendOne()
    {
        m_FlowerButton.OnClicked();
    }

    public void OnUp()
    {
        CancelInvoke("SendOne");
    }
}
