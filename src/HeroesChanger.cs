/*
 * Lets the player step through a list of hero stats, buy the selected hero and show whether it is
 * owned. The selected index is kept in the shared Statistic instance. NextHero and PrevHero wrap
 * that index around the list, then ChangeHero passes it to the ReSkinAnimation on this object and
 * picks the normal or hidden material.
 */
using UnityEngine;

public class HeroesChanger : MonoBehaviour {
    /// <summary>
    /// Raised with true when the current hero still has to be bought, and with false once it is
    /// owned.
    /// </summary>
    public event BoolAction TriggerBuyButton;
    public Material NormalSpriteMat;
    public Material HideSpriteMat;
    public System.Collections.Generic.List < HeroStats > Stats = new System.Collections.Generic.List < HeroStats > (1);
    private ReSkinAnimation reSkinAnimation;
    private SpriteRenderer spriteRenderer;
    

    public void NextHero()
    {
        // Wraps past the end: with three heroes, index 2 goes to 0.
        if (Statistic.statistic.CurrentHeroId == Stats.Count -1)
        {
            Statistic.statistic.CurrentHeroId = 0;
        }
        else
        {
            Statistic.statistic.CurrentHeroId++;
        }
        ChangeHero();
    }
    public void PrevHero()
    {
        if (Statistic.statistic.CurrentHeroId == 0)
        {
            Statistic.statistic.CurrentHeroId = Stats.Count -1;
        }
        else
        {
            Statistic.statistic.CurrentHeroId--;
        }
        ChangeHero();
    }
    public void BuyHero()
    {
        bool isPurseEnoughMoney = false;
        // A rated hero counts as affordable once the URL opens, so the steps below also run for
        // it, including subtracting its Cost.
        if (Stats[Statistic.statistic.CurrentHeroId].IsRatedHero)
        {
            isPurseEnoughMoney = true;
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.BrireraLandevia.BridgeHero");
        }
        else
        {
            isPurseEnoughMoney=Statistic.statistic.CoinsCount>=Stats[Statistic.statistic.CurrentHeroId].Cost;
        }
        if(isPurseEnoughMoney)
        {
            Statistic.statistic.CoinsCount-=Stats[Statistic.statistic.CurrentHeroId].Cost;
            Statistic.statistic.BoughtHeroesId.Add(Statistic.statistic.CurrentHeroId);
            spriteRenderer.material=NormalSpriteMat;
            if (TriggerBuyButton != null)
            {
                TriggerBuyButton(false);
            }
            Statistic.Save();
        }
    }
    public bool IsHeroBought()
    {
        // A hero is owned if it is in the bought list, or if it is free from the start and not
        // rated; a rated hero counts only once it is listed.
        if (Statistic.statistic.BoughtHeroesId.Contains(Statistic.statistic.CurrentHeroId) || (Stats[Statistic.statistic.CurrentHeroId].IsReadyFromStart && !Stats[Statistic.statistic.CurrentHeroId].IsRatedHero))
        {
            return true;
        }
        return false;
    }

    void ChangeHero()
    {
        reSkinAnimation.CharacterId = Statistic.statistic.CurrentHeroId;
        if(IsHeroBought())
        {
            if(TriggerBuyButton!=null)
            {
                TriggerBuyButton(false);
            }
            spriteRenderer.material=NormalSpriteMat;
                // Saving happens only in this branch, so here only an owned selection is written
                // to disk.
                Statistic.Save();
        }
        else
        {
            if (TriggerBuyButton != null)
            {
                TriggerBuyButton(true);
            }
            spriteRenderer.material=HideSpriteMat;
        }
    }
    void Awake()
    {
            // ChangeHero uses both components without checking them, so they must be on this same
            // object.
            reSkinAnimation=GetComponent<ReSkinAnimation>();
            spriteRenderer=GetComponent<SpriteRenderer>();
    }
    void AddNew()
    {
        Stats.Add(new HeroStats());

    }
    void Remove(int index)
    {
        Stats.RemoveAt(index);
    }


}
