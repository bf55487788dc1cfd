/*
 * Keeps a group of up to MAX fish, with the largest as leader and a Density that grows with member
 * count. Groups start from two fish or are merged by moving one group's fish into another and
 * destroying the emptied group. Each physics step averages members' heading and position, blends
 * each with the leader's, and checks one member against the leader. The group's object is
 * destroyed when its last fish is removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Group
{
    public class FishGroup : MonoBehaviour
    {
        public const int MAX = 7;

        public static void CreateGroup(Fish f1, Fish f2)
        {
            // Each group gets its own game object, and AddFish sets each fish's Group
            // back-reference to it.
            var group = new GameObject("Group").AddComponent<FishGroup>();
            group.AddFish(f1);
            group.AddFish(f2);
        }
        public static void MergeGroups(FishGroup f1, FishGroup f2)
        {
            // AddFish ignores fish once f1 holds MAX, so merging 5 with 4 moves only 2; f2 is
            // destroyed either way.
            for (int i = 0; i < f2._fishes.Count; i++)
            {
                if(f2._fishes[i] != null)
                    f1.AddFish(f2._fishes[i]);
            }
            Destroy(f2.gameObject);
        }

        public Formation Formation { get; set; }
        public Fish Leader { get { return _leader; } private set {_leader = value; } }
        public void AddFish(Fish f)
        {
            if (_fishes.Count >= MAX)
                return;
            _fishes.Add(f);
            f.Group = this;
            // Strict comparison, so a fish of equal Scale does not take over the lead.
            if (Leader == null || f.Scale > Leader.Scale) Leader = f;
            // Half a unit per fish, e.g. 3 fish give 1.5.
            Density = _fishes.Count*0.5f;
        }
        public void RemoveFish(Fish f)
        {
            _fishes.Remove(f);
            if (_fishes.Count == 0)
            {
                Destroy(gameObject);
                return;
            }
            if (f == Leader)
            {
                // Ascending by Scale, so Last is the largest; the reorder also changes which fish
                // the FixedUpdate index reaches next.
                _fishes.Sort((fish, fish1) => fish.Scale.CompareTo(fish1.Scale));
                Leader = _fishes.Last();
            }
            Density = _fishes.Count * 0.5f;
        }
        public ReadOnlyCollection<Fish> Fishes { get { return _fishes.AsReadOnly(); } }
        public float Density { get; private set; }
        private Fish _leader;
        private readonly List<Fish> _fishes = new List<Fish>();


        private void FixedUpdate()
        {
            Direction = Vector3.zero;
            Center = Vector3.zero;
            bool IsRemove = false;
            for (var i=0;i < _fishes.Count;i++)
            {
                var f = _fishes[i];
                if (f != null)
                {
                    Direction += f.Forward;
                    Center += f.Position;
                }
                else
                {
                    IsRemove = true;
                }
            }
            if (Leader != null)
            {
                // The result is half the member average plus half the leader's value, so the
                // leader counts for more than one member.
                Direction /= _fishes.Count;
                Direction += Leader.Forward;
                Direction /= 2;
                Center /= _fishes.Count;
                Center += Leader.Position;
                Center /= 2;
            }

            // One member per step is compared with the leader; past the end the index resets to 0
            // and that step checks none.
            if(SingleTestPTR > _fishes.Count - 1)
                SingleTestPTR = 0;
            else {
                var checkfish = _fishes[SingleTestPTR];
                if (checkfish != null && checkfish.Scale > Leader.Scale)
                {
                    Leader = checkfish;
                }
                SingleTestPTR++;
            }

            // Removes only the first null entry, so several destroyed fish are cleared one per
            // step.
            if (IsRemove)
                RemoveFish(null);
        }
        public Vector3 Direction { get; private set; }
        public Vector3 Center { get; private set; }
        private int SingleTestPTR;
    }
}
