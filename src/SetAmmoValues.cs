using UnityEngine;
using UnityEngine.UI;

public class SetAmmoValues : MonoBehaviour {
//one script for multiple kinds of ammo counters.
public enum Type
{
	Text = 0,
	ObjMovement = 1,
    TextureAnimator = 2,
    TextMesh = 3
};
public Type type;
private Vector3 initialPos;

	public Vector3 objTargetPos;
    Text text;
    TextMesh textMesh;
    textureAnimator anim;
    public int totalFrames = -1;
	StrafeMan_Controller strafeman;
	public int currentAmmo;
	public int initialAmmo = 25;
	public bool initialized;
    public string gunName;
    void Start () {
		// Without a gun name no ammo can be queried, so the component removes itself.
		if(gunName == string.Empty)
        {
            Debug.Log("This ammo counter is not set up properly.", gameObject);
            Destroy(this);
        }

        text = GetComponent<Text>();
        textMesh = GetComponent<TextMesh>();
        strafeman = StrafeMan_Controller.playerComponent;

        anim = GetComponent<textureAnimator>();

        // Frame count is rows times columns minus culled frames; e.g. 4x4 with 2 culled gives 14.
        if(totalFrames == -1 && anim != null)
        {
            totalFrames = anim.rows * anim.columns - Mathf.Clamp(anim.NumberOfFramesToCullFromEnd, 0, 100000);
        }
	}
	
	// Update is called once per frame
	void Update () {
        currentAmmo = strafeman.myEventHandler.GetLoadedAmmo.Send(gunName);

        // The first nonzero ammo reading becomes the full value used for the lerp and frame offsets.
        if (!initialized && currentAmmo > 0)
		{
			initialAmmo = currentAmmo;
			initialPos = transform.localPosition;
			initialized = true;	
		}

		if(type == Type.Text)
		{
			text.text = "" + currentAmmo;
		}
        else if(type == Type.TextMesh)
        {
            textMesh.text = "" + currentAmmo;
        }
		else if(type == Type.ObjMovement && initialized)
		{
			// Moves toward objTargetPos as ammo drains; e.g. 25 initial, 10 left gives 0.6.
			transform.localPosition = Vector3.Lerp(initialPos, objTargetPos, ((float)initialAmmo-(float)currentAmmo)/((float)initialAmmo));
		}
        else if (type == Type.TextureAnimator && currentAmmo <= totalFrames && currentAmmo > 0)
        {
            // Frame counts up only over the last totalFrames rounds; e.g. 25 initial, 14 frames,
            // 10 left gives frame 4.
            anim.setFrame(Mathf.Clamp(initialAmmo - currentAmmo - (initialAmmo - totalFrames), 0, 10000));
            
        }
	}
}
