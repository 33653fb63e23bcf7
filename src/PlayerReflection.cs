/*
 * Drives a billboard of the player seen in a mirror. Each frame it follows the player's smoothed
 * position raised by YOffset, copies LookTarget's rotation, and chooses a forward, angled-right or
 * angled-left texture by comparing the player's yaw with that rotation turned by 180 degrees.
 * While it runs it keeps the player's DoomWipeCam object inactive, and turns it back on when
 * disabled.
 */
using UnityEngine;

public class PlayerReflection : MonoBehaviour {

	public GameObject Mirror;
	MirrorReflection Reflect;
	public Transform LookTarget;
	public float YOffset;
	public float Angle;
	MeshRenderer Mesh;
	public Texture[] Forward;
	public Texture[] AngledRight;
	public Texture[] AngledLeft;
	int Running;
        
    void Start()  {
        Mesh = GetComponent<MeshRenderer>();
        Reflect = Mirror.GetComponent<MirrorReflection>();
    }
	// Update is called once per frame
	void Update () {
	
	if(StrafeMan_Controller.playerComponent.DoomWipeCam.gameObject.activeSelf)
			StrafeMan_Controller.playerComponent.DoomWipeCam.gameObject.SetActive(false);
	
	transform.position = StrafeMan_Controller.playerComponent.SmoothPosition + Vector3.up * YOffset;
	
	// Any held movement button, or being off the ground, counts as running and selects index 1 of
	// each texture array; standing uses index 0.
	if(Input.GetButton("Forward/Up") || Input.GetButton("Left") || Input.GetButton("Right") || Input.GetButton("Backward/Down") || !StrafeMan_Controller.playerComponent.Grounded)
		Running = 1;
	else Running = 0;
	
	transform.rotation = LookTarget.rotation;
	Quaternion TargetRotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y - 180, 0);
	// Both yaws are in 0..360 and the difference is wrapped, so Angle spans -180 to 180.
	Angle = Mathf.DeltaAngle(StrafeMan_Controller.playerComponent.transform.rotation.eulerAngles.y, TargetRotation.eulerAngles.y);
	// For example, an Angle of 10 picks Forward, -45 picks AngledRight and 45 picks AngledLeft.
	if(Mathf.Abs(Angle) < 30)
		Mesh.material.SetTexture("_MainTex", Forward[Running]);
	else if(Angle <= -30)
		Mesh.material.SetTexture("_MainTex", AngledRight[Running]);
	else if(Angle >= 30)
		Mesh.material.SetTexture("_MainTex", AngledLeft[Running]);
	
	}
	
	void OnDisable() {
		if(!StrafeMan_Controller.playerComponent.DoomWipeCam.gameObject.activeSelf)
			StrafeMan_Controller.playerComponent.DoomWipeCam.gameObject.SetActive(true);
	}
}
