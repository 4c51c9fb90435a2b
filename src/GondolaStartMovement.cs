/*
 * Starts the player's gondola ride from this station to a named destination when the interpolator
 * stops at 1, if the destination is activated or debug mode is on. Start also watches the
 * destination: OnActivation runs at once if the destination is already activated, or later through
 * its Activated event. OnActivation records this and drives the indicator interpolators to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class GondolaStartMovement : MonoBehaviour {

    public Interpolator interpolator;
	public List<Interpolator> isDestinationActivatedInterpolators;
	public GondolaNode thisStation;
	public string destinationName;
	bool isDestinationActivated;
	
	void Start()
	{
		interpolator.Stopped += delegate(Interpolator a) {
			if (interpolator.Value == 1.0f)
			{
				if (isDestinationActivated || DebugMode.IsOn())
				{
					var destination = GondolaNode.NodeByName(destinationName);
					Assert.Condition(destination, "couldn't find the destination gondola node");
                    PlayerGondolaMovement.StartMovement(thisStation, destination);
					Hud.IsActive = false;
				}
				// Runs whether or not the ride started, sending the interpolator back toward 0.
				interpolator.MoveTo(0.0f);
			}
		};
        
        var destinationNode = GondolaNode.NodeByName(destinationName);
        if (destinationNode != null && destinationNode != thisStation)
        {
        	if (destinationNode.IsActivated)
        		OnActivation(destinationNode);
        	destinationNode.Activated += OnActivation;
        }
	}
	
	void OnActivation(GondolaNode node)
	{
		isDestinationActivated = true;
		isDestinationActivatedInterpolators.ForEach(i => i.MoveTo(1.0f));
	}
}
