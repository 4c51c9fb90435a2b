/*
 * When the interpolator's value reaches exactly 1, lights the path between the nodes named from
 * and to at the Low level.
 */
using UnityEngine;

public class GondolaPathActivator : MonoBehaviour {

    public Interpolator interpolator;
	public string from;
	public string to;

	void Start()
	{
		interpolator.ValueChanged += delegate(Interpolator a) {
			if (interpolator.Value == 1.0f)
			{
				GondolaNode.LightUpPath(
					GondolaNode.NodeByName(from),
					GondolaNode.NodeByName(to),
					GondolaConnection.State.Low);
			}
		};
	}
}
