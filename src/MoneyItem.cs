/*
 * Keeps the coin and diamond labels in sync with the local player's info while enabled, and shows
 * 0 for both when no player info is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyItem : MonoBehaviour
{
	public Text m_CoinText;
	public Text m_DiamondText;
	
	void OnEnable()
	{
		LocalPlayerDatabase.OnPlayerInfoChanged += OnPlayerInfoChanged;
		
		OnPlayerInfoChanged();
	}
	
	void OnDisable()
	{
		LocalPlayerDatabase.OnPlayerInfoChanged -= OnPlayerInfoChanged;
	}

	void OnPlayerInfoChanged()
	{
		GameMessages.HttpResponsePlayerInfo player = LocalPlayerDatabase.PlayerInfo;
		if (player != null)
		{
			m_CoinText.text = player.gold.ToString();
			m_DiamondText.text = player.diamonds.ToString();
		}
		else
		{
			m_CoinText.text = "0";
			m_DiamondText.text = "0";
		}
	}
}
