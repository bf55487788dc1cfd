/*
 * Splits the map's square into an 8 by 8 grid of child branches. About four times a second, the
 * root sorts every active thing into the branch under its position. Each branch can then list the
 * things in itself and the cells around it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Maps
{
    // the map's area cut into quadrants; each thing belongs to the quadrant (Branch) it is in
    public class MapQuadTree : MonoBehaviour
    {
        private const int Cuts = 8;
        /// <summary>
        /// Set while the root creates its branches. AddComponent runs each new branch's Awake at
        /// once, and this flag makes those calls return early, so branches are never cut again.
        /// </summary>
        private static bool _cutting;

        public Vector3 _size = new Vector3(512f, 0f, 512f);

        private MapQuadTree[] _branches;
        private readonly List<MapQuadTree> _neighbours = new List<MapQuadTree>();
        private readonly List<ActiveThing> _things = new List<ActiveThing>();
        private float _refreshTime;

        public IEnumerable<ActiveThing> ObjectsVisible
        {
            get
            {
                // Meant for a branch, whose neighbour list holds itself and the adjacent cells. A
                // corner branch yields the things of 4 cells and an inner one those of 9.
                foreach (var branch in _neighbours)
                    foreach (var thing in branch._things)
                        yield return thing;
            }
        }

        private void Awake()
        {
            if (_cutting)
                return;

            _cutting = true;
            _branches = new MapQuadTree[Cuts * Cuts];
            for (int i = 0; i < _branches.Length; i++)
            {
                _branches[i] = new GameObject("Branch " + i % Cuts + "," + i / Cuts).AddComponent<MapQuadTree>();
                _branches[i].transform.parent = transform;
                // Each branch covers an eighth of each horizontal axis, so the default 512 by 512
                // gives 64 by 64 cells.
                _branches[i]._size = new Vector3(_size.x / Cuts, _size.y, _size.z / Cuts);
            }
            _cutting = false;
            // The test keeps j when both its column and its row differ from i's by at most one,
            // and j equal to i passes, so every branch lists itself.
            for (int i = 0; i < _branches.Length; i++)
                for (int j = 0; j < _branches.Length; j++)
                    if (Mathf.Abs(i % Cuts - j % Cuts) <= 1 && Mathf.Abs(i / Cuts - j / Cuts) <= 1)
                        _branches[i]._neighbours.Add(_branches[j]);
        }

        private void FixedUpdate()
        {
            _refreshTime += Time.deltaTime;
            // Only the root has branches, so only the root refreshes, each time more than 0.25 s
            // has built up.
            if (_branches != null && _refreshTime > 0.25f)
                ForceRefresh();
        }

        public void ForceRefresh()
        {
            _refreshTime = 0f;
            foreach (var branch in _branches)
                branch._things.Clear();
            foreach (var thing in Map.Instance.ActiveThings)
            {
                if (thing == null)
                    continue;
                var local = thing.Position - transform.position;
                // Example: a local x of 100 with size 512 gives (int)(100 / 512 * 8) = 1.
                // Positions before the origin or past the far edge are clamped into the edge
                // cells.
                int x = Mathf.Clamp((int)(local.x / _size.x * Cuts), 0, Cuts - 1);
                int z = Mathf.Clamp((int)(local.z / _size.z * Cuts), 0, Cuts - 1);
                // The index is row z times 8 plus column x, the same layout the branch names and
                // the neighbour test use.
                thing.Branch = _branches[z * Cuts + x];
                thing.Branch._things.Add(thing);
            }
        }
    }
}
