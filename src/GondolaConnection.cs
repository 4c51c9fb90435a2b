/*
 * Shows the link between two gondola nodes at one of three levels and places its child beams
 * between the nodes. UpdateGraphics shows the low graphic at Low or On and the high graphic only
 * at On.
 */
using UnityEngine;

public class GondolaConnection : MonoBehaviour
{

	public GameObject lowGraphic;
	public GameObject highGraphic;
	private FractBeam[] beams;
	private State state;
	
	public enum State { Off, Low, On }

	void Awake()
	{
		beams = GetComponentsInChildren<FractBeam>();
		UpdateGraphics();
	}

	public void UpdateGraphics()
	{
		if (lowGraphic != null)
		{
			lowGraphic.SetActive(state != State.Off);
		}
		if (highGraphic != null)
		{
			highGraphic.SetActive(state == State.On);
		}
	}

	public void SetNodes(GondolaNode a, GondolaNode b)
	{
		foreach(var beam in beams)
		{
			beam.Place(a.transform.position, b.transform.position);
		}
	}
	
	public void SetState(State s)
	{
		// Off < Low < On, so the state only rises; a request for a lower level is ignored.
		if (s > state)
		{
			state = s;
			UpdateGraphics();
		}
	}
}
