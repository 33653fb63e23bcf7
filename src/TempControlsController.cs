/*
 * Sums frame-to-frame differences in realtimeSinceStartup from Awake on, so the count ignores
 * timeScale; CanClose is true once any time has accumulated.
 */
using UnityEngine;

public class TempControlsController : MonoBehaviour
{
    public bool CanClose { get { return m_elapsed > CLOSE_THRESHOLD; } }

    private const float CLOSE_THRESHOLD = 0f;
    private float m_elapsed;
    private float m_lastTime;

    private void Awake()
    {
        m_elapsed = 0f;
        m_lastTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        m_elapsed += Time.realtimeSinceStartup - m_lastTime;
        m_lastTime = Time.realtimeSinceStartup;

        Debug.Log(m_elapsed);
    }
}
