using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Maps
{
    public class MapQuadTree : MonoBehaviour
    {
        public Vector3 _size = new Vector3(512f, 0f, 512f);

        private readonly List<ActiveThing> _things = new List<ActiveThing>();

        public IEnumerable<ActiveThing> ObjectsVisible
        {
            get { return _things; }
        }

        public void ForceRefresh()
        {
        }
    }
}
