/*
 * Tracks up to two touches and drives a single active InputState from them. Each Update refreshes
 * both TouchData objects from TouchUtil, in screen space and as world points through
 * GetWorldPoint. When no state is active it asks DetectState for one, then runs whichever state is
 * active. Subclasses override DetectState and install states with SetState. States copy the
 * system's TouchData references when they are constructed, so they must be built after Start has
 * created those objects. Turning InputEnabled off while a state runs aborts that state, hides both
 * touch visuals and clears the state.
 */
using UnityEngine;

public class BaseInputSystem : MonoBehaviour {

    /// <summary>
    /// Start replaces these with new objects, touchOne at index 0 and touchTwo at index 1, so any
    /// value set here before Start is overwritten.
    /// </summary>
    public TouchData touchOne;
    public TouchData touchTwo;
    public Camera worldCamera;
    public TouchVisuals touchOneVisuals;
    public TouchVisuals touchTwoVisuals;
    public bool anchorTouchesToZeroPlane = true;
    public bool inputEnabled = true;

    protected InputState currentState;
    /// <summary>
    /// Number of Update calls to ignore. Start sets it to 2, so no touch is read until the third
    /// Update after Start.
    /// </summary>
    private int skipFrames = 0;
    [System.NonSerialized()]
    public bool preventClick;

    public InputState CurrentState { 
        get {
            return currentState;
        }
    }

    public bool IsActive {
        get { return currentState != null; }
    }

    public virtual void Start()
    {
        touchOne = InitTouch( touchOneVisuals, 0 );
        touchTwo = InitTouch( touchTwoVisuals, 1 );
        // Each touch links to its partner so a state holding one can reach the other.
        touchOne.otherTouch = touchTwo;
        touchTwo.otherTouch = touchOne;

        skipFrames = 2;
    }

    private TouchData InitTouch(TouchVisuals visuals, int index)
    {
        // Visuals start hidden; a state shows them later through TouchData.Activate.
        if(visuals != null)
            visuals.gameObject.SetActive(false);

        TouchData data = new TouchData(index, visuals, this);
        
        return data;
    }

    public bool InputEnabled {
        get {
            return inputEnabled;
        }
        set {
            // We went from enabled to disabled.
            // Abort our current state if one exists.
            bool wasEnabled = this.inputEnabled;
            inputEnabled = value;
            // Cleanup runs only on a true-to-false change while a state is active. Repeating
            // false, or enabling, just stores the flag.
            if (!inputEnabled && wasEnabled && this.currentState != null) 
            {
                this.currentState.Abort();
                
                // If we're inside of a state, the states to OnExit methods will hide this.
                // However, since we're going to pull the rug out from under the states (by disabling the input system
                // while the states are in the middle of executing), the touches never get deactivated properly.
                // So explicitly deactivate them instead.
                this.touchOne.Deactivate();
                this.touchTwo.Deactivate();

                // With the state cleared, the first Update after input is enabled again goes
                // through DetectState.
                this.SetState(null);
            }
        }
    }

    public virtual void Update()
    {    
        // hack to activate next touch.
        // don't know why a touch will show up on the first couple frames for no reason.
        if(skipFrames > 0){
            skipFrames--;
            return;
        }
        
        // Skipped and disabled frames leave every TouchData field as it was on the last processed
        // frame.
        if(!inputEnabled)
            return;

        // Touches are refreshed before DetectState and the state's Update so both see this frame's
        // positions.
        UpdateTouch( touchOne );
        UpdateTouch( touchTwo );

        if(currentState == null){
            DetectState();
        }

        // This is a separate check rather than an else, so a state chosen by DetectState gets its
        // first Update in the same frame.
        if(currentState != null){
            currentState.Update ();
        }
    }

    public virtual void LateUpdate()
    {
		preventClick = false;
    }

    protected virtual void DetectState()
    {
    }

    private void UpdateTouch(TouchData data)
    {
        // The press block seeds current positions and zeroes holdTime first. The touching block
        // below then adds this frame's deltaTime if TouchUtil also reports touching on the press
        // frame.
        if(TouchUtil.TouchDown( data.index ))
        {
            data.downPosition = data.currentPosition = data.ScreenPosition;
            data.downWorldPosition = data.currentWorldPosition = data.WorldPosition;
            data.downTime = Time.time;
            data.holdTime = 0;
        }

        if(TouchUtil.IsTouching( data.index ))
        {
            data.holdTime += Time.deltaTime;
            data.currentPosition = data.ScreenPosition;
            data.currentWorldPosition = data.WorldPosition;
        }

        if(TouchUtil.TouchUp( data.index ))
        {
            // Release data is sampled on the release frame only; current positions keep their last
            // held values.
            data.releaseTime = Time.time;
            data.releasePosition = data.ScreenPosition;
            data.releaseWorldPosition = data.WorldPosition;
        }
    }

