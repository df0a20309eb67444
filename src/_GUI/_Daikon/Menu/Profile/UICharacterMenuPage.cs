/*
 * Base page with empty hooks for hero binding and clearing, for overriding.
 */
using Assets._OutGame;

namespace _GUI._Daikon.Menu.Profile
{
    public class UICharacterMenuPage : _GUI._Daikon.Core.UIMenu
	{
        public virtual void InitWithHeroInitValues(Hero hero) { 
		
		}

		public virtual void Clear(){

		}
	}
}
