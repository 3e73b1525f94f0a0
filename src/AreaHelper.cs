/*
 * Component that holds a BaseArea reference; every BaseArea object requires one.
 */
using UnityEngine;

public class AreaHelper : MonoBehaviour
{
    public BaseArea area;
}
