/*
 * Once its ScriptedMovement reaches the last point, hides the scrap, moves it from the bench's
 * LeftBelt queue to rumblers and starts the gears, only once.
 */
using UnityEngine;

public class ScrapForBench : MonoBehaviour
{
  public Bench myBench;
  public string itemType;
  protected ScriptedMovement sm;
  protected bool consumed;

  // Use this for initialization
  void Start()
  {
    sm = GetComponent<ScriptedMovement>();
  }

  // Update is called once per frame
  void Update()
  {
    if (sm.myPlayHead == sm.Points.Count - 1 && !consumed)
    {
      consumed = true;
      gameObject.SetActive(false);
      myBench.LeftBelt.Dequeue();
      myBench.rumblers.Enqueue(this);
      myBench.TurnOnGears();
    }
  }
}
