/*
 * Component exposing a public RestartGame method whose body performs no action.
 */
using UnityEngine;

public class Restarter : MonoBehaviour {

    public void RestartGame()
    {
    }
}
