/*
 * Loads every GameObject under Resources/Effects by name in Awake and instantiates one by name on
 * request; an unknown name throws KeyNotFoundException, and duplicate names throw in Awake.
 */
using System.Collections.Generic;
using Assets.Code.Generic;
using UnityEngine;

public class GFX : Monosingleton<GFX>
{

    private Dictionary<string, GameObject> _resources;

    protected override void Awake()
    {

        base.Awake();
        _resources = new Dictionary<string, GameObject>();
        GameObject[] res = Resources.LoadAll<GameObject>("Effects");
        foreach (var re in res)
        {
            _resources.Add(re.name,re);
        }

    }

    public void Spawn(string name, Vector3 position, Quaternion direction)
    {
        Instantiate(_resources[name], position, direction);
        
    }

    /// <summary>
    /// The vector is read as Euler angles in degrees.
    /// </summary>
    public void Spawn(string name, Vector3 position, Vector3 direction)
    {
        Spawn(name, position, Quaternion.Euler(direction));
    }

}
