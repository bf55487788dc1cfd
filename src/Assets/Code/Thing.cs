/*
 * Base component that adds itself to the map on Awake and takes itself out once on removal. All
 * map bookkeeping and Remove are skipped while a Player singleton exists.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.Generic;
using Assets.Code.Maps;
using UnityEngine;

namespace Assets.Code
{
	public class Thing : MonoBehaviour
	{
		public int ID = -1;

		private bool _removed;

		public void Remove()
		{
			if (Monosingleton<Player>.Exists)
			{
				return;
			}
			if (ID != -1)
			{
				if (_removed)
				{
					Debug.LogError("Removing multiple times.");
				}
				_removed = true;
				Map.Instance.Remove(this);
			}
			Object.Destroy(base.gameObject);
		}

		protected virtual void Awake()
		{
			if (!Monosingleton<Player>.Exists)
			{
				Map.Instance.Add(this);
			}
		}

		/// <summary>
		/// Marks the object as removed, so OnDestroy will not call Remove and touch the map.
		/// </summary>
		public void NET_FORCEDREMOVE()
		{
			_removed = true;
		}

		protected virtual void OnDestroy()
		{
			// Skipped when already removed or outside play mode, which keeps destruction from
			// removing the map entry a second time.
			if (!_removed && Application.isPlaying)
			{
				Remove();
			}
		}
	}
}
