/*
 * Shows the score-entry screen. Show fills in the score and a name, activates the object and fades
 * it in. The OK button stores the edited name, fades the screen out and hands control back to the
 * inter-level screen. Every frame, a flare emitter is moved to a fixed screen point, and it emits
 * only while the screen is shown.
 */
using UnityEngine;
using System.Collections;

public class HighScoreScreenMediator : MonoBehaviour {
    
    private const float fadeInTime = 1f;
    private const float waitTime = 0.5f;
    private const float countTime = 1f;
    
    [SerializeField]
    private UILabel _scoreLabel;
	
    [SerializeField]
    private UILabel _nameLabel;
	
	[SerializeField]
	private UIButton _okButton;
    
    [SerializeField]
    private ParticleEmitter _flareEmitter;

    [SerializeField]
    private NameList _maleNames;
    
    [SerializeField]
    private NameList _femaleNames;

    [SerializeField]
    private InterLevelScreenMediator _interLevelScreenMediator;
   

    public void Start() {
        EventDelegate.Add(_okButton.onClick, OnOkClicked);
    }

    void Update() {
        _flareEmitter.gameObject.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width/2f, Screen.height * 2f/3f, 15f));
    }

    public void Show(int score) {
        _scoreLabel.text = score.ToString();
        gameObject.GetComponent<UIWidget>().alpha = 0f;
        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive object; alpha 0 makes ShowScreen run its fade.
        gameObject.SetActive(true);
        var screenName = UserManager.ScreenName;
        if ( screenName == null )
        {
	        // Scaling by 0.99999 keeps the index below Count even when Random.value returns 1;
	        // with 10 names that gives 9.9999 and index 9.
	        screenName = _maleNames._names[(int)(Random.value*_maleNames._names.Count*0.99999f)];
	        _nameLabel.text = screenName;
	        _nameLabel.GetComponent<UIInput>().isSelected = true;
        }
		_nameLabel.text = screenName;
        StartCoroutine(ShowScreen());
    }
    
    private void OnOkClicked() {
		UserManager.ScreenName = _nameLabel.text;

        EndScreen();
        _interLevelScreenMediator.ShowScreenAgain();
        AdManager.Instance.ShowUniRateNextTime = true;
    }

    private void EndScreen() {
        Hide();
    }

    public void Hide() {
        StartCoroutine(HideScreen());
    }
        
    private IEnumerator ShowScreen() {
        var widget = GetComponent<UIWidget>();

        if (widget.alpha == 0) {
        	_flareEmitter.emit = true;
            var time = 0f;
            while (time < fadeInTime) {
                time += RealTime.deltaTime;
                var frac = time / fadeInTime;
                widget.alpha = frac;
                yield return null;
            }
            widget.alpha = 1;
		} 
	}
	
	private IEnumerator HideScreen() {
        var widget = GetComponent<UIWidget>();

        if (widget.alpha > 0) {
			_flareEmitter.emit = false;
		    var time = 0f;
            while (time < fadeInTime) {
                time += RealTime.deltaTime;
                var frac = time / fadeInTime;
                widget.alpha = 1-frac;
                yield return null;
            }
            widget.alpha = 0;
            
		} 
	    // This runs even when the screen was already transparent, so Hide always ends with the
	    // object inactive.
	    gameObject.SetActive(false);
	}	
}
