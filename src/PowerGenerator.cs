/*
 * A power source whose output follows its switch; HasPower also needs the component active and
 * enabled, and the optional sprite shows yellow when generating and black when not.
 */
using UnityEngine;

public class PowerGenerator : MonoBehaviour, IPowerSource {

    public tk2dSprite sprite;
    public bool isGenerating = true;

    public bool HasPower()
    {
        return isGenerating && isActiveAndEnabled;
    }

    void Awake()
    {
        Switchable.Initialize(this, UpdateStatus, UpdateStatus);
		// Reading the switch at wake sets the starting state before any change callback fires.
		UpdateStatus();
    }

	public void UpdateStatus()
	{
		isGenerating = Switchable.IsSwitchedOn(this);
	}

    void Update()
    {
        if( sprite != null)
        {
            var col = isGenerating ? Color.yellow : Color.black;
            if( sprite.color != col)
            {
                sprite.color = col;
                sprite.GetComponent<SplittableMesh>().DynamicResplit();
            }
        }
    }
}
