/*
 * Scroll list of champion cards. AddChampion instantiates the card prefab into the list, keeps its
 * script and sets it up with the hero's values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _GUI._Daikon.Menu.Champion
{
    public class UIChampionMenuCardsList : MonoBehaviour
    {
        public dfScrollPanel ScrollList;
        public UIChampionMenuCard ChampionMenuCardPrefab;

        private List<UIChampionMenuCard> _championCards = new List<UIChampionMenuCard>();

        /// <summary>
        /// ScrollList.AddPrefab creates the instance, and the card component is then looked up on
        /// it. The card is tracked before Setup runs.
        /// </summary>
        public void AddChampion(HeroInitValues heroInitValues)
        {
            var uiChampionMenuCard = ScrollList.AddPrefab(ChampionMenuCardPrefab.gameObject);
            var uiChampionMenuCardScript = uiChampionMenuCard.gameObject.GetComponent<UIChampionMenuCard>();
            
            _championCards.Add(uiChampionMenuCardScript);

            uiChampionMenuCardScript.Setup(heroInitValues);
        }
    }
}
