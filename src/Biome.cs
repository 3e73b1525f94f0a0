/// <summary>
/// Eight environment themes, numbered implicitly from 0 (Forest) to 7 (Industrial).
/// </summary>
public enum Biome
{
    Forest,
    Lava,
    Moon,
    Tech,
    Desert,
    Snow,
    Aqua,
    Industrial
}
