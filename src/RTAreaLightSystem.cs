/*
 * A lazily created singleton holding the set of registered area lights. Add and Remove go through
 * the one instance, and Lights hands out that live set itself, so callers see later changes and
 * any edits they make.
 */
using UnityEngine;
using System.Collections.Generic;

public class RTAreaLightSystem {
  private static RTAreaLightSystem instance;

  internal HashSet<RTAreaLight> m_Lights = new HashSet<RTAreaLight>();

  private static RTAreaLightSystem Instance {
    get {
      if (instance == null) {
        instance = new RTAreaLightSystem();
      }
      return instance;
    }
  }

  /// <summary>
  /// Empties the set whether or not the lights are still enabled. A cleared light is registered
  /// again only when its OnEnable runs again.
  /// </summary>
  public static void DangerousForceClear() {
    Instance.m_Lights.Clear();
  }

  protected void Internal_Add(RTAreaLight o) {
    // Being a set, the light appears at most once however often Add is called.
    Internal_Remove(o);
    m_Lights.Add(o);
  }

  protected void Internal_Remove(RTAreaLight o) {
    m_Lights.Remove(o);
  }

  public static void Add(RTAreaLight o) {
    Instance.Internal_Add(o);
  }

  public static void Remove(RTAreaLight o) {
    Instance.Internal_Remove(o);
  }

  public static HashSet<RTAreaLight> Lights {
    get { return Instance.m_Lights; }
  }
}
