/*
 * Wraps the Light on the same object as an area light and keeps it in RTAreaLightSystem's set
 * while enabled, including in edit mode. It reports color multiplied by intensity in gamma and
 * linear space, and gives Size and Range. Once LightColor is assigned, both color getters use the
 * serialized color instead of the Light's color.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class RTAreaLight : MonoBehaviour {
  [SerializeField]
  public float Range = 10;
  [SerializeField]
  private Vector2 SerializedSize = Vector2.one;
  [SerializeField]
  private Color SerializedColor = Color.white;

  protected Light areaLight;

  protected bool customSetColor = false;

  public bool LightActive {
    get {
      return areaLight.isActiveAndEnabled;
    }
  }

  public Color LinearColor {
    get {
      Color col = (customSetColor) ? SerializedColor : areaLight.color;
      float intensity = areaLight.intensity;
      // Each channel is scaled by intensity before the gamma-to-linear conversion. For example, a
      // channel of 0.5 at intensity 2 gives 1.0, which stays 1.0 in linear space.
      return new Color(Mathf.GammaToLinearSpace(col.r * intensity), Mathf.GammaToLinearSpace(col.g * intensity), Mathf.GammaToLinearSpace(col.b * intensity), 1.0f);
    }
  }

  public Color GammaColor {
    get {
      Color col = (customSetColor) ? SerializedColor : areaLight.color;
      float intensity = areaLight.intensity;
      return new Color(col.r * intensity, col.g * intensity, col.b * intensity, 1.0f);
    }
  }

  public Color LightColor {
    get { return SerializedColor; }
    set {
      SerializedColor = value;
      // There is no way back to using the Light's color after this is set.
      customSetColor = true;
    }
  }

  public Vector2 Size {
    get { return SerializedSize; }
  }

  private void Awake() {
    // The Light is fetched only if none is assigned yet, and the color getters need one to exist.
    if (!areaLight) {
      areaLight = GetComponent<Light>();
    }
  }

  private void Start() {
    // Calling OnEnable again is harmless because Add removes the light before re-adding it.
    OnEnable();
  }

  private void OnEnable() {
    RTAreaLightSystem.Add(this);
  }

  private void OnDisable() {
    RTAreaLightSystem.Remove(this);
  }

  public void OnDrawGizmosSelected() {
    Gizmos.color = new Color(0.1f, 0.7f, 1.0f, 0.6f);
    Gizmos.matrix = Matrix4x4.identity;
    Gizmos.DrawWireSphere(transform.position, Range);
  }

  public void SaveAreaLightProperties() {
  }
}
