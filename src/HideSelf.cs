using UnityEngine;

public class HideSelf : MonoBehaviour
{
    /// <summary>
    /// The sprite is shown in the editor but hidden once play starts.
    /// </summary>
    void Start()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
