// Replaces NGUI's UISlider: a progress bar that the player sets.
public class UISlider : UIProgressBar
{
}
