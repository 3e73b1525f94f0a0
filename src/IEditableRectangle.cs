/*
 * Contract for objects that expose a readable and writable Unity Rect.
 */
using UnityEngine;

public interface IEditableRectangle
{
    Rect rect { get; set; }
}
