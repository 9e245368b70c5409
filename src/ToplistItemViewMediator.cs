/*
 * One leaderboard row that fills its rank, name and score labels from its data, both when the data
 * is assigned and at Start. It tints all three labels green for the local user and white
 * otherwise.
 */
using UnityEngine;

public class ToplistItemViewMediator : ViewMediatorBase
{	
	[SerializeField] UILabel _rankLabel;
	[SerializeField] UILabel _screenNameLabel;
	[SerializeField] UILabel _scoreLabel;
	
	private LeaderboardScoreVO _data;
	
	//----------------------------------
	//  Data
	//----------------------------------
	public LeaderboardScoreVO Data
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
			PopulateView(_data);
		}
	}
	
	void Start()
	{
		PopulateView(_data);
	}
	
	private void PopulateView(LeaderboardScoreVO data)
	{
		// A negative score or a rank of 0 or below gives a blank label, which is how the "......"
		// separator row built with -1 values shows only its name.
		if(data._score >= 0)
			_scoreLabel.text = data._score.ToString();
		else
			_scoreLabel.text = string.Empty;
		
		_screenNameLabel.text = data._screenName;
		
		if(data._rank > 0)
			_rankLabel.text = data._rank.ToString();
		else
			_rankLabel.text = string.Empty;
		
		if(data._isLocalUser)
		{
			_scoreLabel.color = Color.green;
			_rankLabel.color = Color.green;
			_screenNameLabel.color = Color.green;
		}
		else
		{
			_scoreLabel.color = Color.white;
			_rankLabel.color = Color.white;
			_screenNameLabel.color = Color.white;
		}
	}
}
