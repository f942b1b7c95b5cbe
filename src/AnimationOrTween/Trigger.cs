/*
 * Input events that can trigger playback, with True and False variants that split hover, press,
 * activate and select by state.
 */
namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick, 
		OnHover, 
		OnPress, 
		OnHoverTrue, 
		OnHoverFalse, 
		OnPressTrue, 
		OnPressFalse, 
		OnActivate, 
		OnActivateTrue, 
		OnActivateFalse, 
		OnDoubleClick, 
		OnSelect, 
		OnSelectTrue, 
		OnSelectFalse
	}
}
