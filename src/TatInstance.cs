/*
 * Ties one played sound object to the child controllers that voice it, and recomputes their volume
 * and pitch from control parameters. Changing either input parameter, or a global parameter change
 * reaching a subscribed instance, calls CheckParameters. For subscribers with children,
 * CheckParameters walks the sound object tree recursively through FindParameters, multiplying
 * control values into each matching child. MergeInstance moves children between instances with the
 * same sound. Stop reclaims the children and, once none remain, falls through to Reset. Reset
 * clears the instance and hands it to TatPoolHostController.
 */
using System.Collections.Generic;
using UnityEngine;

public class TatInstance
{
    public TatSoundObject sound;
    public bool triggeredByClip;
    public float timeStamp;
    public bool destroyOnScenechange = true;
    [System.NonSerialized]
    public UnityEngine.SceneManagement.Scene parentScene;

    /// <summary>
    /// Both parameters start at TatUtil.INVALID, and Reset restores that value by writing these
    /// fields directly, so a reset triggers no refresh.
    /// </summary>
    private float _inputParameter01 = TatUtil.INVALID;
    private float _inputParameter02 = TatUtil.INVALID;

    public List<TatChildController> instanceChildren;

    public bool hasUpdate;
    public bool rtpcSubscriber;
    public float InputParameter01
    {
        get { return _inputParameter01; }
        set 
        {
            // Only a changed value refreshes the children, so setting the same value again costs
            // nothing.
            if (_inputParameter01 != value)
            {
                _inputParameter01 = value;
                CheckParameters();
            }
        }
    }
    public float InputParameter02
    {
        get { return _inputParameter02; }
        set
        {
            if (_inputParameter02 != value)
            {
                _inputParameter02 = value;
                CheckParameters();
            }
        }
    }

    /// <summary>
    /// The back-pointer set here is what UpdateChildren and Stop compare against to tell which
    /// children still belong to this instance.
    /// </summary>
    public void AddChild(TatChildController controller)
    {
        instanceChildren.Add(controller);
        controller.Instance = this;
    }

    public void CheckParameters(bool forceUpdate = false)
    {
        // forceUpdate skips the subscriber check. Without it, only an rtpc subscriber that still
        // has children recalculates.
        if (forceUpdate)
        {
            UpdateChildren();
            return;
        }
        if (rtpcSubscriber)
        {
            if (instanceChildren.Count > 0)
                UpdateChildren();
        }
    }


    /// <summary>
    /// First pushes fresh volume and pitch from the root with neutral factors 1 and 1. Then it
    /// updates claimed children owned by this instance and drops unclaimed ones.
    /// </summary>
    void UpdateChildren()
    {
        //Go through calculation logic
        FindParameters(sound, 1f, 1f);

        // refresh active children
        for (int i = 0; i < instanceChildren.Count; i++)
        {
            if (instanceChildren[i].Instance == this)
            {
                if (instanceChildren[i]._claimed)
                    instanceChildren[i].InstanceUpdate();
                else
                {
                    instanceChildren.Remove(instanceChildren[i]);
                    // Removing shifts the list left, so stepping back keeps the next child from
                    // being skipped.
                    i--;
                }
            }
            else
            {
                // Children that point to another instance stay in the list; they only raise a
                // warning, and only in debug mode.
                if (TatManager.Instance.config.debugMode)
                    Debug.LogWarning("TAT - Instance of "+ sound.name + " has parent issues!");
            }
        }
    }

