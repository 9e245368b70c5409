/*
 * Corner display of high score and credits that counts both labels toward the current UserManager
 * values whenever UserManager raises onChange, subscribing only while enabled. Start pins the
 * container's right edge to the first UIRoot's right edge.
 */
using UnityEngine;
using System.Collections;

public class StatusCornerViewMediator : MonoBehaviour {
	[SerializeField] private UIWidget _container;
	[SerializeField] private UILabel _scoreLabel;
	[SerializeField] private UILabel _creditsLabel;
	
	// Use this for initialization
	void Start () {
		_container.SetAnchor(gameObject.transform);
		_container.rightAnchor.target = UIRoot.list[0].gameObject.transform;
		_container.rightAnchor.relative = 1.0f;
		_container.rightAnchor.absolute = 0;
		_container.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
		_container.UpdateAnchors();
		_container.ResetAnchors();
		
		UpdateLabels();
	}
	
	protected virtual void OnEnable()
	{
		EventDelegate.Add(UserManager.onChange, UpdateLabels);
	}

	protected virtual void OnDisable()
	{
		EventDelegate.Remove(UserManager.onChange, UpdateLabels);
	}
	
	protected void UpdateLabels()
	{
		StartCoroutine(AnimatedUpdateLabels());
	}
	
	private IEnumerator AnimatedUpdateLabels()
	{
		int currentScore = 0;
		int currentCredits = 0;
		try
		{
			// If a label does not parse as an integer, the error is logged and any value not yet
			// parsed stays 0, so counting starts from zero.
			currentScore = int.Parse(_scoreLabel.text);
			currentCredits = int.Parse(_creditsLabel.text);
		}
		catch(System.Exception e)
		{
			DebugLog.Log(e.Message);
		}
		
		int targetScore = UserManager.HighScore;
		int targetCredits = UserManager.Credits;
		int steps = 20;
		
		// Twenty steps 0.1 s apart take about two seconds. From 100 to 300 the label shows 100,
		// 110, ... 290, and the assignment after the loop sets the exact target.
		for(int i=0; i<steps; i++)
		{
			_scoreLabel.text = ((int)(currentScore + ((float)(targetScore-currentScore) / steps) * i)).ToString();
			_creditsLabel.text = ((int)(currentCredits + ((float)(targetCredits-currentCredits) / steps) * i)).ToString();
			
			yield return new WaitForSeconds(0.1f);
		}
		
		_scoreLabel.text = targetScore.ToString();
		_creditsLabel.text = targetCredits.ToString();
	}
}
