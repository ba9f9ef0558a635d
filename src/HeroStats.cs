/*
 * Holds a hero's coin price and whether it is available from the start, and builds a localized
 * label: either a rating prompt or a buy offer with the cost in gold.
 */
using UnityEngine;
using Soomla.Store;

[System.Serializable]
public class HeroStats
{
    public int Cost;
    public bool IsReadyFromStart;

    public bool IsRatedHero
    {
        get
        {
            // Both conditions are needed: a cost of 0 without IsReadyFromStart still gets the buy
            // text, showing 0.
            if(Cost == 0 && IsReadyFromStart)
            {
                return true;
            }
            return false;
        }
    }

    public string Description
    {
        get
        {
            if(IsRatedHero)
            {
                return Lang.GetString("rate_game");
            }
            string coinCost = string.Format("<color=\"#FFD952\">{0}</color>", Cost);
            return string.Format(Lang.GetString("buy_for"), coinCost);
        }
    }


}
