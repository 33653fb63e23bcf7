/*
 * Draws a rising smoke trail with a LineRenderer. Every updateSpeed seconds, the points and their
 * drift directions shift one slot back, and a new direction is taken for the head. Every frame
 * each point drifts along its direction, and the head stays pinned to the emitter until done is
 * set.
 */
using UnityEngine;

[RequireComponent (typeof (LineRenderer))]
/// <summary>
/// This is and adaption of GunSmoke to make  the smoke more sharp and continous flowing in the correct direction. 
/// </summary>
public class GunSmokeSharp : MonoBehaviour {

	private LineRenderer line;
	private Transform tr;
	/// <summary>
	/// Starts at two points and grows by one per interval up to numberOfPoints.
	/// </summary>
	private int currentNumberOfPoints = 2;
	private bool allPointsAdded=false;
	private Vector3 tempVec;
	private Vector3[] positions;
	private Vector3[] directions;
	private float timeSinceUpdate=0f;
	private Material lineMaterial;
	private float lineSegment;

	public bool done;
	public int numberOfPoints = 10;
	public float updateSpeed = 0.25f;
	public float riseSpeed = 0.25f ;
	public float spread = 0.2f ;
	// Use this for initialization
	void Start () {
		tr = transform;
		line = gameObject.GetComponent<LineRenderer>();
		lineMaterial = line.material;
		// The fraction of the texture one point covers, used to scroll the texture one segment per
		// interval.
		lineSegment = 1f/numberOfPoints;
		positions = new Vector3[numberOfPoints];
		directions = new Vector3[numberOfPoints];
		
		line.SetVertexCount(currentNumberOfPoints);

		for(int i = 0; i<currentNumberOfPoints;++i){
			tempVec = getSmokeVec();
			directions[i]=tempVec;
			positions[i] = tr.position;
			line.SetPosition(i, positions[i]);
		}
	}
	
	/// <summary>
	/// The interval check subtracts updateSpeed so leftover time carries over.
	/// </summary>
	void Update () {
		timeSinceUpdate+=Time.deltaTime;
		//if the time during the last loop was longer than updatespeed(defined in settings)
		if(timeSinceUpdate>updateSpeed){
			timeSinceUpdate-=updateSpeed;
			if(!done){
				// Adding a point only extends the drawn count; the shift below moves the older
				// points back.
				if(!allPointsAdded){
					currentNumberOfPoints++;
					line.SetVertexCount(currentNumberOfPoints);
					tempVec = getSmokeVec();
					directions[0]=tempVec;
					positions[0] = tr.position;
					line.SetPosition(0,positions[0]);
				}
				
				if(!allPointsAdded && currentNumberOfPoints == numberOfPoints){
					allPointsAdded = true;
				}
			}
			
			// Walks from the tail so each slot copies its neighbor before that neighbor is
			// overwritten. Once the trail is full, the last point's old data is dropped.
			for(int i = currentNumberOfPoints-1;i>0;--i){
				tempVec = positions[i-1];
				positions[i]=tempVec;
				tempVec=directions[i-1];
				directions[i]=tempVec;
			}
			tempVec = getSmokeVec();
			directions[0]=tempVec;
		}
		
		// Drift runs every frame, so each point moves by its stored velocity times the frame time.
		for(int i = 0; i<currentNumberOfPoints;i++){
			tempVec = positions[i];
			tempVec+= directions[i]*Time.deltaTime;
			positions[i] = tempVec;
			line.SetPosition(i, positions[i]);
		}
		if(!done){
		positions[0]= tr.position;
		line.SetPosition(0, tr.position);//only the first position changed 
		}
		if(allPointsAdded){
			// The offset moves through one segment over each interval and snaps back when the
			// points shift, which makes the flow look continuous.
			lineMaterial.mainTextureOffset=new Vector2((lineSegment* (timeSinceUpdate/updateSpeed)),lineMaterial.mainTextureOffset.y);
		}
		// After done, the tint alpha drops 0.005 per frame, so a fully opaque trail fades out over
		// 200 frames.
		if(done){
			Color thisColor=lineMaterial.GetColor("_TintColor");
			float thisFloat = thisColor.a;
			thisFloat-=.005f;
			thisFloat = Mathf.Clamp01(thisFloat);
			thisColor = new Color(thisColor.r,thisColor.g,thisColor.b,thisFloat);
			lineMaterial.SetColor("_TintColor",thisColor);
		}
	}
	/// <summary>
	/// Reading line.material in Start creates a per-object material copy, which is destroyed with
	/// the object.
	/// </summary>
	void OnDestroy(){
		if(lineMaterial!=null){
			Destroy(lineMaterial);
		}
	}
	/// <summary>
	/// Returns a random direction in the upper hemisphere scaled to spread, plus riseSpeed upward.
	/// With spread 0.2 and riseSpeed 0.25, the vertical part falls between 0.25 and 0.45.
	/// </summary>
	Vector3 getSmokeVec(){
		Vector3 temp;
		temp.x = Random.Range(-1f,1f);
		temp.y = Random.Range(0f,1f);
		temp.z = Random.Range(-1f,1f);
		temp.Normalize();
		temp*=spread;
		temp.y+=riseSpeed;
		return temp;
	}
}
