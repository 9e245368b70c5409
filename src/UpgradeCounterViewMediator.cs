/*
 * HUD counter for one Upgrade. Start copies the upgrade's icon and colour into the sprites.
 * SetValue takes a power-up amount measured in levels and shows it as a +N label and a progress
 * bar.
 */
using UnityEngine;

public class UpgradeCounterViewMediator : MonoBehaviour
{
	[SerializeField] private UISprite _icon;
	[SerializeField] private UILabel _label;
	[SerializeField] private UISprite _barBackground;
	[SerializeField] private UISprite _barForeground;
	[SerializeField] private UIProgressBar _progressBar;
	
	[SerializeField] private Upgrade _upgrade;
	public Upgrade Upgrade
	{
		get { return _upgrade; }
	}
	
	// Use this for initialization
	void Start ()
	{
		_icon.atlas = _upgrade._iconAtlas;
		_icon.spriteName = _upgrade._iconName;
		
		_barBackground.gameObject.SetActive( false );
		_barBackground.color = _upgrade._color;
		_barBackground.alpha = 0.3f;
		
		_barForeground.color = _upgrade._color;
		_barForeground.alpha = 0.6f;
	}
		
	public void SetValue( float value )
	{
		// Example: 1.4 gives the label +2, a bar at 0.4 and a visible background bar; 0 hides the
		// label and dims the icon to half alpha.
		_barBackground.gameObject.SetActive( value > 1);
		
		_label.text = "+" + ((int)value + 1).ToString();
		_label.alpha = value > 0 ? 1 : 0;
		
		_progressBar.value = value - (int)value;
		
		_icon.alpha = value <= 0 ? 0.5f : 1f;
	}
}