    public void SetState(InputState state)
    {
        // Neither state's OnEnter, OnExit or Abort is called here; callers handle transitions
        // themselves.
        currentState = state;
    }

    public Vector3 GetWorldPoint(Vector3 screenPos)
    {
		if(anchorTouchesToZeroPlane)
		{
        	// Depth is the camera's distance to z = 0. For a camera at z = -10 looking along +z,
        	// depth 10 maps the touch onto the z = 0 plane.
        	screenPos.z = -worldCamera.transform.position.z;
		}
		else
		{
			// Otherwise points land a fixed 15 units in front of the camera.
			screenPos.z = 15;
		}
        return worldCamera.ScreenToWorldPoint( screenPos );
    }

    /// <summary>
    /// Base for input states; every hook is an empty virtual for subclasses to fill.
    /// </summary>
    public class InputState
    {
        public BaseInputSystem system;

        // these are types so they can be swapped easily within the system.
        public TouchData touchOne;
        public TouchData touchTwo;

        public InputState(BaseInputSystem system)
        {
            this.system = system;
            // These are copies of the references at construction time; later reassignment of the
            // system's fields is not seen here.
            this.touchOne = system.touchOne;
            this.touchTwo = system.touchTwo;
        }

        public virtual void Activate()
        {

        }
        
        public virtual void Update()
        {

        }

        public virtual void LateUpdate()
        {
        }

        public virtual void OnEnter()
        {

        }

        public virtual void OnExit()
        {

        }

        public virtual void Abort() {
            
        }
    }
    public class TouchData
    {
        public float holdTime;
        public Vector2 downPosition;
        public Vector3 downWorldPosition;
        public int index;
        public Vector2 releasePosition;
        public Vector3 releaseWorldPosition;
        public Vector2 currentPosition;
        public Vector3 currentWorldPosition;
        
        public TouchVisuals visuals;
        public TouchData otherTouch;
        public BaseInputSystem system;

        /// <summary>
        /// A value of -1 means no press or release has been recorded yet.
        /// </summary>
        public float downTime = -1;
        public float releaseTime = -1;
        
        public TouchData(int index, TouchVisuals visuals, BaseInputSystem system)
        {
            this.index = index;
            this.visuals = visuals;
            this.system = system;
        }

        public void Activate(Vector3 worldPosition, bool tween=true)
        {
            if(visuals != null){
                visuals.Activate( worldPosition, tween );
            }
        }

        /// <summary>
        /// Uses currentWorldPosition from the last Update, while UpdateVisuals reads the live
        /// WorldPosition.
        /// </summary>
        public void Activate()
        {
            if(visuals != null)
                visuals.Activate( currentWorldPosition, true );
        }

        public void UpdateVisuals()
        {
            if(visuals != null)
                visuals.UpdatePosition( WorldPosition );
        }

        public void Deactivate()
        {
            if(visuals != null)
                visuals.Deactivate();
        }


        public bool IsTouching     { get { return TouchUtil.IsTouching( index ); }}
        /// <summary>
        /// Only Pressed honours preventClick; IsTouching and Released ignore it.
        /// </summary>
        public bool Pressed        { get { return TouchUtil.TouchDown( index ) && !system.preventClick; }}
        public bool Released       { get { return TouchUtil.TouchUp( index );   }}
        public float DistanceFromWorldPress {
            get {
                // The Vector3 arguments convert implicitly to Vector2, so z is dropped and this is
                // the distance in the XY plane.
                return Vector2.Distance( currentWorldPosition, downWorldPosition );
            }
        }

        public Vector3 ScreenPosition {
            get {
                return TouchUtil.TouchPosition( index );
            }
        }
        
        public Vector3 WorldPosition {
            get {
                // Recomputed through GetWorldPoint on every access, so it follows the current
                // camera and anchor setting.
                return this.system.GetWorldPoint( TouchUtil.TouchPosition( index ) );
            }
        }
    }
}
