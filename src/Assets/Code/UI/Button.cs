/*
 * Menu button for a three-column panel layout. In the editor it labels itself with its GameObject
 * name and fits its collider around its renderers. At runtime it fades its text on hover and, on
 * click, opens its child anchor as a panel. Left buttons put their panel into the shared
 * MiddlePanel slot and Middle buttons into RightPanel, hiding what the slot held. Panels grow from
 * zero scale when shown and shrink to zero before being deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.UI
{
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(tk2dUIItem))]
	[ExecuteInEditMode]
	[RequireComponent(typeof(tk2dTextMesh))]
	public class Button : MonoBehaviour
	{
		public enum Position
		{
			Left,
			Middle,
			Right
		}

		[SerializeField]
		[HideInInspector]
		private tk2dTextMesh _textMesh;

		[SerializeField]
		private List<Renderer> _additiveRenderers;

		public Position Pos;

		public tk2dCameraAnchor NextAnchor;

		/// <summary>
		/// Static and shared by every button: the panel currently open in each column, so opening a
		/// new one can close the old.
		/// </summary>
		public static tk2dCameraAnchor MiddlePanel;

		public static tk2dCameraAnchor RightPanel;

		private Bounds bounds;

		private bool _hover;

		private tk2dTextMesh _tk2DTextMesh;

		[SerializeField]
		private float colliderScale = 1f;

		private void Update()
		{
			// Edit mode only (ExecuteInEditMode): keeps the label and collider in step with the
			// layout.
			if (!Application.isPlaying)
			{
				_textMesh.text = base.name;
				bounds = GetComponent<Renderer>().bounds;
				foreach (Renderer additiveRenderer in _additiveRenderers)
				{
					bounds.Encapsulate(additiveRenderer.bounds);
				}
				// Adds one unit of depth plus colliderScale on every axis: bounds 4×1×0 with scale
				// 1 gives a collider of 5×2×2.
				GetComponent<BoxCollider>().size = bounds.size + Vector3.forward + Vector3.one * colliderScale;
				GetComponent<BoxCollider>().center = bounds.center - base.transform.position;
			}
			else
			{
				// Eases the colour toward white while hovered and gray otherwise, at a rate of
				// twice the frame time.
				_textMesh.color = Color.Lerp(_textMesh.color, _hover ? Color.white : Color.gray, Time.deltaTime * 2f);
			}
		}

		private void OnEnable()
		{
			_textMesh = GetComponent<tk2dTextMesh>();
			GetComponent<tk2dUIItem>().isHoverEnabled = true;
			// The anchor setup below only runs in the editor.
			if (Application.isPlaying)
			{
				return;
			}
			if (base.transform.childCount > 0)
			{
				NextAnchor = base.transform.GetChild(0).GetComponent<tk2dCameraAnchor>();
			}
			// Right buttons leave their anchor's viewport as it is.
			switch (Pos)
			{
			case Position.Left:
				NextAnchor.AnchorViewPort = new Vector2(0.5f, 0.5f);
				break;
			case Position.Middle:
				NextAnchor.AnchorViewPort = new Vector2(0.85f, 0.5f);
				break;
			}
		}

		private void Awake()
		{
		}

		private void Start()
		{
			_tk2DTextMesh = GetComponent<tk2dTextMesh>();
			GetComponent<tk2dUIItem>().OnClick += OpenNext;
			GetComponent<tk2dUIItem>().OnHoverOver += OnHoverOn;
			GetComponent<tk2dUIItem>().OnHoverOut += OnHoverOff;
			// Left buttons start with every active nested panel closed.
			if (Pos == Position.Left)
			{
				tk2dCameraAnchor[] componentsInChildren = GetComponentsInChildren<tk2dCameraAnchor>();
				foreach (tk2dCameraAnchor anchor in componentsInChildren)
				{
					anchor.gameObject.SetActive(value: false);
				}
			}
		}

		private void OnHoverOn()
		{
			_hover = true;
		}

		private void OnHoverOff()
		{
			_hover = false;
		}

		private void OnDisable()
		{
		}

		private void OpenNext()
		{
			switch (Pos)
			{
			// Opening from the left column closes both open panels first.
			case Position.Left:
				if (MiddlePanel != null)
				{
					Hide(MiddlePanel);
				}
				if (RightPanel != null)
				{
					Hide(RightPanel);
				}
				MiddlePanel = NextAnchor;
				break;
			case Position.Middle:
				if (RightPanel != null)
				{
					Hide(RightPanel);
				}
				RightPanel = NextAnchor;
				break;
			}
			if (NextAnchor != null)
			{
				Show(NextAnchor);
				// GetComponentsInChildren also returns NextAnchor itself, hence the check. Nested
				// panels start hidden.
				tk2dCameraAnchor[] componentsInChildren = NextAnchor.GetComponentsInChildren<tk2dCameraAnchor>();
				foreach (tk2dCameraAnchor anchor in componentsInChildren)
				{
					if (anchor != NextAnchor)
					{
						Hide(anchor);
					}
				}
			}
		}

		private void Hide(tk2dCameraAnchor p)
		{
			// Stopping coroutines first cancels a running show ease, so the two eases don't fight
			// over the scale.
			p.StopAllCoroutines();
			// An inactive object cannot run coroutines, so panels that are already hidden are left
			// alone.
			if (p.gameObject.activeInHierarchy)
			{
				p.StartCoroutine(Ease._Vector3(p.transform.localScale, Vector3.zero, 0.5f, EaseType.InOut, delegate(Vector3 vector3)
				{
					p.transform.localScale = vector3;
				}, delegate
				{
					p.gameObject.SetActive(value: false);
				}));
			}
		}

		private void Show(tk2dCameraAnchor p)
		{
			// A panel that is already active is not animated again.
			if (!p.gameObject.activeSelf)
			{
				p.StopAllCoroutines();
				p.gameObject.transform.localScale = Vector3.zero;
				p.gameObject.SetActive(value: true);
				p.StartCoroutine(Ease._Vector3(p.transform.localScale, Vector3.one, 0.5f, EaseType.InOut, delegate(Vector3 vector3)
				{
					p.transform.localScale = vector3;
				}, delegate
				{
					p.gameObject.SetActive(value: true);
				}));
			}
		}
	}
}
