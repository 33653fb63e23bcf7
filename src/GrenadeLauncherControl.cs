/*
 * Restarts the attached DOTween animation half a second after the player's event handler delivers
 * the StopSuccessFire event, for which the component registers while enabled.
 */
using UnityEngine;

public class GrenadeLauncherControl : MonoBehaviour
{
    DG.Tweening.DOTweenAnimation tween;

    void Start()
    {
        tween = GetComponent<DG.Tweening.DOTweenAnimation>();
    }

    private void Update()
    {
        if (timer > -1)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                timer = -1;
                tween.DORestart();
            }
        }
    }

    private void OnEnable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
    }

    private void OnDisable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
    }

    /// <summary>
    /// -1 means no restart is pending; a new event before the delay ends starts the half second
    /// over.
    /// </summary>
    float timer = -1;
    private void OnStop_SuccessFire()
    {
        timer = .5f;
    }
}
