using UnityEngine;

/// <summary>
/// Holds the player's coins; the scene sets the starting amount.
/// </summary>
public class CurrencyManager:MonoBehaviour
{
    public int coins;
}
