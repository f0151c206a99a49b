using UnityEngine;

//! Fixed game data: skin colours, robot names, the experience curve.
public class DataManager : Singleton<DataManager>
{
    static readonly Color PlayerColor = new Color(0.2f, 0.8f, 0.2f);

    static readonly Color[] SkinColors = {
        new Color(0.9f, 0.2f, 0.2f),
        new Color(0.2f, 0.5f, 1.0f),
        new Color(1.0f, 0.8f, 0.1f),
        new Color(0.7f, 0.3f, 0.9f),
        new Color(1.0f, 0.5f, 0.1f),
        new Color(0.1f, 0.8f, 0.8f),
        new Color(1.0f, 0.4f, 0.7f),
        new Color(0.6f, 0.4f, 0.2f),
    };

    static readonly string[] AINames = {
        "Ace", "Blaze", "Bolt", "Crusher", "Dash", "Echo", "Falcon", "Ghost", "Hunter", "Iron",
        "Jinx", "Kite", "Lynx", "Maverick", "Nova", "Onyx", "Pixel", "Quake", "Raven", "Shadow",
        "Tiger", "Viper", "Wolf", "Zed",
    };

    public int MaxSkinColor()
    {
        return SkinColors.Length;
    }

    public Color GetPlayerColor()
    {
        return PlayerColor;
    }

    //! Wraps: any index gives a colour.
    public Color GetSkinColor(int index)
    {
        int n = SkinColors.Length;
        return SkinColors[((index % n) + n) % n];
    }

    public string RandomAIName()
    {
        return AINames[Random.Range(0, AINames.Length)];
    }

    //! Experience from level lvl to lvl + 1 (never 0).
    public int GetLevelExper(int lvl)
    {
        return 10 + 5 * Mathf.Max(0, lvl);
    }

    //! Experience from level 1 to level lvl + 1.
    public int GetTotalExper(int lvl)
    {
        int total = 0;
        for (int i = 1; i <= lvl; ++i)
            total += GetLevelExper(i);
        return total;
    }

    //! Experience for killing a player of that level.
    public int GetGiveExper(int victimLvl)
    {
        return 5 + 5 * Mathf.Max(0, victimLvl);
    }
}
