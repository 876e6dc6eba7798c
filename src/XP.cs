using UnityEngine;

/// <summary>
/// The player's XP total, kept in PlayerPrefs.
/// </summary>
public static class XP
{
    public static int GetXP()
    {
        return PlayerPrefs.GetInt("XP", 0);
    }

    public static void AddXP(int amount)
    {
        PlayerPrefs.SetInt("XP", GetXP() + amount);
        PlayerPrefs.Save();
    }
}
