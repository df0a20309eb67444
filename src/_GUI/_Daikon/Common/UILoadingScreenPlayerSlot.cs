using UnityEngine;

namespace _GUI._Daikon.Common
{
    /// <summary>
    /// One player's slot on the game loading screen.
    /// </summary>
    public class UILoadingScreenPlayerSlot : MonoBehaviour
    {
        public dfTextureSprite playerAvatar;
        public dfTextureSprite playerPortrait;
        public dfLabel playerName;
        public dfControl selectHighlight;
        public dfControl selectHighlightFrame;
        public dfProgressBar loadingProgressBar;
    }
}
