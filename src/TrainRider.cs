using UnityEngine;
/// <summary>
/// Has no behaviour; adding it to an object does nothing.
/// </summary>
public class TrainRider : MonoBehaviour{
    // Use this for initialization
    void Start(){
    }
    
    // Update is called once per frame
    void Update(){
    }
}
