/*
 * Builds one avatar entry per configured character sprite under a container. After a short delay
 * it rebuilds the layout and starts the snapping scroller at the saved index. Confirming stores
 * the scroller's current page, passes the matching sprite to any subscriber and hides the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterSelection : MonoBehaviour
{
    [SerializeField]
    private CharacterSelectionData m_charData;
    [SerializeField]
    private CharSelectAvatarElement m_skinContainerPrefab;
    [SerializeField]
    private Transform m_container;
    [SerializeField]
    private ScrollSnapRect m_scrollSnapRect;

    public Action<Sprite> OnSelectedAvatarAction;
    
    /// <summary>
    /// PlayerPrefs key for the chosen avatar index, read with a default of 0.
    /// </summary>
    internal const string PF_KEY_AVATAR_IDX = "PLAYER_AVATAR_IDX";

    List<CharSelectAvatarElement> m_selectAvatarElements = new List<CharSelectAvatarElement>();
    
    void Awake()
    {
        PopulateAvatars();
    }

    void PopulateAvatars()
    {
        for (int i = 0; i < m_charData.CharacterAvatars.Count; i++)
        {
            var skinBtn = Instantiate(m_skinContainerPrefab);
            skinBtn.transform.SetParent(m_container, false);
            skinBtn.SetAvatarImage(m_charData.CharacterAvatars[i].m_avatarSprite);
            
            m_selectAvatarElements.Add(skinBtn);
        }

        StartCoroutine(Co_WAitToSetSnappingPositions());
    }

    IEnumerator Co_WAitToSetSnappingPositions()
    {
        yield return new WaitForSeconds(0.05f);
        // The delay plus a forced rebuild makes the container's layout include the new entries
        // before Init runs.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)m_container);
        m_scrollSnapRect.Init(PlayerPrefs.GetInt(PF_KEY_AVATAR_IDX, 0));
    }


    public void OnSelectClicked()
    {
        // The page is stored first because GetCurrentPlayerAvatar reads the index back from
        // PlayerPrefs.
        PlayerPrefs.SetInt(PF_KEY_AVATAR_IDX, m_scrollSnapRect.CurrentPage);
        OnSelectedAvatarAction?.Invoke(GetCurrentPlayerAvatar());
        this.gameObject.SetActive(false);
    }

    public Sprite GetCurrentPlayerAvatar()
    {
        int selectedAvatarIdx = PlayerPrefs.GetInt(PF_KEY_AVATAR_IDX, 0);
        return m_charData.CharacterAvatars[selectedAvatarIdx].m_avatarSprite;
    }
}
