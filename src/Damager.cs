using UnityEngine;

using Assets.Code.GameLogic.Things.Crabs;

/// <summary>
/// This component has no behaviour.
/// </summary>
public class Damager : MonoBehaviour {

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
