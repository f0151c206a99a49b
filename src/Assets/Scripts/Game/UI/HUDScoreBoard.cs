/*
 * Keeps an on-screen leaderboard in step with the game mode's ranking list. InitBoards registers
 * for player kick and restart messages. Each restart subscribes this board to that player's score
 * or money change event, chosen by UsedGems, and each kick removes that subscription; both then
 * redraw. Every change notification goes to doUpdateScoreboard, which rereads the ranking list and
 * fills either the ranked rows plus the local player's own row, or, when HasTeamGems is set, two
 * per-team totals.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HUDScoreBoard : MonoBehaviour {

	[System.Serializable]
	public class TRankElem
	{
		public GameObject GO;

		public Text rank;
		public Text name;
		public Text score;
	}
	[SerializeField]
	protected TRankElem[] rankElems;
	[SerializeField]
	protected TRankElem rankSelf;

	[SerializeField]
	protected bool UsedGems;
	[SerializeField]
	protected bool HasTeamGems;

	/// <summary>
	/// Must run before players restart; a player already running when this is called gets no
	/// subscription until its next restart message.
	/// </summary>
	public void InitBoards()
	{
		Messenger<AIController>.AddListener( MessageTypes.PlayerKick, onPlayerKick );
		Messenger<AIController>.AddListener( MessageTypes.PlayerRestart, onPlayerRestart );
	}

	protected void onPlayerKick( AIController aiCtrl )
	{
		AIPlayer player = aiCtrl as AIPlayer;
		// Controllers that are not AIPlayer are ignored.
		if( null != player )
		{
			if( !UsedGems ) player.ScoreComp.OnNotify_ScoreChanged -= OnNotify_ScoreChanged;
			else player.MoneyComp.OnNotify_ValueChanged -= OnNotify_ValueChanged;
			doUpdateScoreboard();
		}
	}

	protected void onPlayerRestart( AIController aiCtrl )
	{
		AIPlayer player = aiCtrl as AIPlayer;
		if( null != player )
		{
			if( !UsedGems ) player.ScoreComp.OnNotify_ScoreChanged += OnNotify_ScoreChanged;
			else player.MoneyComp.OnNotify_ValueChanged += OnNotify_ValueChanged;
			doUpdateScoreboard();
		}
	}

	protected void OnNotify_ValueChanged( AController aiCtrl, int Value )
	{
		if( null != aiCtrl )
		{
			doUpdateScoreboard();
		}
	}

	protected void OnNotify_ScoreChanged( AController aiCtrl, int Value )
	{
		if( null != aiCtrl )
		{
			doUpdateScoreboard();
		}
	}

	protected void doUpdateScoreboard()
	{
		// Row placement follows this list's order, so index 0 is drawn as first place.
		List<AIController> rankingList = GameManager.Instance.GMode.RankingList;
		if( !HasTeamGems )
		{
			doUpdateAllScore( rankingList );
			doUpdateLocalRanking( rankingList );
		}
		else
		{
			// TeamID 0 counts as red and any other id as blue; e.g. players with TeamID 0, 1, 2
			// and values 5, 3, 4 give red 5 and blue 7.
			int TeamRedVal = 0;
			int TeamBluVal = 0;
			for( int i = 0; i < rankingList.Count; i++ )
			{
				AIPlayer player = rankingList[i] as AIPlayer;
				if( null != player )
				{
					int playerVal = UsedGems ? player.CurrentGems : player.CurrentScore;
					if( player.TeamID == 0 ) TeamRedVal += playerVal;
					else TeamBluVal += playerVal;
				}
			}
			doUpdateTeamScore( TeamRedVal, TeamBluVal );
		}
	}

	protected void doUpdateTeamScore( int teamRedVal, int teamBlueVal )
	{
		rankElems[0].GO.SetActive( true );
		rankElems[0].score.text = teamRedVal.ToString();
		
		rankElems[1].GO.SetActive( true );
		rankElems[1].score.text = teamBlueVal.ToString();
	}

	protected void doUpdateAllScore( List<AIController> rankingList )
	{
		// E.g. 5 rows and 3 ranked players fill rows 0 to 2, and the loop below hides rows 3 and
		// 4.
		int count = Mathf.Min( rankElems.Length, rankingList.Count );
		int index = 0;
		for( index = 0; index < count; index++ )
		{
			AIPlayer player = rankingList[index] as AIPlayer;
			// A non-AIPlayer entry leaves its row unchanged rather than hidden.
			if( null != player )
			{
				rankElems[index].GO.SetActive( true );

				int playerVal = UsedGems ? player.CurrentGems : player.CurrentScore;
				// The top two rows get yellow and green rich-text colors; from third place on, the
				// rank text is not written, so it keeps its scene value.
				if( index == 0 )
				{
					if( null != rankElems[index].name )
						rankElems[index].name.text = string.Format( "<color=#ffff00>{0}</color>", player.PlayerName );
					rankElems[index].score.text = string.Format( "<color=#ffff00>{0}</color>", playerVal );
					if( null != rankElems[index].rank )
						rankElems[index].rank.text = string.Format( "<color=#ffff00>{0}</color>", index + 1 );
				}
				else if( index == 1 )
				{
					if( null != rankElems[index].name )
						rankElems[index].name.text = string.Format( "<color=#00ff00>{0}</color>", player.PlayerName );
					rankElems[index].score.text = string.Format( "<color=#00ff00>{0}</color>", playerVal );
					if( null != rankElems[index].rank )
						rankElems[index].rank.text = string.Format( "<color=#00ff00>{0}</color>", index + 1 );
				}
				else
				{
					if( null != rankElems[index].name )
						rankElems[index].name.text = player.PlayerName;
					rankElems[index].score.text = playerVal.ToString();
				}
			}
		}
		// Continues from count, so only rows without a ranked entry are hidden.
		for( ; index < rankElems.Length; index++ )
		{
			rankElems[index].GO.SetActive( false );
		}
	}

	protected void doUpdateLocalRanking( List<AIController> rankingList )
	{
		int count = rankingList.Count;
		for( int index = 0; index < count; index++ )
		{
			AIPlayer player = rankingList[index] as AIPlayer;
			if( null != player && player.IsLocalControll )
			{
				int playerVal = UsedGems ? player.CurrentGems : player.CurrentScore;
				if( index == 0 )
				{
					rankSelf.rank.text = string.Format( "<color=#ffff00>#{0}</color>", index + 1 );
					rankSelf.name.text = string.Format( "<color=#ffff00>{0}</color>", player.PlayerName );
					rankSelf.score.text = string.Format( "<color=#ffff00>{0}</color>", playerVal );
				}
				else if( index == 1 )
				{
					rankSelf.rank.text = string.Format( "<color=#00ff00>#{0}</color>", index + 1 );
					rankSelf.name.text = string.Format( "<color=#00ff00>{0}</color>", player.PlayerName );
					rankSelf.score.text = string.Format( "<color=#00ff00>{0}</color>", playerVal );
				}
				else
				{
					rankSelf.rank.text = string.Format( "#{0}", index + 1 );
					rankSelf.name.text = player.PlayerName;
					rankSelf.score.text = playerVal.ToString();
				}
				break;
			}
		}
	}
}
