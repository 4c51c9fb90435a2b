/*
 * Plays one animation clip on mouse press and another on release, logging each click.
 */
using System;
using UnityEngine;


[Serializable]
public class ClickPlayAnim : MonoBehaviour
{
	public virtual void OnMouseDown()
	{
		animation.Play("PlayAnim");
		print("you clicked on this");
	}

	public virtual void OnMouseUp()
	{
		animation.Play("OnActivate");
		print("you clicked on this");
	}

	public virtual void Main()
	{
	}
}
