using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FogLayer : MonoBehaviour
{
    public bool isFog = false;

    /// <summary>
    /// Runs for each camera render, so fog follows this camera's own flag, in the editor as well.
    /// </summary>
    void OnPreRender()
    {
        RenderSettings.fog = isFog;
    }

    void OnPostRender()
    {
        RenderSettings.fog = isFog;
    }
}
