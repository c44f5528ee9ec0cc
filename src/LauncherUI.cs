/*
 * Drives the launcher screen: it forwards the connect button to the game launcher, shows the
 * avatar picked in the character selection panel, and sets an animator flag while the on-screen
 * keyboard is shown. Start installs the avatar callback and shows the current avatar.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UnityEngine;

using TMPro;

public class LauncherUI : MonoBehaviour {
	[SerializeField]
	private GameLauncher m_gameLauncher;

	[SerializeField]
	private CharacterSelection m_charSelection;

	[SerializeField]
	private Image m_currentPlayerAvatar;

	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private TextMeshProUGUI m_crownsOwned;

	void Start()
	{
		// The label's own text is the format string, so it needs a {0} placeholder; with no stored
		// crowns it shows 0.
		m_crownsOwned.text = string.Format(m_crownsOwned.text, PlayerPrefs.GetInt(PMGameManager.PF_KEY_CROWNS, 0));
		TouchScreenKeyboard.hideInput = true;

		m_charSelection.OnSelectedAvatarAction = OnAvatarChanged;
		this.OnAvatarChanged(m_charSelection.GetCurrentPlayerAvatar());
	}

	public void OnConnectClicked()
	{
		m_gameLauncher.Connect();
	}

	public void OnAvatarClicked()
	{
		m_charSelection.gameObject.SetActive(true);
	}

	public void OnAvatarChanged(Sprite newAvatar)
	{
		m_currentPlayerAvatar.sprite = newAvatar;
	}

	public void ShowNameWithKeyboardVisible()
	{
		m_animator.SetBool("ShowKeyboard", true);
	}

	public void HideNameWithKeyboardVisible()
	{
		m_animator.SetBool("ShowKeyboard", false);
	}
}
