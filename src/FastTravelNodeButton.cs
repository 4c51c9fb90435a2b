/*
 * When the pressed interpolator stops, it is moved back to 0 and the owning node is asked to
 * travel to the target node.
 */
using UnityEngine;

public class FastTravelNodeButton : MonoBehaviour
{
    public FastTravelNode target;
    public Interpolator pressedInterpolator;
    public FastTravelNode thisNode;

    void Start()
    {
		Assert.NonNull(target);
		Assert.NonNull(pressedInterpolator);
		Assert.NonNull(thisNode);

        pressedInterpolator.Stopped += OnStopped;
    }

    private void OnStopped( Interpolator interpolator )
    {
        interpolator.MoveTo(0f);    // reset the button interpolator

        thisNode.TravelTo(target);
    }
}
