/*
 * Starts an endless iTween bob: the object moves 0.6 units up its local Y in half a second, then
 * back, linearly, ping-ponging forever.
 */
using System.Collections;
using UnityEngine;

public class BounceArrow : MonoBehaviour {
    // Use this for initialization
    void Start () {
        Hashtable ht = new Hashtable();
        ht.Add("amount", new Vector3(0, 0.6f, 0));
        ht.Add("space", Space.Self);
        ht.Add("time", 0.5f);
        ht.Add("loopType", iTween.LoopType.pingPong);
        ht.Add("easeType", iTween.EaseType.linear);
        iTween.MoveBy(gameObject, ht);
    }

    // Update is called once per frame
    void Update () {
	
	}
}
