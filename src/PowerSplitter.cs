/*
 * Combines power from input objects and sends one on/off result to every output receiver. Init
 * looks up the source and receiver components once. UpdateStatus counts the powered inputs,
 * decides the result and pushes it to all outputs. It runs again whenever this splitter's SetPower
 * is called.
 */
using UnityEngine;

public class PowerSplitter : MonoBehaviour, IPowerReceiver, IPowerSource {
    
    public GameObject[] inputs;
    public GameObject[] outputs;

    IPowerSource[] inputSources;
    IPowerReceiver[] outputReceivers;

    public bool hasPower;

	[Tooltip("If true, all inputs MUST have power before any of the outputs get power.")]
	public bool requireAllInputs = true;

    void Awake() {
        Init();
        UpdateStatus();
    }

    void Init() {
        
        inputSources = new IPowerSource[ inputs.Length];
        outputReceivers = new IPowerReceiver[ outputs.Length];

        for( int i = 0; i < inputs.Length; i ++ ) {
            var obj = inputs[i];
            var psource = obj.GetComponent < IPowerSource > ();
            inputSources[i] = psource;
            if( psource == null ) {
                Debug .LogError( "No PowerSource on object.", obj );
            }
        }

        for( int i = 0; i < outputs.Length; i ++) {
            var obj = outputs[i];
            var pr = obj.GetComponent<IPowerReceiver>();
            outputReceivers[i] = pr;

            if( pr == null ) {
                Debug.LogError( "No PowerReceiver on object.", obj );
            }
        }

        UpdateStatus();
    }

    public void UpdateStatus()
    {
        hasPower = false;

        int countInputsWithPower = 0;
        for( int i = 0; i < inputSources.Length; i ++ ) {

            if (inputSources[i].HasPower()) {
                countInputsWithPower++;
            }
        }

        // All inputs powered always counts, and with requireAllInputs off one is enough; no inputs
        // gives no power. With 3 inputs and 2 powered, the result is on only when requireAllInputs
        // is false.
        hasPower = ((countInputsWithPower == inputSources.Length && countInputsWithPower > 0) || (!requireAllInputs && countInputsWithPower > 0));

        for( int i = 0;i < outputReceivers.Length;i ++ ) {
            outputReceivers[i].SetPower( hasPower );
        }
    }

    public void SetPower(bool val)
    {
		// The passed value is ignored; the inputs are polled again instead.
		UpdateStatus();
    }

    public bool HasPower()
    {
        return hasPower;
    }
}
