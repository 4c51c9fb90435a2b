/*
 * Makes this home the active spawn and requests a save when its interpolator targets 1. On load it
 * restores that choice from the saved flag.
 */
using UnityEngine;

public class PlayerHome : SavableComponent
{
	public Interpolator interpolator;

	public static PlayerHome ActiveHome { get; private set; }

	private void Start()
	{
		interpolator.TargetChanged += _ =>
		{
			if (interpolator.TargetValue == 1 && ActiveHome != this)
			{
				ActiveHome = this;
				OnSaveNeeded();
			}
		};
	}

	public override void SaveLoad(Serializer serializer)
	{
		bool isHome = (ActiveHome == this);
		serializer.DoVariable("isHome", ref isHome);
		if (serializer.IsLoading() && isHome)
		{
			ActiveHome = this;
		}
	}
}
