/*
 * Turns the object about the vertical axis toward any snap-tagged object that a forward ray hits.
 */
using UnityEngine;

public class HorizontalRotationSnap : MonoBehaviour
{
	public string snapTag;
	public float speed = 1;
    public float skip;

    private int countdown;
    private RaycastHit hit;

	private void FixedUpdate()
	{
        if (countdown-- == 0)
        {
            // The ray is cast on fixed steps 1, 6, 11 and so on, and steps in between reuse the
            // last hit.
            countdown = 4 + Random.Range(0, 1);
            Physics.Raycast(transform.position + transform.forward * skip, transform.forward, out hit);
        }

		if(hit.collider && hit.collider.CompareTag(snapTag))
		{
			Vector3 vec = hit.transform.position - transform.position;
			vec.y = 0;
			Quaternion rot = Quaternion.LookRotation(vec);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, rot, speed * Time.deltaTime);
		}
	}
}
