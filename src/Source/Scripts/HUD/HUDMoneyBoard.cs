/*
 * Keeps a gem leaderboard for the players in a match, with the top three in fixed rows and the
 * local player's own place in a separate row. InitBoards must run first: it creates the player
 * list and subscribes to the Messenger kick and restart messages. Those messages remove or add a
 * player and unsubscribe from or subscribe to that player's MoneyComponent change event. Every
 * membership or money change runs the same refresh: sort the list by CurrentGems in descending
 * order, then redraw the top rows, then the local row.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.UI;

public class HUDMoneyBoard : MonoBehaviour
{
    [SerializeField]
    protected TRankElem[] rankElems;
    [SerializeField]
    protected TRankElem rankSelf;
    [SerializeField]
    protected bool UsedGems = true;

    protected List<AIPlayer> allObjects;

    /// <summary>
    /// One board row. Its rank text may be left null, which the top-rows code checks for its first
    /// two rows.
    /// </summary>
    [System.Serializable]
    public class TRankElem
    {
        public GameObject GO;
        public Text rank;
        public Text name;
        public Text count;
    }

    public void InitBoards()
    {
        allObjects = new List<AIPlayer>();

        Messenger<AIController>.AddListener(MessageTypes.PlayerKick, onPlayerKick);
        Messenger<AIController>.AddListener(MessageTypes.PlayerRestart, onPlayerRestart);
    }

    protected void onPlayerKick(AIController aiCtrl)
    {
        AIPlayer Player = aiCtrl as AIPlayer;
        // Only a player already tracked is removed, so a kick for an unknown controller leaves the
        // board and subscriptions as they are.
        if (null != Player && allObjects.Contains(Player))
        {
            MoneyComponent moneyComp = Player.MoneyComp;
            moneyComp.OnNotify_ValueChanged -= OnNotify_ValueChanged;

            allObjects.Remove(Player);
            doUpdateScoreboard();
        }
    }

    protected void onPlayerRestart(AIController aiCtrl)
    {
        AIPlayer Player = aiCtrl as AIPlayer;
        // The Contains check keeps a restart from adding the same player twice or subscribing
        // twice to its money event.
        if (null != Player && !allObjects.Contains(Player))
        {
            allObjects.Add(Player);

            MoneyComponent moneyComp = Player.MoneyComp;
            moneyComp.OnNotify_ValueChanged += OnNotify_ValueChanged;

            doUpdateScoreboard();
        }
    }

    /// <summary>
    /// Redraws from each player's current CurrentGems rather than from Value.
    /// </summary>
    protected void OnNotify_ValueChanged(AController aiCtrl, int Value)
    {
        if (null != aiCtrl)
        {
            doUpdateScoreboard();
        }
    }

    /// <summary>
    /// Order matters here: both redraw steps read list positions as ranks, so the sort must come
    /// first.
    /// </summary>
    protected void doUpdateScoreboard()
    {
        doSortAllScore();
        doUpdateAllScore();
        doUpdateLocalRanking();
    }

    protected void doUpdateAllScore()
    {
        // Fills at most three rows using rich-text color tags: first place yellow, second green,
        // third plain. The third row gets only its name and count set. rankElems must hold at
        // least three entries.
        int allCount = Mathf.Min(3, allObjects.Count);
        int i = 0;
        for (i = 0; i < allCount; i++)
        {
            AIPlayer p = allObjects[i];
            if (null != p)
            {
                rankElems[i].GO.SetActive(true);
                if (i == 0)
                {
                    rankElems[i].name.text = string.Format("<color=#ffff00>{0}</color>", p.PlayerName);
                    rankElems[i].count.text = string.Format("<color=#ffff00>{0}</color>", p.CurrentGems);

                    if (null != rankElems[i].rank)
                    {
                        rankElems[i].rank.text = string.Format("<color=#ffff00>{0}</color>", i + 1);
                    }
                }
                else if (i == 1)
                {
                    rankElems[i].name.text = string.Format("<color=#00ff00>{0}</color>", p.PlayerName);
                    rankElems[i].count.text = string.Format("<color=#00ff00>{0}</color>", p.CurrentGems);
                    if (null != rankElems[i].rank)
                    {
                        rankElems[i].rank.text = string.Format("<color=#00ff00>{0}</color>", i + 1);
                    }
                }
                else
                {
                    rankElems[i].name.text      = p.PlayerName;
                    rankElems[i].count.text     = p.CurrentGems.ToString();
                }                
            }
        }

        // Hides the rows left unfilled; with two players, only row 2 is hidden.
        for (; i < 3; i++)
        {
            rankElems[i].GO.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the first locally controlled player in sorted order and shows its index plus one as
    /// "#n". If no player is local, rankSelf keeps its earlier text.
    /// </summary>
    protected void doUpdateLocalRanking()
    {
        int allCount = allObjects.Count;
        for (int i = 0; i < allCount; i++)
        {
            AIPlayer p = allObjects[i];
            if (p.IsLocalControll)
            {
                
                if (i == 0)
                {
                    rankSelf.rank.text  = string.Format("<color=#ffff00>#{0}</color>", i + 1);
                    rankSelf.name.text  = string.Format("<color=#ffff00>{0}</color>", p.PlayerName);
                    rankSelf.count.text = string.Format("<color=#ffff00>{0}</color>", p.CurrentGems);
                }
                else if (i == 1)
                {
                    rankSelf.rank.text = string.Format("<color=#00ff00>#{0}</color>", i + 1);
                    rankSelf.name.text = string.Format("<color=#00ff00>{0}</color>", p.PlayerName);
                    rankSelf.count.text = string.Format("<color=#00ff00>{0}</color>", p.CurrentGems);
                }
                else
                {
                    rankSelf.rank.text = string.Format("#{0}", i + 1);
                    rankSelf.name.text = p.PlayerName;
                    rankSelf.count.text = p.CurrentGems.ToString();
                }

                break;
            }
        }

    }

    /// <summary>
    /// Sorts by CurrentGems in descending order. List.Sort is not stable, so players with equal
    /// gems may swap order between refreshes.
    /// </summary>
    protected void doSortAllScore()
    {
        allObjects.Sort((AIPlayer lhs,AIPlayer rhs)=>{
            int lnum = lhs.CurrentGems;
            int rnum = rhs.CurrentGems;

            if(lnum>rnum)
            {
                return -1;
            }
            else if(lnum==rnum)
            {
                return 0;
            }

            return 1;
        });
    }
}
