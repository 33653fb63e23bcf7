/*
 * Forwards single-notch wheel scrolls to the slider, up incrementing and down decrementing, unless
 * a header is set and not controllable.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollingSliders : MonoBehaviour, IScrollHandler {
	[HideInInspector]
	public LoFiSlider slider;
	[HideInInspector]
	public Header negHdr;
	public void OnScroll(PointerEventData data) {
		if(negHdr == null || negHdr.Controllable){
			if(data.scrollDelta.y == 1){
				slider.Increment();
			}else if(data.scrollDelta.y == -1){
				slider.Decrement();
			}
		}
	}	
	
}
