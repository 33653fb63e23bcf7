/*
 * Turns its own GameObject off as soon as any HaveToBeOn entry is missing or inactive in the
 * hierarchy, or any HaveToBeOff entry is active.
 */
using UnityEngine;

public class NonDoorContingentObject : ContingentPrefabs {

	public GameObject[] HaveToBeOn;
	public GameObject[] HaveToBeOff;

	public override void checkContingency(){
		GameObject go;
		for(int i=0; i< HaveToBeOn.Length ; i++){
			go = HaveToBeOn[i];
			if( null != go){
				if(! go.activeInHierarchy){
					gameObject.SetActive(false);
					return;
				}
			}else{
				// A null entry in HaveToBeOn counts as a failure, while a null entry in
				// HaveToBeOff is skipped.
				gameObject.SetActive(false);
				return;
			}
		}
        
		for(int i=0; i< HaveToBeOff.Length ; i++){
			go = HaveToBeOff[i];
			if( null != go){
				if(  go.activeInHierarchy){
					gameObject.SetActive(false);
					return;
				}
			}

		}
		return;
	}
}
