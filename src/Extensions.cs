/*
 * Stateless extension helpers used across the game: ordinal string comparison, renderer flags,
 * camera and vector angle math, hex colour parsing, transform position setters, Roman numerals,
 * and wrappers that build a GoTweenConfig and start it with Go.to on transforms, tk2d renderables
 * and Spine skeletons. No state is shared, and each call works only on its arguments. Vector2 and
 * Vector3 helpers take their argument by value and return a changed copy. Transform setters read a
 * position, change one component and write the whole vector back. The sprite fade helpers collect
 * every tk2d text mesh and sprite under a GameObject and kill earlier tweens on each one before
 * starting a new fade.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Spine.Unity;
using tk2dRuntime;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public static class Extensions
{
  /// <summary>
  /// Lengths are compared first, so strings of different length return false without scanning
  /// characters; equal-length strings then get an ordinal, culture-free comparison. Both strings
  /// have their Length read, so a null on either side throws.
  /// </summary>
  public static bool EqualsFast(this string str, string otherString)
  {
    return str.Length == otherString.Length && str.Equals(otherString, StringComparison.Ordinal);
  }

  /// <summary>
  /// Only a MeshRenderer on this object itself is handled; children and other renderer types are
  /// left as they are, and an object without one is skipped.
  /// </summary>
  public static void OptimizeRenderer(this GameObject go)
  {
    MeshRenderer component = go.GetComponent<MeshRenderer>();
    if (component == null)
      return;
    component.OptimizeRenderer();
  }

  /// <summary>
  /// Turns off light probes, reflection probes, motion vectors, and shadow casting and receiving,
  /// so the renderer draws without those per-object lighting features.
  /// </summary>
  public static void OptimizeRenderer(this Renderer r)
  {
    r.lightProbeUsage = LightProbeUsage.Off;
    r.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
    r.reflectionProbeUsage = ReflectionProbeUsage.Off;
    r.shadowCastingMode = ShadowCastingMode.Off;
    r.receiveShadows = false;
  }

  /// <summary>
  /// Viewport coordinates run from 0 to 1 across the camera view, and the bounds are strict, so a
  /// point exactly on an edge counts as offscreen.
  /// </summary>
  public static bool IsPointOnscreen(this Camera cam, Vector3 worldPos)
  {
    Vector3 viewportPoint = cam.WorldToViewportPoint(worldPos);
    return viewportPoint.x > 0f && viewportPoint.x < 1f && viewportPoint.y > 0f && viewportPoint.y < 1f;
  }

  /// <summary>
  /// Recurses through every descendant, setting each parent before its children.
  /// </summary>
  public static void SetLayerRecursively(this GameObject obj, int layer)
  {
    obj.layer = layer;
    foreach (Transform transform in obj.transform)
      transform.gameObject.SetLayerRecursively(layer);
  }

  /// <summary>
  /// The viewport z from the source camera is the point's depth in world units, and the destination
  /// camera reuses it as the distance in front of itself, so the result sits at the same screen
  /// spot and the same depth.
  /// </summary>
  public static Vector3 WorldToWorld(
    this Camera cam,
    Camera destinationCamera,
    Vector3 position)
  {
    return destinationCamera.ViewportToWorldPoint(cam.WorldToViewportPoint(position));
  }

  /// <summary>
  /// Returns radians in the range -pi to pi, measured counterclockwise from +x to the direction
  /// from this point to toVector; for example, (0,0) to (0,1) gives about 1.571.
  /// </summary>
  public static float AngleTo(this Vector2 thisVec, Vector2 toVector)
  {
    Vector2 delta = toVector - thisVec;
    return Mathf.Atan2(delta.y, delta.x);
  }

  /// <summary>
  /// Turns the vector 90 degrees clockwise before normalizing, so (0,1) gives (1,0). A zero vector
  /// stays zero.
  /// </summary>
  public static Vector2 GetNormal(this Vector2 thisVec)
  {
    return new Vector2(thisVec.y, -thisVec.x).normalized;
  }

  public static float VectorToRad(this Vector2 thisVec)
  {
    return Mathf.Atan2(thisVec.y, thisVec.x);
  }

  public static float VectorToDeg(this Vector2 thisVec)
  {
    // (0,1) gives 90.
    return Mathf.Atan2(thisVec.y, thisVec.x) * Mathf.Rad2Deg;
  }

  /// <summary>
  /// The result always has length 1 and inverts VectorToRad for unit vectors, so pi/2 gives about
  /// (0,1).
  /// </summary>
  public static Vector2 RadToVector(this float thisFloat)
  {
    return new Vector2(Mathf.Cos(thisFloat), Mathf.Sin(thisFloat));
  }

  /// <summary>
  /// Works like RadToVector but takes degrees, so 180 gives about (-1,0).
  /// </summary>
  public static Vector2 DegToVector(this float thisFloat)
  {
    return new Vector2(Mathf.Cos(thisFloat * Mathf.Deg2Rad), Mathf.Sin(thisFloat * Mathf.Deg2Rad));
  }

  /// <summary>
  /// Builds a rotation about the z axis from the vector's angle in degrees plus degreesOffset, so
  /// (0,1) with an offset of -90 gives no rotation.
  /// </summary>
  public static Quaternion DirectionToQuaternion(this Vector2 thisVec, float degreesOffset = 0.0f)
  {
    return Quaternion.AngleAxis(Mathf.Atan2(thisVec.y, thisVec.x) * Mathf.Rad2Deg + degreesOffset, Vector3.forward);
  }

  /// <summary>
  /// Produces the same z-axis rotation as DirectionToQuaternion, but for the direction from this
  /// point to toVector and with no offset.
  /// </summary>
  public static Quaternion QuaternionTo(this Vector2 thisVec, Vector2 toVector)
  {
    Vector2 delta = toVector - thisVec;
    return Quaternion.AngleAxis(Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg, Vector3.forward);
  }

  /// <summary>
  /// Colours whose r, g and b are exactly equal, such as black, white or any grey, come back
  /// unchanged. Any other colour has each channel replaced by 1 minus itself, so (1, 0.2, 0)
  /// becomes (0, 0.8, 1). Alpha is never changed.
  /// </summary>
  public static Color InvertIfNotGreyscale(this Color color)
  {
    Color inverted = color;
    if (inverted.r == inverted.g && inverted.g == inverted.b)
      return color;
    inverted.r = 1f - inverted.r;
    inverted.g = 1f - inverted.g;
    inverted.b = 1f - inverted.b;
    return inverted;
  }

  /// <summary>
  /// Writes two uppercase hex digits per channel and drops alpha, so (255, 128, 0) gives FF8000.
  /// </summary>
  public static string ColorToHexRGB(this Color32 color)
  {
    return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
  }

  /// <summary>
  /// Expects at least eight hex digits with no leading '#', read two at a time as r, g, b and a.
  /// Characters past the eighth are ignored. A shorter string throws from Substring, and a non-hex
  /// pair throws from byte.Parse. The Color32 converts to a float Color, so FF000080 gives red at
  /// alpha about 0.5.
  /// </summary>
  public static Color HexRGBAToColor(this string hex)
  {
    byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
    byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
    byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
    byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
    return new Color32(r, g, b, a);
  }

  /// <summary>
  /// Reads only the first six hex digits and forces alpha to 255, so an RGBA string loses its alpha
  /// here.
  /// </summary>
  public static Color HexRGBToColor(this string hex)
  {
    byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
    byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
    byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
    return new Color32(r, g, b, byte.MaxValue);
  }

  /// <summary>
  /// Reparenting comes first so the local values copied next are relative to the same parent, which
  /// puts this transform at the other's world pose. The parent setter keeps the old world position,
  /// but the following lines overwrite it.
  /// </summary>
  public static void CopyFrom(this Transform xform, Transform otherXForm)
  {
    xform.parent = otherXForm.parent;
    xform.localPosition = otherXForm.localPosition;
    xform.localRotation = otherXForm.localRotation;
    xform.localScale = otherXForm.localScale;
  }

  /// <summary>
  /// Transform.position returns a copy, so the component is changed on a local and the whole vector
  /// is written back. The same holds for every Transform setter below, with localPosition in the
  /// Local versions.
  /// </summary>
  public static void SetWorldX(this Transform xform, float val)
  {
    Vector3 position = xform.position;
    position.x = val;
    xform.position = position;
  }

  public static void SetWorldY(this Transform xform, float val)
  {
    Vector3 position = xform.position;
    position.y = val;
    xform.position = position;
  }

  public static void SetWorldZ(this Transform xform, float val)
  {
    Vector3 position = xform.position;
    position.z = val;
    xform.position = position;
  }

  public static void SetWorldXY(this Transform xform, float x, float y)
  {
    Vector3 position = xform.position;
    position.x = x;
    position.y = y;
    xform.position = position;
  }

  public static void SetLocalX(this Transform xform, float val)
  {
    Vector3 localPosition = xform.localPosition;
    localPosition.x = val;
    xform.localPosition = localPosition;
  }

  public static void SetLocalY(this Transform xform, float val)
  {
    Vector3 localPosition = xform.localPosition;
    localPosition.y = val;
    xform.localPosition = localPosition;
  }

  public static void SetLocalZ(this Transform xform, float val)
  {
    Vector3 localPosition = xform.localPosition;
    localPosition.z = val;
    xform.localPosition = localPosition;
  }

  /// <summary>
  /// Vector3 is a struct passed by value, so these helpers change and return a copy; callers must
  /// assign the result, as in pos = pos.SetZ(0).
  /// </summary>
  public static Vector3 SetZ(this Vector3 vec, float val)
  {
    vec.z = val;
    return vec;
  }

  public static Vector3 SetX(this Vector3 vec, float val)
  {
    vec.x = val;
    return vec;
  }

  public static Vector3 SetY(this Vector3 vec, float val)
  {
    vec.y = val;
    return vec;
  }

  public static Vector3 AddZ(this Vector3 vec, float val)
  {
    vec.z += val;
    return vec;
  }

  public static Vector3 AddX(this Vector3 vec, float val)
  {
    vec.x += val;
    return vec;
  }

  public static Vector3 AddY(this Vector3 vec, float val)
  {
    vec.y += val;
    return vec;
  }

  /// <summary>
  /// Mathf.Round sends halves to the nearest even number, so 2.5 becomes 2 and 3.5 becomes 4.
  /// </summary>
  public static Vector3 Round(this Vector3 vec)
  {
    vec.x = Mathf.Round(vec.x);
    vec.y = Mathf.Round(vec.y);
    vec.z = Mathf.Round(vec.z);
    return vec;
  }

  public static Vector2 SetX(this Vector2 vec, float val)
  {
    vec.x = val;
    return vec;
  }

  public static Vector2 SetY(this Vector2 vec, float val)
  {
    vec.y = val;
    return vec;
  }

  public static Vector2 AddX(this Vector2 vec, float val)
  {
    vec.x += val;
    return vec;
  }

  public static Vector2 AddY(this Vector2 vec, float val)
  {
    vec.y += val;
    return vec;
  }

  /// <summary>
  /// Takes the largest listed value that fits from the front and recurses on the remainder. For
  /// example, 49 gives XL and then 9 gives IX, for XLIX; 14 gives X and then IV. Zero and negatives
  /// return an empty string.
  /// </summary>
  public static string ToRoman(this int number)
  {
    if (number < 1)
      return string.Empty;
    if (number >= 90)
      return "XC" + (number - 90).ToRoman();
    if (number >= 50)
      return "L" + (number - 50).ToRoman();
    if (number >= 40)
      return "XL" + (number - 40).ToRoman();
    if (number >= 10)
      return "X" + (number - 10).ToRoman();
    if (number >= 9)
      return "IX" + (number - 9).ToRoman();
    if (number >= 5)
      return "V" + (number - 5).ToRoman();
    if (number >= 4)
      return "IV" + (number - 4).ToRoman();
    if (number >= 1)
      return "I" + (number - 1).ToRoman();
    throw new ArgumentOutOfRangeException("number too large.");
  }

  /// <summary>
  /// Scales evenly on all three axes by delegating to TweenLocalScaleVec with the default Update
  /// timing.
  /// </summary>
  public static GoTween TweenLocalScale(
    this Transform transform,
    float scaleValue,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut)
  {
    return transform.TweenLocalScaleVec(new Vector3(scaleValue, scaleValue, scaleValue), duration, easeType);
  }

  /// <summary>
  /// Takes duration, delay and ease type from the TweenSettings, and leaves the update type at the
  /// config's default.
  /// </summary>
  public static GoTween TweenLocalScale(this Transform transform, float scaleValue, TweenSettings settings)
  {
    return Go.to(transform, settings.duration, new GoTweenConfig().scale(scaleValue).setDelay(settings.delay).setEaseType(settings.easeType));
  }

  /// <summary>
  /// Go.to starts the tween at once and returns it, so callers can keep the GoTween to stop or wait
  /// on it. The property is named by the string localScale, which must match the Transform
  /// property.
  /// </summary>
  public static GoTween TweenLocalScaleVec(
    this Transform transform,
    Vector3 scaleValue,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    GoUpdateType updateType = GoUpdateType.Update)
  {
    return Go.to(transform, duration, new GoTweenConfig().vector3Prop("localScale", scaleValue).setEaseType(easeType).setUpdateType(updateType));
  }

  /// <summary>
  /// The completion lambda checks onComplete for null when it runs, so the tween can always
  /// register a callback even when the caller passed none; every tween helper below follows the
  /// same pattern.
  /// </summary>
  public static GoTween TweenLocalPosition(
    this Transform transform,
    Vector3 newLocalPosition,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null)
  {
    return Go.to(transform, duration, new GoTweenConfig().localPosition(newLocalPosition).setEaseType(easeType).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  public static GoTween TweenLocalPosition(
    this Transform transform,
    Vector3 newLocalPosition,
    TweenSettings settings,
    Action onComplete = null)
  {
    return Go.to(transform, settings.duration, new GoTweenConfig().localPosition(newLocalPosition).setDelay(settings.delay).setEaseType(settings.easeType).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  /// <summary>
  /// Only the x component of localPosition is the tween target, named by string; updateTime picks
  /// the timing, as in the Y version and in the world-space X and Y versions.
  /// </summary>
  public static GoTween TweenLocalXPosition(
    this Transform transform,
    float newLocalXPosition,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null,
    GoUpdateType updateTime = GoUpdateType.Update)
  {
    return Go.to(transform, duration, new GoTweenConfig().vector3XProp("localPosition", newLocalXPosition).setEaseType(easeType).setUpdateType(updateTime).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  public static GoTween TweenLocalYPosition(
    this Transform transform,
    float newLocalYPosition,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null,
    GoUpdateType updateTime = GoUpdateType.Update)
  {
    return Go.to(transform, duration, new GoTweenConfig().vector3YProp("localPosition", newLocalYPosition).setEaseType(easeType).setUpdateType(updateTime).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  /// <summary>
  /// Unlike the X and Y versions, no update type is passed here, so this tween uses the config's
  /// default.
  /// </summary>
  public static GoTween TweenLocalZPosition(
    this Transform transform,
    float newLocalZPosition,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null)
  {
    return Go.to(transform, duration, new GoTweenConfig().vector3ZProp("localPosition", newLocalZPosition).setEaseType(easeType).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  /// <summary>
  /// Works on world position rather than localPosition, so the target is in world units whatever
  /// the parent's transform is.
  /// </summary>
  public static GoTween TweenXPosition(
    this Transform transform,
    float newXPosition,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null,
    GoUpdateType updateTime = GoUpdateType.Update)
  {
    return Go.to(transform, duration, new GoTweenConfig().vector3XProp("position", newXPosition).setEaseType(easeType).setUpdateType(updateTime).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  public static GoTween TweenYPosition(
    this Transform transform,
    float newYPosition,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null,
    GoUpdateType updateTime = GoUpdateType.Update)
  {
    return Go.to(transform, duration, new GoTweenConfig().vector3YProp("position", newYPosition).setEaseType(easeType).setUpdateType(updateTime).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  public static GoTween TweenZPosition(
    this Transform transform,
    float newZPosition,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null)
  {
    return Go.to(transform, duration, new GoTweenConfig().vector3ZProp("position", newZPosition).setEaseType(easeType).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  public static GoTween TweenPosition(
    this Transform transform,
    Vector3 newPosition,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null,
    GoUpdateType updateType = GoUpdateType.Update)
  {
    return Go.to(transform, duration, new GoTweenConfig().position(newPosition).setEaseType(easeType).setUpdateType(updateType).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  public static GoTween TweenPosition(
    this Transform transform,
    Vector3 newPosition,
    TweenSettings settings,
    Action onComplete = null)
  {
    return Go.to(transform, settings.duration, new GoTweenConfig().position(newPosition).setDelay(settings.delay).setEaseType(settings.easeType).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  /// <summary>
  /// localRotation is relative to the parent; TweenRotation below targets the world-space rotation
  /// instead.
  /// </summary>
  public static GoTween TweenLocalRotation(
    this Transform transform,
    Quaternion newRotation,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null)
  {
    return Go.to(transform, duration, new GoTweenConfig().localRotation(newRotation).setEaseType(easeType).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  public static GoTween TweenRotation(
    this Transform transform,
    Quaternion newRotation,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    Action onComplete = null)
  {
    return Go.to(transform, duration, new GoTweenConfig().rotation(newRotation).setEaseType(easeType).onComplete(x =>
    {
      if (onComplete == null)
        return;
      onComplete();
    }));
  }

  public static GoTween TweenX(
    this Vector3 vec,
    float newVal,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut)
  {
    return Go.to(vec, duration, new GoTweenConfig().floatProp("x", newVal).setEaseType(easeType));
  }

  public static GoTween TweenY(
    this Vector3 vec,
    float newVal,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut)
  {
    return Go.to(vec, duration, new GoTweenConfig().floatProp("y", newVal).setEaseType(easeType));
  }

  public static GoTween TweenZ(
    this Vector3 vec,
    float newVal,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut)
  {
    return Go.to(vec, duration, new GoTweenConfig().floatProp("z", newVal).setEaseType(easeType));
  }

  /// <summary>
  /// Tweens the property named Alpha on the renderable. The name is a string that must exist on the
  /// target's type, and the delay and updateType arguments are passed straight into the config.
  /// </summary>
  public static GoTween TweenAlpha(
    this IRenderable renderable,
    float newAlpha,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    float delay = 0.0f,
    GoUpdateType updateType = GoUpdateType.Update)
  {
    return Go.to(renderable, duration, new GoTweenConfig().floatProp("Alpha", newAlpha).setEaseType(easeType).setDelay(delay).setUpdateType(updateType));
  }

  /// <summary>
  /// Works like TweenAlpha but drives the property named Alpha2 instead.
  /// </summary>
  public static GoTween TweenAlpha2(
    this IRenderable renderable,
    float newAlpha,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    float delay = 0.0f,
    GoUpdateType updateType = GoUpdateType.Update)
  {
    return Go.to(renderable, duration, new GoTweenConfig().floatProp("Alpha2", newAlpha).setEaseType(easeType).setDelay(delay).setUpdateType(updateType));
  }

  public static GoTween TweenColor(
    this IRenderable renderable,
    Color newColor,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut)
  {
    return Go.to(renderable, duration, new GoTweenConfig().colorProp("color", newColor).setEaseType(easeType));
  }

  /// <summary>
  /// Drives the property named ColorAlpha, which is separate from the Alpha used by TweenAlpha.
  /// </summary>
  public static GoTween TweenColorAlpha(
    this IRenderable renderable,
    float newAlpha,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut)
  {
    return Go.to(renderable, duration, new GoTweenConfig().floatProp("ColorAlpha", newAlpha).setEaseType(easeType));
  }

  public static GoTween TweenScale(
    this IRenderable renderable,
    Vector3 newScale,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut)
  {
    return Go.to(renderable, duration, new GoTweenConfig().vector3Prop("scale", newScale).setEaseType(easeType));
  }

  /// <summary>
  /// Scales evenly on all three axes by delegating to the Vector3 overload.
  /// </summary>
  public static GoTween TweenScale(
    this IRenderable renderable,
    float newScale,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut)
  {
    return renderable.TweenScale(new Vector3(newScale, newScale, newScale), duration, easeType);
  }

  /// <summary>
  /// When shouldDeactivate is set, the object is switched off by the completion callback.
  /// FadeSprites runs that callback once for each sprite or text mesh found, so an object with no
  /// renderables under it fades nothing and is never deactivated.
  /// </summary>
  public static void FadeOutSprites(
    this GameObject gameObject,
    float duration = 1f,
    GoEaseType easeType = GoEaseType.ExpoOut,
    bool includeInactive = true,
    bool timeScaled = true,
    bool shouldDeactivate = true)
  {
    Action<GameObject> onComplete = null;
    if (shouldDeactivate)
      onComplete = x => OnDoneFadeOutDeactivate(gameObject);
    gameObject.FadeSprites(0.0f, duration, easeType, includeInactive, timeScaled, onComplete);
  }

  public static void OnDoneFadeOutDeactivate(GameObject obj) => obj.SetActive(false);

  /// <summary>
  /// Activation comes before the fade so the object's renderables are visible while they tween up
  /// to full alpha. No completion callback is passed.
  /// </summary>
  public static void FadeInSprites(
    this GameObject gameObject,
    float duration = 1f,
    GoEaseType easeType = GoEaseType.ExpoOut,
    bool includeInactive = true,
    bool timeScaled = true,
    bool activate = true)
  {
    if (activate)
      gameObject.SetActive(true);
    gameObject.FadeSprites(1f, duration, easeType, includeInactive, timeScaled);
  }

  /// <summary>
  /// Every tween on each renderable is killed first, so an older fade cannot keep driving Alpha
  /// against this one. A duration of zero or less sets Alpha at once and calls onComplete straight
  /// away for that renderable. Otherwise the update type is chosen by timeScaled, with
  /// TimeScaleIndependentUpdate used when it is false.
  /// </summary>
  public static void FadeSprites(
    this GameObject gameObject,
    float targetValue,
    float duration = 1f,
    GoEaseType easeType = GoEaseType.ExpoOut,
    bool includeInactive = true,
    bool timeScaled = true,
    Action<GameObject> onComplete = null)
  {
    foreach (IRenderable t in gameObject.GetRenderables(includeInactive))
    {
      Go.killAllTweensWithTarget(t);
      if (duration > 0f)
      {
        GoTweenConfig goTweenConfig = new GoTweenConfig().floatProp("Alpha", targetValue).setEaseType(easeType).setUpdateType(timeScaled ? GoUpdateType.Update : GoUpdateType.TimeScaleIndependentUpdate);
        if (onComplete != null)
          goTweenConfig.onComplete(x => onComplete(gameObject));
        Go.to(t, duration, goTweenConfig);
      }
      else
      {
        t.Alpha = targetValue;
        if (onComplete != null)
          onComplete(gameObject);
      }
    }
  }

  /// <summary>
  /// Collects text meshes first and then sprites, from this object and all its descendants. When
  /// includeInactive is true, those on inactive objects are included too.
  /// </summary>
  public static List<IRenderable> GetRenderables(
    this GameObject gameObject,
    bool includeInactive = true)
  {
    List<IRenderable> renderableList = new List<IRenderable>();
    renderableList.AddRange(gameObject.GetComponentsInChildren<tk2dTextMesh>(includeInactive));
    renderableList.AddRange(gameObject.GetComponentsInChildren<tk2dBaseSprite>(includeInactive));
    return renderableList;
  }

  /// <summary>
  /// Sets the flag on every descendant as well, parent before children, so each child ends with the
  /// same activeSelf value as the root.
  /// </summary>
  public static void SetActiveRecursive(this GameObject gameObject, bool value)
  {
    gameObject.SetActive(value);
    foreach (Transform transform in gameObject.transform)
      transform.gameObject.SetActiveRecursive(value);
  }

  /// <summary>
  /// Maps each anchor to a fraction of the sprite's size, with x running from left 0 to right 1 and
  /// y from bottom 0 to top 1. z is always 0, and any value not listed gives the zero vector, the
  /// same as LowerLeft.
  /// </summary>
  public static Vector3 GetNormalizedAnchor(this tk2dBaseSprite.Anchor _anchor)
  {
    switch (_anchor)
    {
      case tk2dBaseSprite.Anchor.LowerLeft:
        return new Vector3(0.0f, 0.0f, 0.0f);
      case tk2dBaseSprite.Anchor.LowerCenter:
        return new Vector3(0.5f, 0.0f, 0.0f);
      case tk2dBaseSprite.Anchor.LowerRight:
        return new Vector3(1f, 0.0f, 0.0f);
      case tk2dBaseSprite.Anchor.MiddleLeft:
        return new Vector3(0.0f, 0.5f, 0.0f);
      case tk2dBaseSprite.Anchor.MiddleCenter:
        return new Vector3(0.5f, 0.5f, 0.0f);
      case tk2dBaseSprite.Anchor.MiddleRight:
        return new Vector3(1f, 0.5f, 0.0f);
      case tk2dBaseSprite.Anchor.UpperLeft:
        return new Vector3(0.0f, 1f, 0.0f);
      case tk2dBaseSprite.Anchor.UpperCenter:
        return new Vector3(0.5f, 1f, 0.0f);
      case tk2dBaseSprite.Anchor.UpperRight:
        return new Vector3(1f, 1f, 0.0f);
      default:
        return new Vector3();
    }
  }

  /// <summary>
  /// Sets the animation on track 0 of the skeleton's state, replacing what that track was playing,
  /// and returns the new TrackEntry.
  /// </summary>
  public static Spine.TrackEntry PlayAnimation(
    this SkeletonAnimation skelAnim,
    string animName,
    bool loops = true,
    float timeScale = 1f)
  {
    return skelAnim.state.SetAnimation(0, animName, loops, timeScale);
  }

  /// <summary>
  /// Drives the same Alpha-named property as the IRenderable version, but on the Spine component.
  /// </summary>
  public static GoTween TweenAlpha(
    this SkeletonAnimation skelAnim,
    float newAlpha,
    float duration,
    GoEaseType easeType = GoEaseType.ExpoOut,
    float delay = 0.0f,
    GoUpdateType updateType = GoUpdateType.Update)
  {
    return Go.to(skelAnim, duration, new GoTweenConfig().floatProp("Alpha", newAlpha).setEaseType(easeType).setDelay(delay).setUpdateType(updateType));
  }

  /// <summary>
  /// Copies all four channels, including alpha, onto the skeleton's colour fields.
  /// </summary>
  public static void SetColor(this SkeletonAnimation skelAnim, Color color)
  {
    skelAnim.skeleton.r = color.r;
    skelAnim.skeleton.g = color.g;
    skelAnim.skeleton.b = color.b;
    skelAnim.skeleton.a = color.a;
  }
}
