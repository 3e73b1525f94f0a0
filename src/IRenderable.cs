/// Something drawn with a fading alpha: tk2d sprites and text meshes.
public interface IRenderable
{
	float Alpha { get; set; }
}
