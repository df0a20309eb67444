/// <summary>
/// Sets the material's _Color from the colour curves at each lifetime progress step reported by the
/// base class.
/// </summary>
public class MaterialUpdateColorOverLifeTime : MaterialUpdateOverLifetime {

	public ColorCurves colorOverLifeTime;

	protected override void OnLifeTimeProgressChange(float progress)
	{
		targetMaterial.SetColor("_Color", colorOverLifeTime.GetColor(progress));
	}
}
