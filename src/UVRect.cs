/*
 * Describes a rectangle by its corner (x, y) plus width and height, defaulting to a 1 by 1 size,
 * and works out the max edges and the four corners from those four fields on every read.
 */
using UnityEngine;
using System;

[Serializable]
public class UVRect
{
    public float x;
    public float y;
    public float width = 1f;
    public float height = 1f;

    public UVRect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    // helper getters
    public float xMax { get { return x + width; } }
    public float yMax { get { return y + height; } }
    /// <summary>
    /// Top means y + height, so y grows upward for these corner names.
    /// </summary>
    public Vector2 topLeft { get { return new Vector2(x, y + height); } }
    public Vector2 topRight { get { return new Vector2(x + width, y + height); } }
    public Vector2 bottomLeft { get { return new Vector2(x, y); } }
    public Vector2 bottomRight { get { return new Vector2(x + width, y); } }
}
