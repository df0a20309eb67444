// Namespaces the game files name only in using directives; none of their types is used, so each is
// declared empty here (those of outside libraries too: an empty namespace of another assembly is not
// seen by the compiler).
namespace _GUI._COIN
{
}

namespace _GUI._Daikon.Animation.Profile
{
}

namespace _GUI._Daikon.Menu.Shop
{
}

namespace _GUI._Daikon.MobileInput
{
}

namespace _GUI._Daikon.Selection
{
}

namespace _OutGame
{
}

namespace Assets._Audio
{
}

namespace Assets._AudioAbility
{
}

namespace Assets._Characteristics._Effects
{
}

namespace Assets._Characteristics._Skills
{
}

namespace Assets._Common._Containers
{
}

namespace Assets._Common.Game
{
}

namespace Assets._Common.Input
{
}

namespace Assets._Common.TriggerDetector
{
}

namespace Assets._Controllable._Initializer
{
}

namespace Assets._Controllable._Items
{
}

namespace Assets._Controllable.Base.Items
{
}

namespace Assets._Controllable.BasicEntity.Managers
{
}

namespace Assets._Controllable.Hero
{
}

namespace Assets._Controllable.Manager.Events
{
}

namespace Assets._Controllable.Manager.EventsData
{
}

namespace Assets._Controllable.Tasks
{
}

namespace Assets._Controllable.VendorEntity
{
}

namespace Assets._Controller.Basic
{
}

namespace Assets._Controller.Monster
{
}

namespace Assets._Controller.Support
{
}

namespace Assets._Controller.Support.Spawn
{
}

namespace Assets._Controller.Support.Tower
{
}

namespace Assets._Core.Utils.Math
{
}

namespace Assets._Daikon._System
{
}

namespace Assets._Effect.Level
{
}

namespace Assets._Effect.LevelImpl
{
}

namespace Assets._Effects._AdditionalStates
{
}

namespace Assets._Effects._Boosts
{
}

namespace Assets._Effects.Skills.ScriptableSkills
{
}

namespace Assets._Game.Actor
{
}

namespace Assets._GUI._Daikon.Menu.Play
{
}

namespace Assets._GUI._Daikon.Menu.Profile
{
}

namespace Assets._GUI._Daikon.Menu.Shop.MainRibbon
{
}

namespace Assets._GUI._Daikon.Menu.Shop.Page.ItemPreBestia
{
}

namespace Assets._GUI._Daikon.Menu.Social
{
}

namespace Assets._GUI._Daikon.Screen
{
}

namespace Assets._GUI._Daikon.Tutorial
{
}

namespace Assets._GUI._Daikon.Utilities
{
}

namespace Assets._GUI.HUD.Menus
{
}

namespace Assets._GUI.Menus
{
}

namespace Assets._Interactables
{
}

namespace Assets._Interactables.Structures
{
}

namespace Assets._Inventory.New.Items
{
}

namespace Assets._Manager._PersistentManagers
{
}

namespace Assets._Quality
{
}

namespace Assets._Quest
{
}

namespace Assets._QuickGame.Arena
{
}

namespace Assets._Scripts.Gui
{
}

namespace Assets._Sound
{
}

namespace Assets._Soundsystem._Placeholders
{
}

namespace Assets._Stats
{
}

namespace Assets._Texture
{
}

namespace Assets._Utilities
{
}

namespace Assets._Utility
{
}

namespace Assets.entities
{
}

namespace Assets.entities.characters
{
}

namespace Assets.Managers
{
}

namespace Assets.Scripts.Account_system
{
}

namespace Assets.Scripts.Assets
{
}

namespace Assets.Scripts.Assets._Manager
{
}

namespace Assets.Scripts.GameGui.Hud.MiniMap
{
}

namespace Assets.Scripts.Mini15
{
}

namespace Assets.spell
{
}

namespace Assets.team
{
}

namespace Assets.Uma
{
}

namespace Data
{
}

namespace FenvodorCore.User
{
}

namespace Galmetec.ServerEngine.Client.Model.Room
{
}

namespace Galmetec.ServerEngine.Common.Dictionary
{
}

namespace ItemGenerator
{
}

namespace P31._Client
{
}

namespace P31.Data
{
}

namespace Popup_Variables
{
}

namespace UI
{
}

namespace UnityConstants
{
}

namespace Valteren
{
}

namespace ModestTree
{
}

namespace Daikon.DaikonAnalyze
{
}

namespace Daikon.DaikonUI
{
}

namespace Daikon.DaikonUnitySystemWrapper
{
}

namespace Daikon.DaikonUtility
{
}

namespace Daikon.DaikonUX.Input
{
}

namespace Daikon.Flow
{
}

namespace Xft
{
}

namespace P31RestKit
{
}

namespace Lean
{
}
