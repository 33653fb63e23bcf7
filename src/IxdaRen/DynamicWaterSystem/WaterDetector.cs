/*
 * Remembers the DynamicWater volume whose trigger this collider last entered and answers water
 * level queries from it. Outside any water it returns negative infinity, so every position
 * compares as above the level.
 */
using UnityEngine;

namespace IxdaRen.DynamicWaterSystem {
  [RequireComponent(typeof(Collider))]
  public class WaterDetector : MonoBehaviour, IDynamicWaterFieldState {
    private IDynamicWaterFluidVolume _water;
    public IDynamicWaterFluidVolume Water {
      get { return _water; }
    }
    public float GetWaterLevel(Vector3 position) {
      return _water != null ? _water.GetWaterLevel(position) : float.NegativeInfinity;
    }
    public float GetWaterLevel(float x, float y, float z) {
      return _water != null ? _water.GetWaterLevel(x, y, z) : float.NegativeInfinity;
    }
    public float GetWaterLevel(float x, float z) {
      return _water != null ? _water.GetWaterLevel(x, z) : float.NegativeInfinity;
    }

    private void OnTriggerEnter(Collider otherCollider) {
      if (otherCollider.CompareTag("DynamicWater")) {
        _water = otherCollider.gameObject.GetComponent<DynamicWater>();
      }
    }

    private void OnTriggerExit(Collider otherCollider) {
      // Cleared only when leaving the current volume's own collider, so exiting a different
      // overlapping water trigger keeps the current one.
      if (_water != null &&
          otherCollider.CompareTag("DynamicWater") &&
          otherCollider == _water.Collider) {
        _water = null;
      }
    }   
  }
}
