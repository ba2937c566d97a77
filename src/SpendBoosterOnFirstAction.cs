/*
 * Declares a MonoBehaviour whose Start and Update methods are empty.
 */
using UnityEngine;

public class SpendBoosterOnFirstAction : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
