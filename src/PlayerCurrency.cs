/*
 * Holds the player's money in a static amount that exists with or without the UI. Setting it
 * updates the visible label and, when a UI instance exists, spawns a +N or -N popup that rises and
 * shrinks away.
 */
using UnityEngine;

public class PlayerCurrency : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh label;

	[SerializeField]
	private tk2dTextMesh Plus;

	[SerializeField]
	private tk2dTextMesh Minus;

	private static int _amount;

	public static int Amount
	{
		get
		{
			return _amount;
		}
		set
		{
			// Assigning the current value does nothing, so no zero-change popup appears.
			if (_amount != value)
			{
				if (Instance != null)
				{
					// Going from 100 to 70 gives -30, cloned from Minus and shown as "-30". Going
					// from 70 to 100 is shown as "+30" from Plus.
					int difference = value - _amount;
					tk2dTextMesh lab = Object.Instantiate((difference > 0) ? Instance.Plus.gameObject : Instance.Minus.gameObject).GetComponent<tk2dTextMesh>();
					lab.text = ((difference > 0) ? "+" : string.Empty) + difference;
					lab.transform.parent = Instance.transform;
					lab.transform.localPosition = ((difference > 0) ? Instance.Plus.transform.localPosition : Instance.Minus.transform.localPosition);
					lab.gameObject.SetActive(value: true);
					// Both eases last 0.75 s: the popup rises two units while the scale ease
					// shrinks it, then destroys it.
					lab.StartCoroutine(Ease._Vector3(lab.transform.localPosition, lab.transform.localPosition + Vector3.up * 2f, 0.75f, EaseType.InOut, delegate(Vector3 vector3)
					{
						lab.transform.localPosition = vector3;
					}));
					lab.StartCoroutine(Ease._Vector3(lab.transform.localScale, Vector3.zero, 0.75f, EaseType.InOut, delegate(Vector3 vector3)
					{
						lab.transform.localScale = vector3;
					}, delegate
					{
						Object.Destroy(lab.gameObject);
					}));
					Instance.label.text = string.Empty + value;
				}
				// Stored even without an instance; Awake then shows the stored value.
				_amount = value;
			}
		}
	}

	public static PlayerCurrency Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
		label.text = string.Empty + Amount;
	}
}
