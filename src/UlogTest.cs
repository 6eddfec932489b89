/*
 * Writes one message at each of three log levels through ULogger when the component starts.
 */
using Summoner;
using UnityEngine;

public class UlogTest : MonoBehaviour {

    // Use this for initialization
    void Start () {
        ULogger.Log("Test Log");
        ULogger.LogWarning("Test Log Warning");
        ULogger.LogError("Test Log Error");
    }	
}
