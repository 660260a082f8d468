using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a tower card. A shop card that a cell takes is paid for and a fresh card takes its place
/// in the shop; a card that no cell takes goes back to where it was.
/// </summary>
public class DragHandler:MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static GameObject item;
    public bool isBought;

    Transform startParent;
    Vector3 startPosition;

    public void OnBeginDrag(PointerEventData eventData)
    {
        item = gameObject;
        startParent = transform.parent;
        startPosition = transform.position;
        // Lifted to the root, the card leaves its own cell empty while it is dragged.
        transform.SetParent(transform.root);
        SetBlocksRaycasts(false);
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        item = null;
        SetBlocksRaycasts(true);
        if (transform.parent != transform.root)
        {
            if (isBought)
            {
                return;
            }
            CurrencyManager currency = FindObjectOfType<CurrencyManager>();
            if (currency.coins >= GetComponent<Item>().cost)
            {
                currency.coins -= GetComponent<Item>().cost;
                GameObject fresh = Instantiate(gameObject, startParent);
                fresh.transform.position = startPosition;
                isBought = true;
                return;
            }
        }
        // No cell took the card, or the coins are too few to buy it.
        transform.SetParent(startParent);
        transform.position = startPosition;
    }

    /// <summary>
    /// Lets drops through to the cells while a card is dragged: the card itself and the tower in
    /// every occupied cell stop blocking raycasts.
    /// </summary>
    void SetBlocksRaycasts(bool blocks)
    {
        GetComponent<CanvasGroup>().blocksRaycasts = blocks;
        GameObject[] cells = GameObject.FindGameObjectsWithTag("Cell");
        foreach (GameObject cell in cells)
        {
            if (cell.transform.childCount > 0)
            {
                cell.GetComponentInChildren<CanvasGroup>().blocksRaycasts = blocks;
            }
        }
    }
}
