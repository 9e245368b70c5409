/*
 * Leaderboard window that switches between today's and all-time scores. Each switch destroys the
 * current rows, then after a short delay fetches the chosen board from UserManager. It adds a top
 * block of up to 15 entries, then a block around the local user or, if the user is absent, the
 * bottom entries, with a "......" row marking skipped ranks. A null board shows the not-available
 * label instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToplistWindowViewMediator : WindowViewMediatorBase
{
	/// <summary>
	/// Size of each block: the top block, and the rows taken before and after the local user.
	/// </summary>
	private const int _scoreWindow = 15;
	
	private enum LeaderboardType
	{
		Today,
		Alltime
	}
		
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _dataNotAvailableLabel;
	[SerializeField] private UIGrid _scrollGrid;
	[SerializeField] private UIButton _backButton;
	[SerializeField] private UIButton _switchBoardButton;
	[SerializeField] private UILabel _switchBoardButtonLabel;
	[SerializeField] private GameObject _toplistItemPrefab;
	
	private LeaderboardType _leaderboardType;
	
	// Use this for initialization
	protected void Start () {
		
		EventDelegate.Add(_backButton.onClick, BackButton_GotClicked);
		EventDelegate.Add(_switchBoardButton.onClick, SwitchBoardButton_GotClicked);
		
		CleanThenPopulateLeaderboard();
	}
	
	public void BackButton_GotClicked()
	{
		if(ButtonsBlocked())
			return;
			
		MenuManager.Instance.GoBack(true);
	}
	
	public void SwitchBoardButton_GotClicked()
	{
		if(ButtonsBlocked())
			return;
			
		if(_leaderboardType == LeaderboardType.Today)
			_leaderboardType = LeaderboardType.Alltime;
		else
			_leaderboardType = LeaderboardType.Today;
		
		CleanThenPopulateLeaderboard();
	}
	
	
	private void CleanThenPopulateLeaderboard()
	{
		// Clean up
		List<GameObject> cleanUpList = new List<GameObject>();
		
		for(int i=0; i<_scrollGrid.transform.childCount; i++)
		{
			cleanUpList.Add(_scrollGrid.transform.GetChild(i).gameObject);
		}
		
		foreach (GameObject go in cleanUpList)
		{
			go.SetActive(false);
			Destroy(go);
		}
		
		// Destroy removes objects only at the end of the frame, so rows are hidden at once and
		// population is delayed. By then the grid holds only new rows, so childCount-based names
		// in AddItem start at zero.
		Invoke("PopulateLeaderboard", 0.05f);
	}
	
	private void PopulateLeaderboard()
	{
		if(_leaderboardType == LeaderboardType.Today)
			_title.text = "Today's High Scores";
		else
			_title.text = "All-Time High Scores";
		
		if(_leaderboardType == LeaderboardType.Today)
			_switchBoardButtonLabel.text = "Show All-Time High Scores";
		else
			_switchBoardButtonLabel.text = "Show Today's High Scores";
		
		List<LeaderboardScoreVO> leaderboardScores = UserManager.GetLeaderboard(_leaderboardType == LeaderboardType.Today);
		if(leaderboardScores == null)
		{
			_dataNotAvailableLabel.gameObject.SetActive(true);
			return;
		}
		else
		{
			_dataNotAvailableLabel.gameObject.SetActive(false);
		}
		
		_scrollGrid.gameObject.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		
		int topEntriesCount = Mathf.Min(_scoreWindow, leaderboardScores.Count);
		
		// Check if localUser is in the top block
		bool localUserFound = false;
		
		int i=0;
		int lastTopIndex = 0;
		int localUserIndex = 0;
		
		// The top block stops right after the local user if they appear in it. lastTopIndex keeps
		// the last index shown, or 0 for an empty board.
		for (; i < topEntriesCount; i++)
        {
          	LeaderboardScoreVO leaderboardScore = leaderboardScores[i];
			lastTopIndex = i;
			AddItem(leaderboardScore);
			
			if(leaderboardScore._isLocalUser)
			{
				localUserFound = true;
				localUserIndex = i;
				break;
			}
        }
		
		if(localUserFound)
		{
			// With the user at index 3 of 100, rows 0 to 3 are already shown and this adds rows 4
			// to 17.
			i = localUserIndex+1;
			for (; i < Mathf.Min(localUserIndex + _scoreWindow, leaderboardScores.Count); i++)
	        {
	          	AddItem(leaderboardScores[i]);
	        }
		}
		else
		{
			for (; i < leaderboardScores.Count; i++)
	        {
	          	LeaderboardScoreVO leaderboardScore = leaderboardScores[i];
				
				if(leaderboardScore._isLocalUser)
				{
					localUserFound = true;
					localUserIndex = i;
					break;
				}
	        }
			
			if(localUserFound)
			{
				// The separator appears only when more than 15 entries lie between the top block
				// and the user. With the top block ending at 14 and the user at 50, it shows, and
				// rows 35 to 64 follow.
				if(localUserIndex > lastTopIndex + _scoreWindow + 1)
				{
					AddItem(new LeaderboardScoreVO(-1, -1, "......", false));
				}
				
				// Starting no earlier than lastTopIndex + 1 stops rows from repeating the top
				// block when the user is close to it.
				i = Mathf.Max(localUserIndex - _scoreWindow, lastTopIndex + 1);
				for (; i < localUserIndex; i++)
				{
		        	AddItem(leaderboardScores[i]);
		    	}
				
				AddItem(leaderboardScores[localUserIndex]);
				
				i = localUserIndex+1;
				for (; i < Mathf.Min(localUserIndex + _scoreWindow, leaderboardScores.Count); i++)
		        {
		          	AddItem(leaderboardScores[i]);
		        }
			}
			else
			{
				// The user isn't at all in the toplist (e.g. because he just started to play)
				// But still show the bottom _scoreWindow scores below the top block
				// assuming he is at the very end
				// The "......" row shows only when entries are skipped before the bottom rows.
				if(lastTopIndex < leaderboardScores.Count - 1)
				{
					// With 100 entries and a top block ending at 14, the separator is added and
					// rows 84 to 99 follow. With 30 entries there is no gap, and rows 15 to 29
					// follow.
					if(lastTopIndex + 1 < leaderboardScores.Count - _scoreWindow - 1)
					{
						AddItem(new LeaderboardScoreVO(-1, -1, "......", false));
					}
					
					i = Mathf.Max(lastTopIndex + 1, leaderboardScores.Count - _scoreWindow - 1);
					for (; i < leaderboardScores.Count; i++)
					{
			        	AddItem(leaderboardScores[i]);
			    	}
				}
			}
		}
		
		_scrollGrid.GetComponent<UIGrid>().Reposition();
		_scrollGrid.gameObject.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		_scrollGrid.gameObject.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars(true);
	}
	
	private void AddItem(LeaderboardScoreVO data)
	{
		int count = _scrollGrid.transform.childCount;
		GameObject ti = NGUITools.AddChild(_scrollGrid.gameObject, _toplistItemPrefab);
		
		UIWidget tiWidget = ti.GetComponent<UIWidget>();
		int height = tiWidget.height;
		// SetAnchor ties every edge to the scroll view around the grid. Top and bottom are
		// released and the saved height restored, so only the sides stretch, inset 30 and 140
		// units.
		tiWidget.SetAnchor(_scrollGrid.transform.parent.transform);
		tiWidget.topAnchor.target = null;
		tiWidget.bottomAnchor.target = null;
		tiWidget.height = height;
		
		tiWidget.leftAnchor.relative = 0.0f;
		tiWidget.leftAnchor.absolute = 30;
		
		tiWidget.rightAnchor.relative = 1.0f;
		tiWidget.rightAnchor.absolute = -140;
		
		tiWidget.UpdateAnchors();
		
		ti.name = count.ToString("0000") + "ToplistItem" + data._screenName;
		ti.GetComponent<ToplistItemViewMediator>().Data = data;
	}
}
