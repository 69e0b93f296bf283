/*
 * Pushes an erosion amount into each renderer's property block without touching shared materials,
 * and can animate it toward full over a set time in play mode.
 */
using UnityEngine;

/// Per-renderer _ErosionValue MaterialPropertyBlock (0 whole / 1 shatter).
[ExecuteInEditMode]
public class CryErosionDriver : MonoBehaviour
{
    private static readonly int ErosionValueId = Shader.PropertyToID("_ErosionValue");

    [Range(0f, 1f)]
    public float Burn = 0f;

    public UnityEngine.Renderer[] Renderers;
    public bool HideWhenGone = true;

    private MaterialPropertyBlock _block;
    private float _burnRate = 0f;
    private float _lastApplied = -1f;

    public void BurnOver(float seconds)
    {
        // The rate covers only what remains: Burn 0.5 over 2 seconds gives 0.25 per second. Zero
        // or negative seconds burn fully at once.
        _burnRate = seconds > 0.0001f ? (1f - Burn) / seconds : 0f;
        if (_burnRate <= 0f) Burn = 1f;
    }

    public void Restore()
    {
        _burnRate = 0f;
        Burn = 0f;
        Apply(true);
    }

    private void LateUpdate()
    {
        // The amount only advances in play mode.
        if (_burnRate > 0f && Application.isPlaying)
        {
            Burn = Mathf.Min(1f, Burn + _burnRate * Time.deltaTime);
            if (Burn >= 1f) _burnRate = 0f;
        }
        Apply(false);
    }

    private void OnValidate()
    {
        Apply(true);
    }

    private void Apply(bool force)
    {
        float b = Mathf.Clamp01(Burn);
        // Skips unchanged values. _lastApplied starts at -1, so the first call always writes.
        if (!force && Mathf.Approximately(b, _lastApplied)) return;
        _lastApplied = b;
        // An empty or unset list falls back to all child renderers, inactive ones included.
        if (Renderers == null || Renderers.Length == 0) Renderers = GetComponentsInChildren<UnityEngine.Renderer>(true);
        if (_block == null) _block = new MaterialPropertyBlock();
        bool hide = HideWhenGone && b >= 1f;
        for (int i = 0; i < Renderers.Length; i++)
        {
            UnityEngine.Renderer r = Renderers[i];
            if (r == null) continue;
            // Reads the existing block first so other per-renderer properties survive.
            r.GetPropertyBlock(_block);
            _block.SetFloat(ErosionValueId, b);
            r.SetPropertyBlock(_block);
            if (HideWhenGone) r.enabled = !hide;
        }
    }
}
