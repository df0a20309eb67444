using UnityEngine;

namespace _GUI._Daikon.HUD.Item
{
    /// <summary>
    /// One kill-log row of HUDLogs: the killer's icon and the victim's icon.
    /// </summary>
    public class LogHUDItem : MonoBehaviour
    {
        public dfTextureSprite attackerIcon;
        public dfTextureSprite targetIcon;

        public void Init(Texture2D attacker, Texture2D target)
        {
            attackerIcon.Texture = attacker;
            targetIcon.Texture = target;
        }
    }
}
