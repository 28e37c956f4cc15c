/// <summary>
/// Flare options: BloomAndFlare is 0, Bloom is 1 and Flare is 2.
/// </summary>
public enum LensFlareTypes{BloomAndFlare, Flare = 2, Bloom = 1}
