/*
 * When the battery saver setting is on at Awake, deactivates the assigned object and disables the
 * assigned component; either reference may be left empty.
 */
using UnityEngine;

public class BatterySaverDisabler : MonoBehaviour {
	public GameObject gameObjectToDisable;
	public MonoBehaviour componentToDisable;

	private void Awake()
	{
		if(GameModel.instance.BatterySaver)
		{
			if(gameObjectToDisable != null)
      		{
      			gameObjectToDisable.SetActive(false);
      		}
      		if(componentToDisable != null)
      		{
      			componentToDisable.enabled = false;
      		}
      	}
	}
}
