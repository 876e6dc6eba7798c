using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FogLayer : MonoBehaviour
{
    public bool isFog = false;
    bool previousFog;

    /// <summary>
    /// Runs for each camera render, so fog follows this camera's own flag, in the editor as well;
    /// the fog it found is put back after the render.
    /// </summary>
    void OnPreRender()
    {
        previousFog = RenderSettings.fog;
        RenderSettings.fog = isFog;
    }

    void OnPostRender()
    {
        RenderSettings.fog = previousFog;
    }
}
