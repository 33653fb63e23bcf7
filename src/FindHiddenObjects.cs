/*
 * Unity component whose Start and Update bodies are empty.
 */
using UnityEngine;


public class FindHiddenObjects : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
    
    }
}
