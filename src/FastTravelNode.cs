using UnityEngine;

public class FastTravelNode : MonoBehaviour
{
    public int index;
    public Interpolator unlockInterpolator;
    public Interpolator activationInterpolator;
    public Interpolator fadeOutInterpolator;

    private FastTravelNode destination;

    void Start()
    {
        activationInterpolator.Stopped += OnActivationStopped;
    }

    // completely unlock this node
    void Unlock()
    {
        unlockInterpolator.MoveTo(1f);
    }

    // return true iff this node has been unlocked
    public bool IsUnlocked()
    {
        return unlockInterpolator.Value == 1f;
    }

    // once the activation interpolator completes, teleport the player to the destination
    private void OnActivationStopped( Interpolator interpolator )
    {
        // Teleports only when activation finished at 1, not when it stopped going back.
        if (activationInterpolator.Value == 1f)
        {
            // reset this interpolator
            activationInterpolator.WarpTo(0f);

            // Destination must be set by TravelTo before activation completes.
            destination.ReceivePlayer();

            Transform destinationTransform = destination.transform;
            Transform playerTransform = Player.Get().transform;

            // move the player, ignoring rotations
            playerTransform.position = destinationTransform.TransformPoint( transform.InverseTransformPoint( playerTransform.position ) ) + new Vector3( 0, 0.001f, 0f );

            Vector3 euler = playerTransform.rotation.eulerAngles;
            // Applies only the yaw difference between nodes; pitch and roll of the player are
            // kept.
            euler.y -= transform.rotation.eulerAngles.y;
            euler.y += destinationTransform.rotation.eulerAngles.y;
            playerTransform.rotation = Quaternion.Euler( euler );
        }
    }

    // initiate teleport
    public void TravelTo(FastTravelNode node)
    {
        // Ignores new requests while a trip is under way.
        if (activationInterpolator.TargetValue == 0f)
        {
            destination = node;
            activationInterpolator.MoveTo(1f);
        }
    }

    // receive a player from another node, where they will fade in
    private void ReceivePlayer()
    {
        // warp to a state where the fade out is complete and move back to normal
        fadeOutInterpolator.WarpTo(1f);
        fadeOutInterpolator.MoveTo(0f);
    }
}
