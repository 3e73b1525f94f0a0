using UnityEngine;

/// <summary>
/// Only exists for level design. Ship will be placed at this object's position, otherwise at its hover position.
/// </summary>
public class SpaceshipStartPosition : MonoBehaviour
{
	void Awake()
	{
		// This needs GameController.instance.spaceship to be set already.
		GameController.instance.spaceship.startPosition = this;
	}

	void Start()
	{
		// Closes the exit area for levels that use a placed start; the ship reopens it on landing.
		GameController.instance.exitArea.enabled = false;
	}
}
