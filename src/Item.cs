/*
 * Holds a tower's type, level and shop cost. While it is unbought it shows the cost and greys
 * itself when the player cannot afford it. On Upgrade it swaps the active level visual.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Item:MonoBehaviour
{
    public string type;
    public int level;
    public int cost;
    Text costText;
    public GameObject[] levels;
    GameManager gm;

    public Color baseColor;

    void Start()
    {
        costText = transform.parent.GetComponentInChildren<Text>();
        gm = FindObjectOfType<GameManager>();
        // levels is indexed from 0 while level starts at 1, so level 1 shows levels[0].
        levels[level - 1].SetActive(true);
    }

    private void Update()
    {
        if (!GetComponent<DragHandler>().isBought)
        {
            costText.text = cost.ToString();
            // Coins are read again each frame, so the tint follows the balance as it changes.
            if(FindObjectOfType<CurrencyManager>().coins >= cost)
            {
                GetComponent<Image>().color = baseColor;
            }
            else
            {
                GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);
            }
                
        }
    }
    public void Upgrade()
    {
        // Caps level at 6; at level 3 it hides levels[2], becomes 4 and shows levels[3].
        if (level + 1 < 7)
        {
            levels[level - 1].SetActive(false);
            level++;
            levels[level - 1].SetActive(true);
        }
    }
}
