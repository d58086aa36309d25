using System.Collections.Generic;
using UnityEngine;

namespace DLFramework
{
    /// <summary>
    /// The list of opened cards. currentCardsList holds each opened card with the amount owned and
    /// is what the card effects are summed from.
    /// </summary>
    public class UICards : MonoBehaviour
    {
        static List<CardsData.Data> cardsList = null;

        /// <summary>
        /// Built from the save on first use; FlushCurrentCardsList rebuilds it.
        /// </summary>
        public static List<CardsData.Data> currentCardsList
        {
            get
            {
                if (null == cardsList)
                    FlushCurrentCardsList();
                return cardsList;
            }
        }

        public CardsListItem itemPrefab;
        public Transform itemContainer;

        /// <summary>
        /// Reads the opened amount of every card type and quality from the save.
        /// </summary>
        public static void FlushCurrentCardsList()
        {
            List<CardsData.Data> list = new List<CardsData.Data>();
            foreach (CardsData.Data data in DLSingleton<DataManager>.Instance.CardsData.m_Data)
            {
                int amount = SaveData.CARD.LOAD(data.type, data.quality, true);
                if (amount > 0)
                {
                    CardsData.Data card = CardsData.GetCopy(data, amount);
                    card.isOpened = true;
                    list.Add(card);
                }
            }
            cardsList = list;
        }

        void OnEnable()
        {
            Messenger.AddListener(DLEvents.UI_UPDATE_CARD_LIST, ShowCards);
            ShowCards();
        }

        void OnDisable()
        {
            Messenger.RemoveListener(DLEvents.UI_UPDATE_CARD_LIST, ShowCards);
        }

        /// <summary>
        /// One row per opened card.
        /// </summary>
        void ShowCards()
        {
            for (int i = itemContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(itemContainer.GetChild(i).gameObject);
            }

            List<CardsData.Data> list = currentCardsList;
            for (int i = 0; i < list.Count; i++)
            {
                CardsListItem item = Instantiate(itemPrefab, itemContainer);
                item.SetItemData(list[i], i);
            }
        }
    }
}
