/*
 * Raises the local hero's team bots to hard difficulty once players are unlocked, but only in
 * tutorial mode. Initialize subscribes to the game manager's unlock event and returns the
 * component, so the caller can add, subscribe and store it in one expression. OnDestroy removes
 * the subscription.
 */
using System;
using System.Linq;

using Assets._Controller;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets.game;

using UnityEngine;

namespace Assets._Tutorial
{
    class TutorialBotsDifficultySetter : MonoBehaviour
    {
        public TutorialBotsDifficultySetter Initialize()
        {
            GameManager.instance.onPlayersUnlockedEvent += instance_onPlayersUnlockedEvent;
            return this;
        }

        void instance_onPlayersUnlockedEvent()
        {
            if (TutorialManager.instance.isTutorialModeOn)
                SetPlayerTeamBotsToHard();
        }

        void SetPlayerTeamBotsToHard()
        {
            var playerTeamBots = EntityManager.instance.GetEntitiesOfType(PlayerManager.instance.LocalHeroTeam, EType.Bot);
            // Bots whose controller is not a HeroMasterController are skipped by OfType.
            foreach (var bot in playerTeamBots
                .Select(bot => bot.Controller)
                .OfType<HeroMasterController>())
            {
                bot.heroAI.Difficulty.DifficultyLevel = BotDifficulty.DiffLvl.Hard;
                Debug.Log("Bot " + bot.Hero + "set to Hard.", this);
            }
        }

        protected void OnDestroy()
        {
            // Any NullReferenceException raised while unsubscribing is logged as a warning instead
            // of leaving OnDestroy.
            try
            {
                GameManager.instance.onPlayersUnlockedEvent -= instance_onPlayersUnlockedEvent;
            }
            catch (NullReferenceException ex)
            {
                Debug.LogWarning("NullReferenceException in OnDestroy\n" + ex, this);
            }
        }

    }
}
