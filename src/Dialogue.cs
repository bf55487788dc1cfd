/*
 * Popups loaded from resources. ShowWait and ShowOk each clone a prefab, set its text and return
 * it. Each popup grows from half to full scale in 0.3 s, and Close destroys it.
 */
using UnityEngine;

public class Dialogue : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh label;

	public static Dialogue ShowWait(string text)
	{
		Dialogue component = (Object.Instantiate(Resources.Load("UI/Dialogues/WaitDialogue") as GameObject) as GameObject).GetComponent<Dialogue>();
		component.label.text = text;
		return component;
	}

	public static Dialogue ShowOk(string text)
	{
		Dialogue component = (Object.Instantiate(Resources.Load("UI/Dialogues/OkDialogue") as GameObject) as GameObject).GetComponent<Dialogue>();
		component.label.text = text;
		return component;
	}

	private void Start()
	{
		// Every popup starts at half scale here, whatever the prefab holds.
		base.transform.localScale = Vector3.one / 2f;
		StartCoroutine(Ease._Vector3(base.transform.localScale, Vector3.one, 0.3f, EaseType.InOut, delegate(Vector3 vector3)
		{
			base.transform.localScale = vector3;
		}));
	}

	public void Close()
	{
		Object.Destroy(base.gameObject);
	}
}
