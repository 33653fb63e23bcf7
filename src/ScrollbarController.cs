/*
 * Sizes a UI scrollbar handle from item counts and turns its position into an item offset.
 * RecheckSizeAndPosition sizes the handle and clamps its y between minPos and maxPos. Dragging,
 * the mouse wheel and Increment change currentPos.y and re-clamp, and UpdateScrollOffset reads the
 * result back as a whole-item offset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollbarController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public float minimumPosition;
	public float maximumPosition;
	public float minimumSize;
	public float maximumSize;
	public int visibleItems;
	public int totalItems;
	
	float minPos;
	float maxPos;
	
	public float size;

	RectTransform rect;
	[HideInInspector]
	public Vector3 currentPos;
	
	int incrementalPos;
	
	[HideInInspector]
	public bool dragging = false;
	
	
	Vector3 mousePos;
	Vector3 thisPos;
	// Use this for initialization
	void Start () {
		rect = GetComponent<RectTransform>();
		currentPos = rect.localPosition;
		// An out-of-range start, so the first clamp pins the handle at minPos, the top of its
		// travel, whenever minPos is below 1000.
		currentPos.y = 1000;
		RecheckSizeAndPosition();
		thisPos = Camera.main.WorldToScreenPoint(transform.position);
	}
	
	// Update is called once per frame

	void Update () {
		if(dragging){
			Vector3 newMousePos = Camera.main.ScreenToWorldPoint(
				new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.transform.position.z - transform.position.z));
			if(newMousePos!=mousePos){
				// Maps pointer world y linearly: -3.5 lands on minPos and -8.5 on maxPos, and
				// anything beyond is clamped.
				currentPos.y = minPos - (((-newMousePos.y)-3.5f)/5f * (minPos - maxPos));
				mousePos = newMousePos;
				RecheckSizeAndPosition();
			}
		}

		if (UnityEngine.Input.GetAxis ("Mouse ScrollWheel") < 0){
			Increment(1f);
		}
		if (UnityEngine.Input.GetAxis ("Mouse ScrollWheel") > 0){
			Increment(-1f);
		}
	}
	
	public void RecheckSizeAndPosition(){
		if(rect == null)
			Start();
		if(totalItems <= 0){
			size = maximumSize;
		}else{
			// With a maximum of 200 and 5 of 20 items visible, the size is 50 before clamping.
			size = maximumSize * ((float)visibleItems/totalItems);
		}
		if(size > maximumSize){
			size = maximumSize;
		}
		if(size < minimumSize){
			size = minimumSize;
		}
		rect.sizeDelta = new Vector2(12,size);

		// A larger handle shortens the travel: positions 100 and -100, size 50 and minimum 30 give
		// 90 and -90.
		minPos = minimumPosition - ((size-minimumSize)/2f);
		maxPos = maximumPosition + ((size-minimumSize)/2f);


		if(currentPos.y > minPos){
			currentPos.y = minPos;
		}
		if(currentPos.y < maxPos){
			currentPos.y = maxPos;
		}
		rect.localPosition = currentPos;
	}
	
	public void OnPointerDown(PointerEventData data){
		dragging = true;
		
		mousePos = Camera.main.ScreenToWorldPoint(
			new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.transform.position.z - transform.position.z));
	}
	
	public void OnPointerUp(PointerEventData data){
		dragging = false;
	}
	
	public void Increment(float amount){
		RecheckSizeAndPosition();
		// One increment moves by one item's worth of travel; nothing moves when every item is
		// visible.
		if(totalItems <= visibleItems)
			return;
		currentPos.y -= amount * ((minPos - maxPos)/(totalItems-visibleItems));
		RecheckSizeAndPosition();
	}
	
	public int UpdateScrollOffset(){
		RecheckSizeAndPosition();
		if(totalItems <= visibleItems){
			incrementalPos = 0;
			return incrementalPos;
		}
		// Travel of 180 over 15 hidden items is 12 per item, so a y of 54 gives offset 3.
		incrementalPos = Mathf.RoundToInt((minPos - currentPos.y)/((minPos - maxPos)/(totalItems-visibleItems)));
		return incrementalPos;
	}
	
}
