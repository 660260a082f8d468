/*
 * A board cell that accepts dropped items, merges matching towers, and saves its contents to
 * PlayerPrefs after each wave. The item getter has side effects: when the cell is occupied and the
 * dragged item (DragHandler.item) is a bought tower of the same type and a level below 6, it
 * charges that tower's upgradeCost, destroys the dragged copy and upgrades the one in the cell.
 * OnDrop re-parents the dragged item only when the getter returns null, so after a merge, or on
 * any occupied cell, nothing is moved here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemSlot: MonoBehaviour, IDropHandler
{
    public Animator anim;
    /// <summary>
    /// Returns the cell's child or null; reading it while occupied may spend coins and destroy the
    /// dragged object.
    /// </summary>
    public GameObject item
    {
        get
        {
            // An empty cell returns null without touching DragHandler.item, which is what lets
            // OnDrop place an item there.
            if (transform.childCount > 0)
            {
                // Both items must share type and level, the dragged one must be bought, and level
                // 6 is the highest that Item.Upgrade allows.
                if (GetComponentInChildren<Item>().type.Equals(DragHandler.item.GetComponent<Item>().type)
                    && GetComponentInChildren<Item>().level == DragHandler.item.GetComponent<Item>().level
                    && DragHandler.item.GetComponent<DragHandler>().isBought && DragHandler.item.GetComponent<Item>().level < 6)

                {
                    // The tower component to read upgradeCost from depends on the type string, so
                    // each supported type has its own case.
                    switch (DragHandler.item.GetComponent<Item>().type)
                    {
                        case "Black":
                            {
                                // Cost comes from the Black component under the dragged item, as
                                // set by its UpdateStats for the current level; level 1 costs 100
                                // coins.
                                if (FindObjectOfType<CurrencyManager>().coins >= DragHandler.item.GetComponentInChildren<Black>().upgradeCost)
                                {
                                    FindObjectOfType<CurrencyManager>().coins -= DragHandler.item.GetComponentInChildren<Black>().upgradeCost;
                                    // The dragged copy is removed before the cell's item is
                                    // upgraded, so two towers become one tower of the next level.
                                    Destroy(DragHandler.item);
                                    GetComponentInChildren<Item>().Upgrade();
                                    GameObject[] cells = GameObject.FindGameObjectsWithTag("Cell");

                                    // Every occupied cell's CanvasGroup, and this cell's, gets
                                    // blocksRaycasts set to true so they receive pointer events
                                    // again.
                                    foreach (GameObject cell in cells)
                                    {
                                        if(cell.transform.childCount > 0)
                                        {
                                            cell.GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;
                                        }
                                        
                                    }
                                    GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;
                                    return transform.GetChild(0).gameObject;
                                }
                                else
                                {
                                    // Without enough coins nothing changes; control leaves the
                                    // switch and the child is still returned, so OnDrop does not
                                    // place the dragged item.
                                    anim.Play("NotEnoughMoney");
                                }
                            }
                            break;
                        // The Yellow, Red and Blue cases repeat the Black case, each reading
                        // upgradeCost from its own tower component.
                        case "Yellow":
                            {
                                if (FindObjectOfType<CurrencyManager>().coins >= DragHandler.item.GetComponentInChildren<Yellow>().upgradeCost)
                                {
                                    FindObjectOfType<CurrencyManager>().coins -= DragHandler.item.GetComponentInChildren<Yellow>().upgradeCost;
                                    Destroy(DragHandler.item);
                                    GetComponentInChildren<Item>().Upgrade();
                                    GameObject[] cells = GameObject.FindGameObjectsWithTag("Cell");

                                    foreach (GameObject cell in cells)
                                    {
                                        if (cell.transform.childCount > 0)
                                        {
                                            cell.GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;
                                        }

                                    }
                                    GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;
                                    return transform.GetChild(0).gameObject;
                                }
                                else
                                {
                                    anim.Play("NotEnoughMoney");
                                }
                            }
                            break;
                        case "Red":
                            {
                                if (FindObjectOfType<CurrencyManager>().coins >= DragHandler.item.GetComponentInChildren<Red>().upgradeCost)
                                {
                                    FindObjectOfType<CurrencyManager>().coins -= DragHandler.item.GetComponentInChildren<Red>().upgradeCost;
                                    Destroy(DragHandler.item);
                                    GetComponentInChildren<Item>().Upgrade();
                                    GameObject[] cells = GameObject.FindGameObjectsWithTag("Cell");

                                    foreach (GameObject cell in cells)
                                    {
                                        if (cell.transform.childCount > 0)
                                        {
                                            cell.GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;
                                        }

                                    }
                                    GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;
                                    return transform.GetChild(0).gameObject;
                                }
                                else
                                {
                                    anim.Play("NotEnoughMoney");
                                }
                            }
                            break;
                        case "Blue":
                            {
                                if (FindObjectOfType<CurrencyManager>().coins >= DragHandler.item.GetComponentInChildren<Blue>().upgradeCost)
                                {
                                    FindObjectOfType<CurrencyManager>().coins -= DragHandler.item.GetComponentInChildren<Blue>().upgradeCost;
                                    Destroy(DragHandler.item);
                                    GetComponentInChildren<Item>().Upgrade();
                                    GameObject[] cells = GameObject.FindGameObjectsWithTag("Cell");

                                    foreach (GameObject cell in cells)
                                    {
                                        if (cell.transform.childCount > 0)
                                        {
                                            cell.GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;
                                        }

                                    }
                                    GetComponentInChildren<CanvasGroup>().blocksRaycasts = true;
                                    return transform.GetChild(0).gameObject;
                                }
                                else
                                {
                                    anim.Play("NotEnoughMoney");
                                }
                            }
                            break;
                    }
                   
                        
                }
                // An occupied cell returns its child whether or not a merge happened, including
                // for a type the switch does not list.
                return transform.GetChild(0).gameObject;
            }
            return null;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Unity's GameObject bool check is false for null or destroyed objects, so only an empty
        // cell takes the item.
        if (!item)
        {
            // Making the slot the parent is what places the item; this component does not
            // reposition it.
            DragHandler.item.transform.SetParent(transform);
        }
    }

    WaveSpawner ws;
    /// <summary>
    /// Starts true, so no save happens until a wave has had enemies alive.
    /// </summary>
    bool saved = true;
	void Start ()
    {
        ws = FindObjectOfType<WaveSpawner>();
        
	}
	private void Update()
	{
        // The save runs once, on the first frame after EnemiesAlive falls to zero following a
        // wave.
        if (ws.EnemiesAlive > 0)
        {
            saved = false;
        }
        else
        {
            if (!saved)
            {
                saved = true;
                SaveBoard();
            }
        }
        

	}

	private void SaveBoard()
    {
        // An empty cell stores 0 under its own name; the name is the key, so cell names must be
        // unique.
        if (transform.childCount == 0) {

            PlayerPrefs.SetInt(gameObject.name, 0);
            return;
        }
        // Type codes are Black 1, Red 2, Blue 3 and Yellow 4, with the level under the name plus
        // "lvl"; a cell named Cell3 holding a level-2 Blue stores Cell3 = 3 and Cell3lvl = 2.
        switch (GetComponentInChildren<Item>().type)
        {
            case "Black":
                {
                    PlayerPrefs.SetInt(gameObject.name, 1);
                    PlayerPrefs.SetInt(gameObject.name + "lvl", GetComponentInChildren<Item>().level);
                }
                break;
            case "Red":
                {
                    PlayerPrefs.SetInt(gameObject.name, 2);
                    PlayerPrefs.SetInt(gameObject.name + "lvl", GetComponentInChildren<Item>().level);
                }
                break;
            case "Blue":
                {
                    PlayerPrefs.SetInt(gameObject.name, 3);
                    PlayerPrefs.SetInt(gameObject.name + "lvl", GetComponentInChildren<Item>().level);
                }
                break;
            case "Yellow":
                {
                    PlayerPrefs.SetInt(gameObject.name, 4);
                    PlayerPrefs.SetInt(gameObject.name + "lvl", GetComponentInChildren<Item>().level);
                }
                break;
            // An unknown type writes nothing, so the cell's earlier entries stay in place.
            default:
                break;
        }
    }
}
