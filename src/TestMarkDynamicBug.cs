/*
 * Repeatedly flips a SplittableMesh between dynamic and static, on a timer in the Start coroutine
 * and on the Q key, while Update cycles a sprite between red and green.
 */
using UnityEngine;
using System.Collections;

public class TestMarkDynamicBug : MonoBehaviour
{
    public SplittableMesh testObj;
    public tk2dSprite sprite;
    public float interval = 0.1f;

    IEnumerator Start ()
    {
        while(true)
        {
            // A zero or negative interval turns off the timed toggle, but the loop still yields
            // every frame.
            if(interval > 0)
            {
                yield return new WaitForSeconds(interval);
                testObj.MarkDynamic(!testObj.isDynamic);
            }

            yield return null;

            if(Input.GetKeyDown(KeyCode.Q) &&
               Input.GetKeyDown(KeyCode.LeftShift))
            {
                testObj.MarkDynamic(!testObj.isDynamic);
            }
        }
    }

    void Update ()
    {
        sprite.color = Color.Lerp(Color.red, Color.green, Mathf.PingPong(Time.time, 1.0f));

        if (Input.GetKeyDown(KeyCode.Q))
        {
            testObj.MarkDynamic(!testObj.isDynamic);
        }
    }
}
