/*
 * Runs in edit mode and holds two editor flags; it defines no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixOcculuderLinkage : MonoBehaviour
{
  public bool TryFix;
  public bool FixLocal = false;
}
