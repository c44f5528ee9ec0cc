/*
 * Asset listing the selectable character avatars, each with an unlocked flag, a sprite for menus
 * and a material to apply.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName="Data", menuName="CharacterSelectionData", order=2)]  
public class CharacterSelectionData : ScriptableObject
{
    public List<Avatar> CharacterAvatars;

    [System.Serializable]
    public struct Avatar
    {
        public bool m_isUnlocked;
        public Sprite m_avatarSprite;
        public Material m_avatarMat;
    }
}
