using UnityEngine;

[System.Serializable]
[RequireComponent (typeof(Camera))]
[AddComponentMenu ("Rendering/Fog Layer")]
public class FogLayer : MonoBehaviour
{
  /// <summary>
  /// Set just before rendering and read just after.
  /// </summary>
  bool revertFogState;

  public void OnPreRender ()
  {
    // remember the fog state and turn the fog off while this component is enabled
    revertFogState = RenderSettings.fog;
    // When disabled, this forces fog on rather than leaving the previous setting unchanged.
    RenderSettings.fog = !enabled;
  }

  public void OnPostRender ()
  {
    // restore the fog state
    RenderSettings.fog = revertFogState;
  }
}
