using System.Collections.Generic;

/// <summary>
/// The mods collected by one shot or chain, credited to the entity that started it.
/// </summary>
public class ScoreModBundle
{
    public List<ScoreMod> mods = new List<ScoreMod>();
    public Entity source;

    public void AccreditToEntity(Entity entity)
    {
        source = entity;
    }

    /// <summary>
    /// A bundle holds one mod per kind; a newer mod of the same kind replaces the older one.
    /// </summary>
    public void AddScoreMod(ScoreMod mod)
    {
        RemoveMod(mod.data.type);
        mods.Add(mod);
    }

    public void RemoveMod(ScoreModLibrary.ModType type)
    {
        mods.RemoveAll(m => m.data.type == type);
    }

    public void ClearMods()
    {
        mods.Clear();
    }

    public bool HasModOfType(ScoreModLibrary.ModType type)
    {
        return GetModOfType(type) != null;
    }

    public ScoreMod GetModOfType(ScoreModLibrary.ModType type)
    {
        return mods.Find(m => m.data.type == type);
    }

    public bool HasBaseMod()
    {
        return GetBaseMod() != null;
    }

    /// <summary>
    /// The mod that takes the entity's base points on KO: a bullet hit, a tackle or an accident.
    /// </summary>
    public ScoreMod GetBaseMod()
    {
        return mods.Find(m => m.data.type == ScoreModLibrary.ModType.Bullet ||
                              m.data.type == ScoreModLibrary.ModType.Tackle ||
                              m.data.type == ScoreModLibrary.ModType.Accident);
    }

    public bool HasNoMods()
    {
        return mods.Count == 0;
    }
}
