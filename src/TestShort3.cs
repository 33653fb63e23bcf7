/*
 * Writes a Vector3 into a short3, logs it read back through asVector3, then assigns the short3 to
 * a Vector3 field through a conversion and logs that.
 */
using UnityEngine;


public class TestShort3 : MonoBehaviour
{
    public Vector3 valFirst;
    Vector3 valPrev;

    void Start()
    {    

        short3 c = new short3();
        c.asVector3 = new Vector3(1.234f, 54400.547f, -254.56934f);
        Debug.Log(c.asVector3.x);
        Debug.Log(c.asVector3.y);
        Debug.Log(c.asVector3.z);

        valFirst = c;
        Debug.Log(c.asVector3.x);
        Debug.Log(valFirst);
    }
    void Update()
    {

    }
}
