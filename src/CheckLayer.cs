using UnityEngine;
using Util;

public class CheckLayer : MonoBehaviour
{


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Logs each 2D trigger entry. Unity needs a Rigidbody2D on one side.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("collision");
    }
}