    /// <summary>
    /// Recursive pass over the sound tree. Leaf types multiply in raw control values and write the
    /// results to matching children. Containers pass each control value through that item's curve,
    /// then scale each container item by its volumeCurve before recursing into the item's sound.
    /// Example: a container volume control whose curve gives 0.8, and an item curve giving 0.5,
    /// hand that item's sound a volume of 1 × 0.8 × 0.5 = 0.4.
    /// </summary>
    void FindParameters(TatSoundObject target, float volume, float pitch)
    {
        if (target is TatSound || target is TatClip || target is TatAmbience)
        {
            for (int i = 0; i < instanceChildren.Count; i++)
            {
                if (instanceChildren[i]._parentSound == target)
                {
                    // Each child starts from the values handed in, so the controls apply once per
                    // child. Once volume or pitch reaches zero, no more controls are evaluated on
                    // this branch, but the zero is still written to the children.
                    float childVolume = volume;
                    float childPitch = pitch;
                    if ((childVolume != 0f) && (childPitch != 0f) && (target.rtpcProp != null))
                    {
                        //Set controls - so they apply everywhere
                        for (int k = 0; k < target.rtpcProp.rtpcItems.Count; k++)
                        {
                            // Items marked onTriggerOnly are skipped while hasUpdate is true, so
                            // they only take effect when it is false.
                            if(target.rtpcProp.rtpcItems[k].onTriggerOnly && hasUpdate == true)
                            {
                                continue;
                            }
                            if (target.rtpcProp.rtpcItems[k].rtpcEnable)
                            {
                                switch (target.rtpcProp.rtpcItems[k].parametertTarget)
                                {
                                    // At leaf level the control value multiplies in directly; no
                                    // curve is applied here, unlike the container branch.
                                    case TatManager.RtpcTargets.volume:
                                        //Apply volume console control
                                        childVolume *= GetControlValue(target.rtpcProp.rtpcItems[k]);
                                        break;
                                    case TatManager.RtpcTargets.pitch:
                                        //Apply pitch console control
                                        childPitch *= GetControlValue(target.rtpcProp.rtpcItems[k]);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    instanceChildren[i].instanceVolume = childVolume;
                    instanceChildren[i].instancePitch = childPitch;
                    instanceChildren[i].InstanceUpdate();
                }
            }
        }
        else if(target is TatSoundContainer)
        {
            float subvol = volume;
            float subpitch = pitch;

            bool containerControl = false;
            int controlIndex = TatUtil.INVALID;
            // A zero volume or pitch, or a missing rtpcProp, leaves the factors unchanged and
            // evaluates no controls on this container.
            if ((subvol != 0f) && (subpitch != 0f) && (target.rtpcProp != null))
            {
                for (int i = 0; i < target.rtpcProp.rtpcItems.Count; i++)
                {
                    if (target.rtpcProp.rtpcItems[i].onTriggerOnly && hasUpdate == true)
                    {
                        continue;
                    }
                    if (target.rtpcProp.rtpcItems[i].rtpcEnable)
                    {
                        // If several enabled items are flagged containerControl, the last one
                        // wins, because controlIndex is overwritten each time.
                        if (target.rtpcProp.rtpcItems[i].containerControl)
                        {
                            containerControl = true;
                            controlIndex = i;
                        }
                        switch (target.rtpcProp.rtpcItems[i].parametertTarget)
                        {
                            case TatManager.RtpcTargets.volume:
                                subvol *= target.rtpcProp.rtpcItems[i].curve.Evaluate(GetControlValue(target.rtpcProp.rtpcItems[i]));
                                break;
                            case TatManager.RtpcTargets.pitch:
                                subpitch *= target.rtpcProp.rtpcItems[i].curve.Evaluate(GetControlValue(target.rtpcProp.rtpcItems[i]));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            TatSoundContainer soundContainer = target as TatSoundContainer;
            for (int i = 0; i < soundContainer.containerItems.Count; i++)
            {
                // Each container item starts from the container's own factors, so one item's curve
                // does not compound into the next.
                float tempVol = subvol;
                float tempPitch = subpitch;
                if(containerControl)
                {
                    // The flagged control drives every item's volumeCurve. Without one, the curve
                    // reads the unclamped InputParameter01 instead. Pitch passes through to each
                    // item unchanged.
                    float param = GetControlValue(soundContainer.rtpcProp.rtpcItems[controlIndex]);
                    tempVol *= soundContainer.containerItems[i].volumeCurve.Evaluate(param);
                }
                else
                {
                    tempVol *= soundContainer.containerItems[i].volumeCurve.Evaluate(InputParameter01);
                }
                FindParameters(soundContainer.containerItems[i].sound, tempVol, tempPitch);
            }
        }
    }

    /// <summary>
    /// A global parameter reads as 0 when its name is absent. Instance parameters are clamped into
    /// 0..1. Any other input gives 1, which leaves volume or pitch unchanged when multiplied.
    /// </summary>
    float GetControlValue(TatRtpcItem item)
    {
        float output;
        switch (item.inputParameter)
        {
            case TatManager.gameParameters.rtpc:
                output = TatRtpcDict.GetValue(item.rtpcName);
                break;
            case TatManager.gameParameters.instanceParameter01:
                output = Mathf.Clamp01(InputParameter01);
                break;
            case TatManager.gameParameters.instanceParameter02:
                output = Mathf.Clamp01(InputParameter02);
                break;
            default:
                output = 1f;
                break;
        }
        return output;
    }

    /// <summary>
    /// Adjusts object instance children to new parent
    /// </summary>
    /// <param name="parent"></param>
    public void SetParent(Transform parent)
    {
        for (int i = 0; i < instanceChildren.Count; i++)
        {
            if (instanceChildren[i] != null)
                instanceChildren[i].SetParent(parent);
            else
            {
                // Null children are pruned in place, with the index stepped back so none is
                // skipped.
                instanceChildren.RemoveAt(i);
                i--;
            }
        }
    }

    public void SetPosition(Vector3 position)
    {
        for (int i = 0; i < instanceChildren.Count; i++)
        {
            if (instanceChildren[i] != null)
                instanceChildren[i].SetPosition(position);
            else
            {
                instanceChildren.RemoveAt(i);
                i--;
            }
        }
    }

    public void MergeInstance(TatInstance target)
    {
        // Merging an instance into itself would hand it to the pool, so that case returns first.
        if (target == this)
            return;

        // Only with the same sound are children moved over. The subscriber and
        // keep-on-scene-change flags combine so that either instance's setting survives. The
        // target goes back to the pool either way.
        if (sound == target.sound)
        {
            //Add all the instance children to this one
            for (int i =0; i < target.instanceChildren.Count; i++)
            {
                AddChild(target.instanceChildren[i]);
            }
            if (target.rtpcSubscriber)
                rtpcSubscriber = true;
            if (!target.destroyOnScenechange)
                destroyOnScenechange = false;
        }

        TatPoolHostController.Instance.PutInstance(target);
    }

    public void Stop(float fadeOutTime = TatUtil.INVALID, bool force = false)
    {
        // Walks backwards so that removing entries does not shift the ones still to be visited.
        // Children owned by this instance, by none, or any child when forced, are reclaimed;
        // children owned elsewhere are only dropped from the list.
        for (int i = (instanceChildren.Count - 1); i >= 0; i--)
        {
            if(instanceChildren[i].Instance == this || instanceChildren[i].Instance == null || force)
                instanceChildren[i].ReclaimChild(fadeOutTime, force);
            else
            {
                instanceChildren.RemoveAt(i);
            }
        }
        if (instanceChildren.Count > 0)
        {
            if (TatManager.Instance.config.debugMode)
                Debug.LogError("TAT - Instance didn't clear out children!");
        }
        else
        { 
            // An instance already listed as available in the pool is not reset a second time.
            if (TatPoolHostController.Instance.availableInstances.Contains(this))
                return;
            if (TatManager.Instance.config.debugMode)
                Debug.LogError("TAT - Instance had to reset itself!");
            Reset();
        }
    }

    /// <summary>
    /// Resets the sound's shared objectState, kills tweens targeting this instance, and reuses the
    /// child list, creating one with capacity 4 if absent. It then hands the instance to the pool.
    /// hasUpdate, rtpcSubscriber and destroyOnScenechange are not touched here.
    /// </summary>
    public void Reset()
    {
        if (sound != null && sound.objectState != null)
            sound.objectState.Reset();
        Go.killAllTweensWithTarget(this);
        sound = null;
        triggeredByClip = false;
        parentScene = TatManager.Instance._state.StartScene;
        _inputParameter01 = TatUtil.INVALID;
        _inputParameter02 = TatUtil.INVALID;
        timeStamp = 0f;
        if (instanceChildren != null)
            instanceChildren.Clear();
        else
            instanceChildren = new List<TatChildController>(4);
        TatPoolHostController.Instance.PutInstance(this);
    }
}
