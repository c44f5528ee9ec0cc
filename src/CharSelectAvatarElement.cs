/*
 * Avatar list entry that displays whatever sprite it is handed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharSelectAvatarElement : MonoBehaviour
{
    [SerializeField]
    private Image m_avatarImg;

    public void SetAvatarImage(Sprite sprite)
    {
        m_avatarImg.sprite = sprite;
    }
}
