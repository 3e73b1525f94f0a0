/*
 * Passes power on: SetPower sets the state, HasPower reports it only while the component is active
 * and enabled, and the sprite shows yellow or black.
 */
using UnityEngine;

public class PowerCoupling : MonoBehaviour, IPowerSource, IPowerReceiver {

    public bool isPowered;
    public tk2dSprite sprite;

    public bool HasPower()
    {
        return isPowered && isActiveAndEnabled;
    }

    public void SetPower(bool val)
    {
        isPowered = val;
    }

    private void Update() {

        var col = isPowered ? Color.yellow : Color.black;
        // Resplitting only on a color change avoids rebuilding the mesh every frame.
        if( sprite.color != col) {
            sprite.color = col;
            sprite.GetComponent<SplittableMesh>().DynamicResplit();
        }
    }
}
