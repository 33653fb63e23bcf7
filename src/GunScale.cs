using UnityEngine;

public class GunScale : MonoBehaviour {
	protected float FullSizeValue=1;
	public Vector3 halfScalePos;
	private Vector3 StartPos;
	private float StartScale;
	private vp_FPWeapon MyGun;
	public float CurrentScale;
	private Vector3 CurrentPos;
	private float prevScale;
	protected bool m_initialized;
	protected int Counter;
	// Use this for initialization
	void OnEnable () {
	Start();
	}
	void Start () {
		Counter = 0;
		prevScale = -1f;
		if(!m_initialized){
		MyGun = gameObject.GetComponent<vp_FPWeapon>();
		StartScale=transform.localScale.x;
		StartPos = MyGun.PositionOffset;
		CurrentScale = transform.localScale.x/StartScale;
		m_initialized=true;
		}

	}
	
	// Update is called once per frame
	void Update () {
		// Keeps reapplying for the first 100 frames after each enable, then only when CurrentScale
		// changes.
		if(prevScale!=CurrentScale ||Counter<100){//this is a hack that let's scaling and positioning work again every time.
			Counter++;
			SetScale(CurrentScale);
			SetPositionByScale(CurrentScale);
			MyGun.Refresh();
			GameObject Rig = GameObject.Find("Player_Rig");
			// The player rig scales with the gun, at 0.7 times the gun scale.
			Rig.transform.localScale=Vector3.one*.7f*CurrentScale;//shrink character too
			prevScale=CurrentScale;
		}
	}
	public void SetScale(float scale){//scale between 0.5f and 1f
		CurrentScale = Mathf.Clamp(scale,.5f,1f);
		// Uses the clamped value, so the model stays in the 0.5–1 range just as
		// CurrentScale does.
		transform.localScale=Vector3.one*CurrentScale*StartScale;
	}
	public float getScale(){
		return CurrentScale;
	}
	public void SetPositionByScale(float scale){//scale between 0.5f and 1f
		// Maps scale 0.5–1 onto 0–1; at 0.5 the offset is StartPos plus halfScalePos, at 1 it is
		// StartPos.
		scale-=.5f;
		scale*=2;
		//Start = 0, half =1;
		CurrentPos = Vector3.Lerp(halfScalePos+StartPos,StartPos,scale);
		MyGun.PositionOffset=CurrentPos;
	}
}
