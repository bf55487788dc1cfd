/*
 * Scene-wide access point that spawns bonus labels and blood screen flashes. It clones inactive
 * template objects and activates the copies.
 */
using UnityEngine;

public class BonusROOT : MonoBehaviour
{
	[SerializeField]
	private BonusLabel Label;

	[SerializeField]
	private BonusScreenEffect Blood;

	public static BonusROOT Instance { get; private set; }

	private void Awake()
	{
		// The last instance to wake becomes the one callers use.
		Instance = this;
	}

	public void Show(Color color, string Text)
	{
		// This overload leaves Target at its default zero vector and Time at 0, so the label heads
		// to the world origin and shrinks over 0.75 s.
		BonusLabel component = ((GameObject)Object.Instantiate(Label.gameObject, Label.transform.position, Quaternion.identity)).GetComponent<BonusLabel>();
		component.Color = color;
		component.Text = Text;
		component.gameObject.SetActive(value: true);
	}

	public void ShowBlood()
	{
		// Reparented to the template's parent so the copy shares its UI space.
		BonusScreenEffect component = ((GameObject)Object.Instantiate(Blood.gameObject)).GetComponent<BonusScreenEffect>();
		component.transform.parent = Blood.transform.parent;
		component.transform.position = Blood.transform.position;
		component.gameObject.SetActive(value: true);
	}

	public void Show(Color color, string Text, Vector3 pos, float time, float scale)
	{
		// All values are set before activation so that BonusLabel.Start reads them.
		BonusLabel component = ((GameObject)Object.Instantiate(Label.gameObject)).GetComponent<BonusLabel>();
		component.Color = color;
		component.Time = time;
		component.Text = Text;
		component.Scale = scale;
		component.Target = pos;
		component.gameObject.SetActive(value: true);
	}
}
