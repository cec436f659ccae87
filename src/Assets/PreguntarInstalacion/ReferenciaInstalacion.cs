/*
 * Defines a MonoBehaviour whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class ReferenciaInstalacion : MonoBehaviour
{
    void Start()
    {
       
    }

    void Update()
    {
        
    }
}
