using System.Collections.Generic;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// Game event messages: each is shown in MessageLabel for MessageTime seconds, one after the
    /// other in the order they came.
    /// </summary>
    public class HUDGameMessage : HUDElement
    {
        public dfLabel MessageLabel;
        public float MessageTime = 3f;

        private readonly Queue<string> messages = new Queue<string>();
        private float timeLeft;

        public void AddMessage(string text, GameMessageType type)
        {
            messages.Enqueue(text);
        }

        /// <summary>
        /// A message about what the entity did, e.g. "Geralt stole the enemy intel!".
        /// </summary>
        public void AddMessage(IEntityControllable entity, GameMessageType type)
        {
            string who = entity != null ? entity.EntityName : string.Empty;
            switch (type)
            {
                case GameMessageType.INTEL_STOLEN:
                    AddMessage(who + " stole the enemy intel!", type);
                    break;
                case GameMessageType.CONQUEST_CAPTURED:
                    AddMessage(who + " captured a conquest point!", type);
                    break;
                default:
                    AddMessage(who, type);
                    break;
            }
        }

        /// <summary>
        /// A message about what the team did, e.g. "Team Blue captured a conquest point!".
        /// </summary>
        public void AddMessage(Team team, GameMessageType type)
        {
            switch (type)
            {
                case GameMessageType.CONQUEST_CAPTURED:
                    AddMessage("Team " + team + " captured a conquest point!", type);
                    break;
                case GameMessageType.INTEL_STOLEN:
                    AddMessage("Team " + team + " stole the enemy intel!", type);
                    break;
                default:
                    AddMessage("Team " + team, type);
                    break;
            }
        }

        protected virtual void Update()
        {
            if (timeLeft > 0f)
            {
                timeLeft -= Time.deltaTime;
                if (timeLeft > 0f)
                    return;
                Hide();
            }

            if (messages.Count == 0)
                return;

            if (MessageLabel != null)
                MessageLabel.Text = messages.Dequeue();
            else
                messages.Dequeue();
            timeLeft = MessageTime;
            Show();
        }
    }
}
