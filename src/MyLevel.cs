/*
 * Holds a level text mesh and exposes the last-awakened instance so PlaytimeMenu can show and hide
 * it.
 */
using UnityEngine;

public class MyLevel : MonoBehaviour
{
    public tk2dTextMesh TextMesh;

    public static MyLevel Instance;

    private void Awake()
    {
        Instance = this;
    }
}
