/*
 * Component with empty Start and Update hooks; attaching it does nothing.
 */
using UnityEngine;

public class NewBehaviourScript1 : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
