/// <summary>
/// Dissolve shader presets, meaning two named looks plus "other" for the rest.
/// </summary>
public enum E_DissolveShadersPresets
{
    moltenFracture,
    icyBurn,
    other
}
