/// <summary>
/// Pairs a score modifier category with a raw numeric value, both set through the constructor.
/// </summary>
public class ScoreModifier
{
    public enum Type
    {
        Swiftness,
        OneShot,
        BananaPeel,
        PlayerTackle,
        ChainReaction
    }

    public Type type;
    public float rawValue;

    public ScoreModifier(Type _type, float _rawValue)
    {
        type = _type;
        rawValue = _rawValue;
    }
}
