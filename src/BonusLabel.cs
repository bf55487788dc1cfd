/*
 * Floating text that, once started, eases to Target in 0.75 s and shrinks to zero over 0.75 s plus
 * Time, then destroys itself.
 */
using System;
using UnityEngine;

public class BonusLabel : MonoBehaviour
{
	public tk2dTextMesh Mesh;

	private string _text;

	private float _size;

	private Color _color;

	/// <summary>
	/// Time and Target must be set before this runs, which means before the first frame after
	/// activation.
	/// </summary>
	private void Start()
	{
		StartCoroutine(Ease._Vector3(base.transform.position, Target, 0.75f, EaseType.InOut, delegate(Vector3 vector3)
		{
			base.transform.position = vector3;
		}));
		StartCoroutine(Ease._Vector3(base.transform.localScale, Vector3.zero, 0.75f + Time, EaseType.InOut, delegate(Vector3 vector3)
		{
			base.transform.localScale = vector3;
		}, delegate
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}));
	}

	public Color Color
	{
		get
		{
			return _color;
		}
		set
		{
			_color = value;
			Mesh.color = value;
		}
	}

	public string Text
	{
		get
		{
			return _text;
		}
		set
		{
			_text = value;
			Mesh.text = value;
		}
	}

	public float Scale
	{
		set
		{
			// Multiplies rather than assigns, so it compounds with the template's scale: 2 on a
			// base of 1.5 gives 3.
			Mesh.scale *= value;
		}
	}

	public float Time { get; set; }

	public Vector3 Target { get; set; }
}
