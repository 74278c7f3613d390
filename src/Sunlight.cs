/*
 * Copies the attached light into global shader vectors and registers itself as The.sunlight. Those
 * values change only when Refresh runs, so code that alters the light must call Refresh
 * afterwards.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
[ExecuteInEditMode]
public class Sunlight : MonoBehaviour
{
	internal Light lightComp;

	void Awake()
	{
		The.sunlight = this;
		GetLightComponent();
		Refresh();
	}

	public void Refresh()
	{
		if(!lightComp) { GetLightComponent(); }

		if(!lightComp) { return; }
		
		Color color = lightComp.color;
		// Rotating Vector3.back by the light's rotation gives the direction that points back
		// toward the light.
		Vector3 forwardNormal = transform.rotation * Vector3.back;

		Shader.SetGlobalVector("_SunlightColor", new Vector4(color.r, color.g, color.b, 0) * lightComp.intensity);
		Shader.SetGlobalVector("_SunlightDirection", new Vector4(forwardNormal.x, forwardNormal.y, forwardNormal.z, 0));
	}

	private void GetLightComponent()
	{
		if(lightComp) { return; }

		lightComp = GetComponent<Light>();
	}
}
