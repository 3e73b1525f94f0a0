/*
 * Bounces each character of a text mesh in a staggered wave. Every frame each character gets a
 * vertical offset from GetValue, phase-shifted by its index and scaled by offsetAmount plus
 * offsetAmountExtra. Setting stopDoinIt makes the component disable itself once the shared phase
 * passes 0.75.
 */
using UnityEngine;

public class SwipeTextAnimation : MonoBehaviour 
{
	public SineWaveSettings sinewave;
	public tk2dTextMesh text;
	public SplittableMesh splittableMesh;
    public AnimationCurve outCurve;
    public AnimationCurve inCurve;

    public bool stopDoinIt = false;


    public float offsetInput = 0f;
    float startTime = 0f;


    public float minInput;

    float lastVal = 0f;

    public float offsetAmountExtra = 0f;
    public float offetPerChar = 0.5f;
    public float animSpeedScaler = 1f;
    public float offsetAmount = 1f;
	// Use this for initialization
    void Awake()
    {
    }

    /// <summary>
    /// Restarts the cycle at phase zero and applies the offsets this frame, without waiting for the
    /// next Update.
    /// </summary>
    public void ForceUpdate()
    {
        startTime = Time.time;
        Update();
    }


    void OnEnable()
    {
        startTime = Time.time;
    }

	// Update is called once per frame
	void Update() 
	{
        float time = (Time.time - startTime);
        float input = time * animSpeedScaler % 1f;

        // The shared phase is time × speed wrapped into [0,1). Characters have their own phases,
        // so they may not all be at rest when this stops.
        if((input > 0.75f && stopDoinIt))
        {
            enabled = false;
            return;
        }

        lastVal = input;


        for(int i = 0; i < text.text.Length; i++)
        {
            // E.g. speed 1 and offetPerChar 0.5 at time 0 give character 3 an input of 1.5, phase
            // 0.5, so it starts the in curve.
            float charInput = (time * animSpeedScaler + offetPerChar * i) + offsetInput;
            charInput = Mathf.Max(charInput, minInput);

            text.SetOffsetForCharacter(i, new Vector2(0, GetValue(charInput) * (offsetAmount + offsetAmountExtra)));
        }
	}


    /// <summary>
    /// Phases from 0.25 to 0.5 map onto outCurve, and phases from 0.5 to 0.75 map onto inCurve
    /// minus 1; every other phase rests at 0. E.g. 0.375 evaluates outCurve at 0.5. A negative
    /// input keeps its sign under %, so it returns 0.
    /// </summary>
    public float GetValue(float input)
    {
        input = input % 1f;

        if (input > 0.25f && input < 0.5f)
        {
            return outCurve.Evaluate(Mathf.Lerp(0,1f, (input-0.25f) / .25f));
        }
        else if (input >= 0.5f && input < 0.75f)
        {
            return -1f + inCurve.Evaluate(Mathf.Lerp(0,1f, (input-0.5f) / .25f));
        }
        else
        {
            return 0f;
        }
    }
}
