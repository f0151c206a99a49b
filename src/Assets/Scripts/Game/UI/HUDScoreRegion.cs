/*
 * Shows one bound player's score and fades in star icons as the game mode awards stars. BindPlayer
 * resets the stars, subscribes to the player's score event and pushes the current score once;
 * UnbindPlayer clears the stars and removes that subscription. Each score change rewrites the text
 * and, only when the star count rises, animates the stars and briefly fades the score out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDScoreRegion : MonoBehaviour {

	[SerializeField]
	protected Text scoreText;
	[SerializeField]
	protected Image[] imgStars;

	protected int prevStars;
	protected AIPlayer currPlayer;
	protected ScoreComponent currScoreComp;


	/// <summary>
	/// Call UnbindPlayer before binding another player, or the old score event keeps calling this
	/// handler; imgStars needs at least six entries.
	/// </summary>
	public void BindPlayer( AIPlayer newPlayer )
	{
		currPlayer = newPlayer;
		currScoreComp = currPlayer.ScoreComp;
		prevStars = 0;
		for( int index = 0; index < 6; index++ ) imgStars[index].gameObject.SetActive( false );

		currScoreComp.OnNotify_ScoreChanged += OnNotify_ScoreChanged;
		OnNotify_ScoreChanged( currPlayer, currScoreComp.CurrentScore );
	}
	
	public void UnbindPlayer( )
	{
		if( null != currPlayer )
		{
			prevStars = 0;
			for( int index = 0; index < 6; index++ ) imgStars[index].gameObject.SetActive( false );

			currScoreComp.OnNotify_ScoreChanged -= OnNotify_ScoreChanged;
			currScoreComp = null;
			currPlayer = null;
		}
	}

	protected void OnNotify_ScoreChanged( AController thisCtl, int Value )
	{
		if( null != currPlayer )
		{
			if( null != scoreText )
			{
				scoreText.text = string.Empty + Value;
			}

			int howStars = GameManager.Instance.GMode.GetGameStars(false, Value );
			// Capped at six to match the six star images.
			howStars = Mathf.Min(howStars , 6);
			if( prevStars < howStars )
			{
				// The start ignores prevStars: above three stars only indices 3 and up animate,
				// otherwise from 0, e.g. rising to 3 animates 0 to 2 and rising to 5 animates 3
				// and 4.
				int animateIndex = 3 < howStars ? 3 : 0;
				prevStars = howStars;
				for( int star = animateIndex; star < howStars; star++ )
				{
					Sequence animSEQ = DOTween.Sequence();
					imgStars[star].gameObject.SetActive( true );
					animSEQ.Append( imgStars[star].DOFade( 1f, 0.6f ) );
					animSEQ.AppendInterval( 1f );
					animSEQ.Append( imgStars[star].DOFade( 0f, 0.4f ) );
				}

				Sequence scoreSEQ = DOTween.Sequence();
				scoreSEQ.Append( scoreText.DOFade( 0f, 0.2f ) );
				scoreSEQ.AppendInterval( 1.6f );
				scoreSEQ.Append( scoreText.DOFade( 1f, 0.2f ) );
				scoreSEQ.Play();
			}
		}
	}
}
