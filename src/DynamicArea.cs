/*
 * Resplits the area every frame, taking the BaseArea on the same object in Start if none is
 * assigned.
 */
using UnityEngine;

public class DynamicArea : MonoBehaviour
{
    public BaseArea area;

	void Start ()
    {
        if (area == null)
        {
            area = GetComponent<BaseArea>();
        }
	}
	
	void Update ()
    {
        if (area != null)
        {
            area.DynamicResplit();
        }
	}
}
