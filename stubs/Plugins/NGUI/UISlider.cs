// Stand-in for NGUI's UISlider: a progress bar the player sets (by setting `value`).
public class UISlider : UIProgressBar
{
}
